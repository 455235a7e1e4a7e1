/*
 * Restarts whichever mode Settings.gameMode names. Each branch may first show an interstitial,
 * then resets that mode's saved-state PlayerPrefs keys where it has any, then calls the mode
 * manager's InitGame. The Level, BonusFifteenLevel and MakeFifteenLevel branches reset no keys
 * here. Any other mode does nothing.
 */
using UnityEngine;

public class RetryController : MonoBehaviour {

	/// <summary>
	/// Unity calls OnMouseDown on a mouse press over this object's collider.
	/// </summary>
	public void OnMouseDown () {

		if (Settings.gameMode == GameModes.Endless) {
			// The ad check runs before InitGame, so it sees the game counters of the game that
			// just ended.
			if (EndlessManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			//Unset board from string, for vidit to continue
			PlayerPrefs.SetInt("Game.setupBoardFromStringForEndless", 0);
			
			//Set Thunderstorm Gold to 0
			PlayerPrefs.SetInt("Game.LastThunderstormGold", 0);

			//Reset Score
			PlayerPrefs.SetInt("Game.endless_score", 0);
			
			PlayerPrefs.SetInt("Game.type4PercentageEndlessGame", -100);
			
			//Check for 150 learn mode
			if (EndlessManager.learn150Mode == true) {
				// After a retry in 150 learn mode, the mode is switched off and the learned state
				// is saved, so it lasts past this session.
				EndlessManager.learn150Mode = false;
				PlayerPrefs.SetInt("Game.learned150Mode", 1);
			}
			
			EndlessManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.Clasic) {
			if (ClasicManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			//Unset board from string, for vidit to continue
			PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic", 0);

			// ClasicGameOverPopup.retryGame clears this same flag, so both restart paths reach
			// InitGame with it set to 0.
			ClasicManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.Level) {
			if (LevelManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			LevelManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.BonusFifteen) {
			if (BonusFifteenManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			//Unset board from string, for vidit to continue
			PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen", 0);
			
			//Set Thunderstorm Gold to 0
			PlayerPrefs.SetInt("Game.BonusFifteenLastThunderstormGold", 0);

			//Reset Score
			PlayerPrefs.SetInt("Game.bonusFifteen_score", 0);
			
			BonusFifteenManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.BonusFifteenLevel) {
			if (BonusFifteenLevelManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			BonusFifteenLevelManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.MakeFifteen) {
			if (MakeFifteenManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			//Unset board from string, for vidit to continue
			PlayerPrefs.SetInt("Game.setupBoardFromStringForMakeFifteen", 0);
			
			//Set Thunderstorm Gold to 0
			PlayerPrefs.SetInt("Game.MakeFifteenLastThunderstormGold", 0);

			//Reset Score
			PlayerPrefs.SetInt("Game.makeFifteen_score", 0);

			MakeFifteenManager.instance.InitGame();
		} else if (Settings.gameMode == GameModes.MakeFifteenLevel) {
			if (MakeFifteenLevelManager.instance.checkInterstitialStatus()) {
				SoundManager.instance.StopBackgroundMusic();
				AdSystem.instance.showInterstitial();
			}

			MakeFifteenLevelManager.instance.InitGame();
		}
	}
}
