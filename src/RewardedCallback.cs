// Runs when a rewarded video was watched to the end.
public delegate void RewardedCallback();
