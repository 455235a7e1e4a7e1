/*
 * Drives one level button in the bonus-fifteen level list. `setNumberAndStar` or `setCurrentLevel`
 * gives it a number and theme colours and unlocks it. A tap runs `loadLevel`, which stores the
 * chosen level in `BonusFifteenLevelsManager.activeLevel`, spins and grows the button, may show an
 * interstitial ad, then starts the scene transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class BonusFifteenLevelBlockController : MonoBehaviour
{
	public GameObject active;
	public GameObject locked;

	public Text text;

	public int levelNumber = 0;

	public void loadLevel ()
	{
		
		// A release at the end of a scroll drag is dropped, so swiping through the list never
		// opens a level.
		if (ScrollSnapRect.dragStatus != DraggableArea.DragType.Idle) {
			return;
		}

		// `levelNumber` stays 0 until a setter runs, so an unset button does nothing.
		if (levelNumber > 0 ) {
			BonusFifteenLevelsManager.activeLevel = BonusFifteenLevelsManager.getLevel (levelNumber);
			StartCoroutine (loadLevelAnimation ());
		}
	}

	public IEnumerator loadLevelAnimation()
	{
		transform.DORotate (new Vector3 (0, 0, 360f), 0.3f, RotateMode.FastBeyond360);
		transform.DOScale (new Vector3 (30f, 30f, 30f), 0.3f);

		// Waits the same 0.3 s as both tweens, so the transition starts once they end.
		yield return new WaitForSeconds (0.3f);

		if (Settings.instance.checkAdSeconds ()) {
			AdSystem.instance.showInterstitial ();
		}

		GameObject.Find ("LevelsManager").gameObject.GetComponent<SceneTransition> ().PerformTransition ();
	}

	public void setNumberAndStar(int number, int star)
	{
		levelNumber = number;

		active.SetActive (true);
		locked.SetActive (false);

		text.text = number.ToString ();

		// Stars count from 1: a star value of 2 colours star1 and star2, and 0 colours none.
		for (int i = 1; i <= star; i++) {
			gameObject.transform.FindChild ("active/stars/star" + i.ToString ()).GetComponent<Image> ().DOColor (ThemeManager.theme.E1, 0.3f);
		}

		// Picks the colour 70% of the way from E1 toward A2.
		Color32 newColor = Color.Lerp (ThemeManager.theme.E1, ThemeManager.theme.A2, 0.7f);

		gameObject.GetComponent<Image>().DOColor (newColor, 0.5f);
		transform.DORotate (new Vector3 (0f, 0f, 360f), 0.5f, RotateMode.FastBeyond360);

	}

	public void setCurrentLevel (int number) {
		levelNumber = number;

		active.SetActive (true);
		locked.SetActive (false);

		text.text = number.ToString ();

		Color32 color = ThemeManager.theme.E1;
		gameObject.GetComponent<Image>().DOColor(color, 0.3f);
		transform.DORotate(new Vector3(0f, 0f, 360f), 0.3f, RotateMode.FastBeyond360);
	}

}
