/*
 * Drives one mode button on the menu. It either stores mode 1 or 4 in
 * LevelsManager.selectedLevelMode and opens that mode's group screen, or loads the classic, Make
 * Fifteen or Bonus Fifteen scene. It fills its score text from LevelsManager progress or from
 * stored best scores. checkLock picks which of the tick, locked and scoreGroup children are shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModController : MonoBehaviour
{
	public int mod;

	public void goToLevelList()
	{
		// Only modes 1 and 4 have a group screen; any other mod leaves the selection unchanged and
		// loads nothing.
		if (mod == 1)
		{
			LevelsManager.selectedLevelMode = mod;
			Transition.LoadLevel("Mod1Groups", 1, ThemeManager.theme.A1);
		}
		else if (mod == 4)
		{
			LevelsManager.selectedLevelMode = mod;
			Transition.LoadLevel("Mod4Groups", 1, ThemeManager.theme.A1);
		}
	}


	public void PlayClassicMode()
	{
		Transition.LoadLevel("ClasicGame", 1, ThemeManager.theme.A1);
	}

	public void PlayMakeFifteenMode()
	{
		Transition.LoadLevel("MakeFifteenLevelsManager", 1, ThemeManager.theme.A1);
	}

	public void PlayBonusFifteenMode()
	{
		Transition.LoadLevel("BonusFifteenLevelsManager", 1, ThemeManager.theme.A1);
	}

	public void updateTexts()
	{

		// Skipped until the level table is filled, since getModLevelCount indexes it directly.
		if (LevelsManager.levels.Count > 0)
		{
			transform.FindChild("scoreGroup/Text").GetComponent<Text>().text = LevelsManager.getFinishedLevel(mod) + "/" + LevelsManager.getModLevelCount(mod);
		}

	}

	public void updateClassicModeTexts()
	{
		transform.FindChild("scoreGroup/Text").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreClassic").ToString();

	}

	public void updateBonusFifteenTexts()
	{
		transform.FindChild("scoreGroup/Text").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreBonusFifteen").ToString();

	}

	public void updateMakeFifteenTexts()
	{
		transform.FindChild("scoreGroup/Text").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreMakeFifteen").ToString();

	}

	public void checkLock()
	{
		this.transform.GetComponent<CanvasGroup>().alpha = 1;
		if (LevelsManager.isModActive(mod))
		{
			// A mode counts as completed only when its finished total is nonzero and equals its
			// level count; the button then shows the tick and dims to 57% opacity.
			if (LevelsManager.getFinishedLevel(mod) != 0 && LevelsManager.getModLevelCount(mod) == LevelsManager.getFinishedLevel(mod))
			{
				transform.FindChild("tick").gameObject.SetActive(true);
				transform.FindChild("locked").gameObject.SetActive(false);
				transform.FindChild("scoreGroup").gameObject.SetActive(false);
				this.transform.GetComponent<CanvasGroup>().alpha = 0.57f;
			}
			else
			{
				transform.FindChild("scoreGroup").gameObject.SetActive(true);
				transform.FindChild("locked").gameObject.SetActive(false);
			}

		}
		else
		{
			transform.FindChild("scoreGroup").gameObject.SetActive(false);
			transform.FindChild("locked").gameObject.SetActive(true);
		}
	}
}
