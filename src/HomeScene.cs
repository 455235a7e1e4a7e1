using UnityEngine;
using UnityEngine.UI;

public class HomeScene : MonoBehaviour
{
	public GameObject leaderboardPopup;
	public GameObject langPopup;

	public void Start()
	{
		ThemeManager.instance.ApplyActiveTheme();
		updateGoldText();
		AdSystem.instance.hideBanner();
		StartCoroutine(Settings.instance.StartParticles());
	}

	public void updateGoldText()
	{
		// The path must match the Canvas children that the Home scene builder expects.
		transform.FindChild("CenterGroup/Texts/goldCount").GetComponent<Text>().text = GoldManager.count().ToString();
	}

	public void PlayEndlessGame()
	{
		// Scene names must match the cases in Scenes.Build, spelling included.
		Transition.LoadLevel("EndslessGame", 1f, ThemeManager.theme.A1);
	}

	public void OpenMods()
	{
		Transition.LoadLevel("Mods", 1f, ThemeManager.theme.A1);
	}

	public void OpenLeaderboard()
	{
		Settings.instance.OpenPrefab(leaderboardPopup);
	}

	public void OpenLangPopup()
	{
		Settings.instance.OpenPrefab(langPopup);
	}
}
