/*
 * Drives the level-passed popup. It hides the rewarded next-level button when no video is ready,
 * and every button, including back (which retries), hands control to
 * BonusFifteenLevelManager.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusFifteenLevelPassedController : MonoBehaviour {

    public void Awake() {
        if (!AdSystem.instance.isRewardedVideoReady()) {
            gameObject.transform.FindChild("nextLevelWithRewardedButton").gameObject.SetActive(false);
            // Without that button, the white background is shortened to a height of 725.
            gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta =
                new Vector2(gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta.x, 725f);
        }
    }

    public void Start() {
        GetComponent<Popup>().onBackButtonCallback += () =>
        {
            BonusFifteenLevelManager.instance.retryLevelClicked();
        };
    }

    public void nextLevelClicked() {
        BonusFifteenLevelManager.instance.nextLevelClicked();
    }

    public void nextLevelWithRewardedClicked() {
        Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "RewardedNextLevel", "clicked");
        AdSystem.instance.ShowRewardedVideo(() =>
        {
            // The random value divided by 5 lies between about 1.5 and 4.5, so rounding gives 2, 3
            // or 4, and the gift is 10, 15 or 20 gold.
            int gold = 5 * Mathf.RoundToInt(Random.Range(7.51f, 22.49f) / 5f);
            Settings.instance.showGiftOnlyStarPopup(gold);
            GoldManager.increment(gold);
            BonusFifteenLevelManager.instance.nextLevelClicked();
        }, () =>
        {
            // The second callback also moves on to the next level, with no gold.
            BonusFifteenLevelManager.instance.nextLevelClicked();
        });
    }

    public void retryClicked() {
        BonusFifteenLevelManager.instance.retryLevelClicked();
        Settings.instance.sendAnalyticsEvent("Levels", "BonusFifteenLevel_" + BonusFifteenLevelsManager.activeLevel.level, "Restart");
    }

    public void SetStar(int star) {
        // All three stars are reset to C5 first, so a star count of 2 leaves star3 in C5 and
        // colours star1 and star2 in C6.
        gameObject.transform.FindChild("Stars/star1").GetComponent<Image>().color = ThemeManager.theme.C5;
        gameObject.transform.FindChild("Stars/star2").GetComponent<Image>().color = ThemeManager.theme.C5;
        gameObject.transform.FindChild("Stars/star3").GetComponent<Image>().color = ThemeManager.theme.C5;
        for (int i = 1; i <= star; i++) {
            gameObject.transform.FindChild("Stars/star" + i).gameObject.GetComponent<Image>().color = ThemeManager.theme.C6;
        }
    }
}
