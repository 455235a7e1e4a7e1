/*
 * Runs one button in the level-select grid. setNumberAndStar and setCurrentLevel unlock the button
 * and tint it with the mode's colour. A tap sets LevelsManager.activeLevel from the selected mode
 * and group. loadLevelAnimation then spins and grows the button for 0.3 seconds, may show an
 * interstitial, and starts the scene transition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class LevelsBlockController : MonoBehaviour
{
    public GameObject active;
    public GameObject locked;
    public Text text;
    public int levelNumber;
    public void loadLevel()
    {
        // Taps count only while ScrollSnapRect.dragStatus is 0.
        if (ScrollSnapRect.dragStatus != 0)
            return;
        // A level number of 0 or less loads nothing, which covers buttons no setter has filled.
        if (levelNumber > 0)
        {
            LevelsManager.activeLevel = LevelsManager.levels[LevelsManager.selectedLevelMode][LevelsManager.selectedLevelModeGroup][levelNumber];
            StartCoroutine(loadLevelAnimation());
        }
    }
    public IEnumerator loadLevelAnimation()
    {
        gameObject.transform.DORotate(new Vector3(0, 0, 360f), 0.3f, RotateMode.LocalAxisAdd);
        gameObject.transform.DOScale(new Vector3(30f, 30f, 30f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        if (Settings.instance.checkAdSeconds())
        {
            AdSystem.instance.showInterstitial();
        }
        // The transition component sits on the scene object named "LevelsManager", which must
        // exist.
        GameObject.Find("LevelsManager").gameObject.GetComponent<SceneTransition>().PerformTransition();
    }

    public void setNumberAndStar(int number, int star)
    {
        levelNumber = number;
        active.SetActive(true);
        locked.SetActive(false);
        text.text = number.ToString();
        for (int i = 1; i <= star; i++)
        {
            gameObject.transform.FindChild("active/stars/star" + i.ToString()).GetComponent<Image>().DOColor(LevelsManager.getModColor(LevelsManager.selectedLevelMode), 0.3f);
        }
        // Finished levels use the mode colour mixed 70% toward theme A2, while the current level
        // uses the full mode colour.
        Color32 c = Color.Lerp(LevelsManager.getModColor(LevelsManager.selectedLevelMode), ThemeManager.theme.A2, 0.7f);
        gameObject.GetComponent<Image>().DOColor(c, 0.5f);
        gameObject.transform.DORotate(new Vector3(0, 0, 360f), 0.5f, RotateMode.LocalAxisAdd);
    }

    public void setCurrentLevel(int number)
    {
        levelNumber = number;
        active.SetActive(true);
        locked.SetActive(false);
        text.text = number.ToString();

        Color32 c = LevelsManager.getModColor(LevelsManager.selectedLevelMode);
        gameObject.GetComponent<Image>().DOColor(c, 0.3f);
        gameObject.transform.DORotate(new Vector3(0, 0, 360f), 0.3f, RotateMode.LocalAxisAdd);
    }
}
