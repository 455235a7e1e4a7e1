/*
 * Shows one boost's button, which a tap switches on or off unless the game is busy or the button
 * is disabled. Awake finds its child objects by path, so the children goldText,
 * activeBackgrounds/border, icon and star must exist. Turning a boost on calls SetPassiveAll on
 * the Boost manager, waits a tenth of a second, tweens the border colour, then writes this type
 * into the static Boost.activeBoost and notifies the manager. Turning it off tweens the border
 * back, resets Boost.activeBoost to None and notifies the manager again. setEnable switches the
 * star, price text and icon between normal and greyed colours.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BoostButton : MonoBehaviour
{
    private bool isEnable = true;
    private Text goldText;
    private bool isActive;

    public BoostType type;
    public Boost boostManager;
    private int gold;

    private GameObject activeBorder, icon, star;

    private void Awake()
    {
        goldText = gameObject.transform.FindChild("goldText").gameObject.GetComponent<Text>();
        activeBorder = gameObject.transform.FindChild("activeBackgrounds/border").gameObject;
        icon = gameObject.transform.FindChild("icon").gameObject;
        star = gameObject.transform.FindChild("star").gameObject;
    }

    /// <summary>
    /// Taps are ignored while Settings.isGameBusy is set or after setEnable(false); otherwise the
    /// tap flips the current state through the setActive coroutine.
    /// </summary>
    public void OnMouseDown()
    {
        if (Settings.isGameBusy)
        {
            return;
        }

        if (isEnable)
        {
            if (!isActive)
                StartCoroutine(setActive(true));
            else
            {
                StartCoroutine(setActive(false));
            }
        }
    }

    public void setGold(int gold)
    {
        this.gold = gold;
        goldText.text = gold.ToString();
    }

    public int getGold()
    {
        return gold;
    }

    public void setMoveIconText(string text)
    {
       // The iconText child is optional, so the text is set only when that child exists.
       if(gameObject.transform.FindChild("iconText")!=null)
           gameObject.transform.FindChild("iconText").GetComponent<Text>().text = text;
    }

    public IEnumerator setActive(bool status)
    {
        // Asking for the state the button already has returns at once, so the sound and tween do
        // not repeat.
        if (status == isActive)
        {
            yield break;
        }

        SoundManager.instance.PlaySound("bubbleSound");

        if (status)
        {
            if (boostManager != null)
            {
                boostManager.SetPassiveAll();
            }

            yield return new WaitForSeconds(.1f);

            // Level, BonusFifteenLevel and MakeFifteenLevel use theme colour A5 when active and A2
            // when inactive; other modes use C1 and A5, each tweened over 0.6 seconds.
            if (Settings.gameMode == GameModes.Level || Settings.gameMode == GameModes.BonusFifteenLevel ||
                Settings.gameMode == GameModes.MakeFifteenLevel)
                activeBorder.gameObject.GetComponent<Image>().DOColor(ThemeManager.theme.A5, .6f);
            else
                activeBorder.gameObject.GetComponent<Image>().DOColor(ThemeManager.theme.C1, .6f);
            
            Boost.activeBoost = type;
            isActive = true;
            boostManager.boostActivated(type, true);
        }
        else
        {
            if (Settings.gameMode == GameModes.Level || Settings.gameMode == GameModes.BonusFifteenLevel ||
                Settings.gameMode == GameModes.MakeFifteenLevel)
                activeBorder.gameObject.GetComponent<Image>().DOColor(ThemeManager.theme.A2, .6f);
            else
                activeBorder.gameObject.GetComponent<Image>().DOColor(ThemeManager.theme.A5, .6f);

            // The shared static is reset to None whichever boost it held.
            Boost.activeBoost = BoostType.None;
            isActive = false;
            boostManager.boostActivated(type, false);
        }
    }

    public void setEnable(bool status)
    {
        if (status)
        {
            isEnable = true;
            // Disabling greys the star and price text and makes the icon a mostly transparent
            // black (alpha 39 of 255).
            star.GetComponent<Image>().color = new Color32(254, 206, 108, 255);
            goldText.color = new Color32(118, 173, 175, 255);
            icon.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            isEnable = false;
            star.GetComponent<Image>().color = new Color32(208, 208, 208, 255);
            goldText.color = new Color32(208, 208, 208, 255);
            icon.GetComponent<Image>().color = new Color32(0, 0, 0, 39);
        }
    }
}
