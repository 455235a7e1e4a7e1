// Runs when a rewarded video is closed.
public delegate void RewardedCloseCallback();
