/*
 * Works like the Mod1 group menu but is fixed to mode 4. Awake writes the completion percentage,
 * title, the four group labels and the gold count, and hides the banner. Start sends the screen
 * event and starts the particles.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mod4GroupsScene : MonoBehaviour
{
    public void Start()
    {
        Settings.instance.sendAnalyticsScreen("Groups");
        StartCoroutine(Settings.instance.StartParticles());

        
    }

    public void Awake()
    {
        ThemeManager.instance.ApplyActiveTheme();  
        // The float casts keep the fraction: 30 finished of 120 gives 0.25 * 100, shown as "%25".
        GameObject.Find("Canvas/CenterGroup/StatsGroup/levelPercentage").GetComponent<Text>().text = "%"+((float)LevelsManager.getFinishedLevel(LevelsManager.selectedLevelMode)/(float)LevelsManager.getModLevelCount(4)*100).ToString("F0");
        GameObject.Find("Canvas/CenterGroup/StatsGroup/levelText").GetComponent<Text>().text = Lang.instance.getKey("mods_mod4");
		GameObject.Find("Canvas/CenterGroup/Texts/groupsText").GetComponent<Text>().text = Lang.instance.getKey("mods_mod4");
        // Each group's GroupController refreshes its own texts before the labels below are
        // localised.
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Easy").GetComponent<GroupController>().updateTexts();
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Medium").GetComponent<GroupController>().updateTexts();
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Hard").GetComponent<GroupController>().updateTexts();
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Iced").GetComponent<GroupController>().updateTexts();
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Easy/Text").GetComponent<Text>().text = Lang.instance.getKey("mods_easy");
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Medium/Text").GetComponent<Text>().text = Lang.instance.getKey("mods_medium");
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Hard/Text").GetComponent<Text>().text = Lang.instance.getKey("mods_hard");
        GameObject.Find("Canvas/CenterGroup/Groups/Mod4_Iced/Text").GetComponent<Text>().text = Lang.instance.getKey("mods_iced");
       
        updateGoldText();
        
		AdSystem.instance.hideBanner();
    }

	public void updateGoldText() {
		GameObject go = GameObject.Find("Canvas/CenterGroup/Texts/goldCount");
		// Skips the update when no active object sits at this path, as GameObject.Find then
		// returns null.
		if (go != null) {
			go.GetComponent<Text>().text = GoldManager.count().ToString();
		}
	}
}
