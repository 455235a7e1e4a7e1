/*
 * Each group button stores a mode and group, passes them to LevelsManager before loading the
 * Levels scene, and shows finished/total level counts, hiding itself when empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupController: MonoBehaviour
{
	public int mod;
	public string group;

	public void goToLevelList()
	{
		LevelsManager.selectedLevelMode = mod;
		LevelsManager.selectedLevelModeGroup = group;

		Transition.LoadLevel("Levels", 1f, ThemeManager.theme.A1);
	}

	public void updateTexts(){
		// Hides the button when no levels exist or this group has none.
		if (LevelsManager.levels.Count == 0 || LevelsManager.levels[mod][group].Count == 0)
			this.gameObject.SetActive(false);

		if (LevelsManager.levels.Count > 0)
			this.transform.FindChild("scoreGroup/Text").GetComponent<Text>().text = LevelsManager.getFinishedLevel(mod, group) + "/" + LevelsManager.levels[mod][group].Count;
	}
}
