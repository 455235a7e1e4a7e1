/*
 * Drives the mode-selection menu. Awake applies the theme and fills in scores, the overall
 * percentage and the localised title of each mode. It then sets up the daily-level tile and
 * refreshes that tile's countdown every second. ClickedDailyMod picks the daily level and loads
 * its scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModsScene : MonoBehaviour
{
	public void Start()
	{
		Settings.instance.sendAnalyticsScreen("Mods");
		StartCoroutine(Settings.instance.StartParticles());
	}


	public void Awake()
	{
		ThemeManager.instance.ApplyActiveTheme();
		if (LevelsManager.isModActive (1)) {
		}

		// PlayerPrefs.GetInt returns 0 for a key that was never saved, so a fresh install shows 0.
		GameObject.Find ("Canvas/CenterGroup/StatsGroup/classicBestScore").GetComponent<Text> ().text = PlayerPrefs.GetInt ("Game.bestScoreEndless").ToString ();

		GameObject.Find ("Canvas/CenterGroup/StatsGroup/levelPercentage").GetComponent<Text> ().text = "%" + LevelsManager.getAllLevelsPercentage ().ToString ();
		GameObject.Find ("Canvas/CenterGroup/Mods/Mod1").GetComponent<ModController> ().updateTexts ();
		GameObject.Find ("Canvas/CenterGroup/Mods/Mod4").GetComponent<ModController> ().updateTexts ();
		GameObject.Find ("Canvas/CenterGroup/Mods/BonusFifteenMode").GetComponent<ModController> ().updateBonusFifteenTexts ();
		GameObject.Find ("Canvas/CenterGroup/Mods/MakeFifteenMode").GetComponent<ModController> ().updateMakeFifteenTexts ();
		GameObject.Find ("Canvas/CenterGroup/Mods/ClassicMode").GetComponent<ModController> ().updateClassicModeTexts ();
		GameObject.Find ("Canvas/CenterGroup/Mods/Mod1/Text").GetComponent<Text> ().text = Lang.instance.getKey ("mods_mod1");
		GameObject.Find ("Canvas/CenterGroup/Mods/BonusFifteenMode/Text").GetComponent<Text> ().text = Lang.instance.getKey ("bonusFifteen");
		GameObject.Find ("Canvas/CenterGroup/Mods/BonusFifteenMode/scoreGroup/high_score_text").GetComponent<Text> ().text = Lang.instance.getKey ("best");
		GameObject.Find ("Canvas/CenterGroup/Mods/MakeFifteenMode/Text").GetComponent<Text> ().text = Lang.instance.getKey ("makeFifteen");
		GameObject.Find ("Canvas/CenterGroup/Mods/MakeFifteenMode/scoreGroup/high_score_text").GetComponent<Text> ().text = Lang.instance.getKey ("best");
		GameObject.Find ("Canvas/CenterGroup/Mods/Mod4/Text").GetComponent<Text> ().text = Lang.instance.getKey ("mods_mod4");
		GameObject.Find ("Canvas/CenterGroup/Mods/Mod5/Text").GetComponent<Text> ().text = Lang.instance.getKey ("daily_level");
		GameObject.Find ("Canvas/CenterGroup/Mods/ClassicMode/Text").GetComponent<Text> ().text = Lang.instance.getKey ("mods_mod9");
		GameObject.Find ("Canvas/CenterGroup/Mods/ClassicMode/scoreGroup/high_score_text").GetComponent<Text> ().text = Lang.instance.getKey ("best");
		updateGoldText ();
		// Sets which of the daily tile's waiting and played children is visible, and its badge,
		// once per Awake; unlike the timer it is not refreshed while the scene stays open.
		CheckDailyLevel ();
		AdSystem.instance.hideBanner ();

		// Starts at once and repeats every second; the string must match the method name below,
		// since InvokeRepeating finds the method by name.
		InvokeRepeating ("updateDailyLeveltime", 0, 1);
	}
	public void updateDailyLeveltime () {
		GameObject DailyMod = GameObject.Find ("Canvas/CenterGroup/Mods/Mod5");
		System.TimeSpan timeLeft = Helper.timeLeftForNextDailyLevel ();

		// Only the Hours and Minutes parts are shown, each padded to two digits: 5 h 7 min left
		// reads "05:07"; any whole days in the span are not shown.
		DailyMod.transform.FindChild ("waiting/Text").GetComponent<Text> ().text =  string.Format("{0:D2}:{1:D2}", timeLeft.Hours, timeLeft.Minutes);
	}

	public void CheckDailyLevel ()
	{
		GameObject DailyMod = GameObject.Find ("Canvas/CenterGroup/Mods/Mod5");
		// A passed daily level shows the played child; otherwise the waiting child, which holds
		// the countdown, is shown.
		if (LevelsManager.isDailyLevelPassed ()) {
			DailyMod.transform.FindChild ("waiting").gameObject.SetActive (false);
			DailyMod.transform.FindChild ("played").gameObject.SetActive (true);
		} else {
			DailyMod.transform.FindChild ("waiting").gameObject.SetActive (true);
			DailyMod.transform.FindChild ("played").gameObject.SetActive (false);
		}
		// The badge stays visible until the daily level has been played.
		if (LevelsManager.isDailyLevelPlayed ()) {
			DailyMod.transform.FindChild ("badge").gameObject.SetActive (false);
		} else {
			DailyMod.transform.FindChild ("badge").gameObject.SetActive (true);
		}
	}

	public void updateGoldText ()
	{
		GameObject go = GameObject.Find ("Canvas/CenterGroup/Texts/goldCount");
		if (go != null) {
			go.GetComponent<Text> ().text = GoldManager.count ().ToString ();
		}
	}

	public void ClickedDailyMod ()
	{
		LevelsManager.activeLevel = LevelsManager.levels [5] ["E"] [1];
		// The active level and mode 5 are both set before Transition.LoadLevel is called.
		LevelsManager.selectedLevelMode = 5;
		Transition.LoadLevel ("DailyGame", 0.3f, ThemeManager.theme.A1);
	}
}
