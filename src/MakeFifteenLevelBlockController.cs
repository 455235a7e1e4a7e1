/*
 * One block on the Make Fifteen level-select screen. setNumberAndStar shows a finished level with
 * its stars, and setCurrentLevel shows the next playable one; both store the level number that
 * loadLevel needs. loadLevel sets MakeFifteenLevelsManager.activeLevel, then spins and scales the
 * block before an optional interstitial and the scene transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeFifteenLevelBlockController : MonoBehaviour
{
    public GameObject active;
    public GameObject locked;
    public Text text;
    public int levelNumber;

    public void loadLevel()
    {
        // Ignores the press unless the snap scroll is idle, so releasing a drag over a block does
        // not start a level.
        if (ScrollSnapRect.dragStatus != DraggableArea.DragType.Idle)
        {
            return;
        }
        // levelNumber is set by the two methods below; at 0 the press is ignored.
        if (levelNumber > 0)
        {
            MakeFifteenLevelsManager.activeLevel = MakeFifteenLevelsManager.getLevel(levelNumber);
            StartCoroutine(loadLevelAnimation());
        }
    }

    public IEnumerator loadLevelAnimation()
    {
        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.3f, RotateMode.FastBeyond360);
        gameObject.transform.DOScale(new Vector3(30, 30, 30), 0.3f);
        yield return new WaitForSeconds(0.3f);

        if (Settings.instance.checkAdSeconds())
        {
            AdSystem.instance.showInterstitial();
        }
        GameObject.Find("LevelsManager").gameObject.GetComponent<SceneTransition>().PerformTransition();
    }

    public void setNumberAndStar(int number, int star)
    {
        levelNumber = number;
        active.SetActive(true);
        locked.SetActive(false);
        text.text = number.ToString();
        // Lights star1 up to star{star}; for 0 stars the loop does not run.
        for (var i = 1; i <= star; i++)
        {
            gameObject.transform.FindChild("active/stars/star" + i.ToString()).GetComponent<Image>().DOColor(ThemeManager.theme.E1, 0.3f);
        }
        Color32 color = Color.Lerp(ThemeManager.theme.E1, ThemeManager.theme.A2, .7f);
        gameObject.GetComponent<Image>().DOColor(color, 0.5f);
        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360);
    }
    public void setCurrentLevel(int number)
    {

        levelNumber = number;
        active.SetActive(true);
        locked.SetActive(false);
        text.text = number.ToString();
       
        Color32 color = ThemeManager.theme.E1;
        gameObject.GetComponent<Image>().DOColor(color, 0.3f);

        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.3f, RotateMode.FastBeyond360);

    }
}
