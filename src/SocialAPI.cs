using UnityEngine;

// The platform's game services (leaderboards, achievements). The web service gets scores from the
// game managers themselves, so nothing here posts to Api.
public class SocialAPI : MonoBehaviour
{
	public static SocialAPI instance = null;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public void saveScore(int score, GameModes mode)
	{
		Debug.Log("Game services score " + mode + ": " + score);
	}

	public void unlockAchievement(Achievement achievement)
	{
		PlayerPrefs.SetInt("Game.achievement_" + achievement, 1);
	}

	// The platform's own leaderboard screen is not available here.
	public void showLeaderBoard(GameModes mode)
	{
		Debug.Log("Game services leaderboard " + mode);
	}
}
