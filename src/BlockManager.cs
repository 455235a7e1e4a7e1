/*
 * A single cell on a UI game board. A click on the cell becomes grid coordinates and is forwarded
 * to the manager for the current game mode, unless the game is busy. Four arm child objects slide
 * outward or back to mark connections to neighbours, and per-direction flags make sure each tween
 * starts only when that side's state actually changes. The remaining methods change the numeric
 * type, then recolor, retag and spin the arms with DOTween, set the shown count, or start and stop
 * a LeanTween ping-pong blink.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlockManager : MonoBehaviour
{
    /// <summary>
    /// Selects the arm colors in transformTo and blinkColor; breakIce subtracts 10 from it, so an
    /// iced block carries its plain type plus 10.
    /// </summary>
    public int type;
    /// <summary>
    /// Grid column and row, recomputed from the anchored position on every click rather than set
    /// once.
    /// </summary>
    public int x;
    public int y;
    public GameObject rightBlock;
    public GameObject leftBlock;
    public GameObject upBlock;
    public GameObject downBlock;
    public Text textObject;
    /// <summary>
    /// Tracks whether each arm is currently pushed out, so repeated makeConnection or
    /// removeConnection calls do not restart a tween already at its target.
    /// </summary>
    private bool rightConnected;
    private bool leftConnected;
    private bool upConnected;
    private bool downConnected;
    /// <summary>
    /// Local distance each arm slides outward when connected.
    /// </summary>
    private float animationPixel = 40;
    /// <summary>
    /// Last value passed to setNumber after clamping, so it is zero or more; showNumber redraws
    /// from it.
    /// </summary>
    public int connectionCount = 1;
    private float makeConnectionTime = 0.2f;
    private float removeConnectionTime = 0.1f;
    public Font font_bold;


    public void Awake()
    {
        textObject = gameObject.GetComponentInChildren<Text>();
    }

    public void OnMouseDown()
    {
        // The anchored position is rounded to whole units before it is divided by the block size.
        // For example, an anchored x of 240 with a block size of 80 gives column 3.
        int posX = Mathf.RoundToInt(gameObject.GetComponent<RectTransform>().anchoredPosition.x);
        int posY = Mathf.RoundToInt(gameObject.GetComponent<RectTransform>().anchoredPosition.y);
        x = Mathf.RoundToInt(posX / BoardManager.blockSize);
        y = Mathf.RoundToInt(posY / BoardManager.blockSize);

        // Every mode branch runs the same busy check: while Settings.isGameBusy is set, the click
        // only plays the disabled sound and is dropped. A mode not listed here ignores the click.
        if (Settings.gameMode == GameModes.Endless)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            EndlessManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.Level)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            LevelManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.Clasic)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            ClasicManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.BonusFifteen)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            BonusFifteenManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.BonusFifteenLevel)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            BonusFifteenLevelManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.MakeFifteen)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            MakeFifteenManager.instance.gridClicked(x, y);
        }
        else if (Settings.gameMode == GameModes.MakeFifteenLevel)
        {
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                return;
            }
            MakeFifteenLevelManager.instance.gridClicked(x, y);
        }
    }

    /// <summary>
    /// Only sides passed as true and not yet connected animate. A false argument leaves that arm
    /// where it is, so breaking a connection needs removeConnection.
    /// </summary>
    public void makeConnection(bool up, bool right, bool down, bool left)
    {
        if (right && !rightConnected)
        {
            rightConnected = true;
            // The right arm tweens to (40, 0, 1) over 0.2 s and eases out. z is held at 1, the
            // same depth removeConnection returns to.
            rightBlock.transform.DOLocalMove(new Vector3(animationPixel, 0, 1), makeConnectionTime).SetEase(Ease.OutQuad);
        }
        if (left && !leftConnected)
        {
            leftConnected = true;
            leftBlock.transform.DOLocalMove(new Vector3(-animationPixel, 0, 1), makeConnectionTime).SetEase(Ease.OutQuad);
        }
        if (up && !upConnected)
        {
            upConnected = true;
            upBlock.transform.DOLocalMove(new Vector3(0, animationPixel, 1), makeConnectionTime).SetEase(Ease.OutQuad);
        }
        if (down && !downConnected)
        {
            downConnected = true;
            downBlock.transform.DOLocalMove(new Vector3(0, -animationPixel, 1), makeConnectionTime).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Retracts all four arms; sides that are already retracted are skipped by the flag checks.
    /// </summary>
    public void removeConnection()
    {
        removeConnection(true, true, true, true);
    }

    /// <summary>
    /// Mirror of makeConnection: each chosen connected arm returns to (0, 0, 1). The return is
    /// twice as fast (0.1 s) and eases in.
    /// </summary>
    public void removeConnection(bool up, bool right, bool down, bool left)
    {
        if (right && rightConnected)
        {
            rightConnected = false;
            rightBlock.transform.DOLocalMove(new Vector3(0, 0, 1), removeConnectionTime).SetEase(Ease.InQuad);
        }
        if (left && leftConnected)
        {
            leftConnected = false;
            leftBlock.transform.DOLocalMove(new Vector3(0, 0, 1), removeConnectionTime).SetEase(Ease.InQuad);
        }
        if (up && upConnected)
        {
            upConnected = false;
            upBlock.transform.DOLocalMove(new Vector3(0, 0, 1), removeConnectionTime).SetEase(Ease.InQuad);
        }
        if (down && downConnected)
        {
            downConnected = false;
            downBlock.transform.DOLocalMove(new Vector3(0, 0, 1), removeConnectionTime).SetEase(Ease.InQuad);
        }

    }

    /// <summary>
    /// Negative input is clamped to 0 before display and storage. A value of 1 shows as blank
    /// unless showOne is set. For example, -3 shows "0" and stores 0, while 1 shows nothing but
    /// still stores 1. The label is looked up again here rather than read from textObject.
    /// </summary>
    public void setNumber(int number, bool showOne = false)
    {
        number = number < 0 ? 0 : number;
        if (number == 1 && !showOne)
        {
            gameObject.GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            gameObject.GetComponentInChildren<Text>().text = number.ToString();
        }
        connectionCount = number;
    }

    /// <summary>
    /// Because showOne is left false, a count of 1 is hidden again on redraw.
    /// </summary>
    public void showNumber()
    {
        setNumber(connectionCount);
    }

    public void setType(int type)
    {
        this.type = type;
    }

    /// <summary>
    /// Types 1 to 4 take their colors from Settings. Any other type keeps the block1Color default,
    /// yet it still stores the type and animates. The arms fade over 0.6 s while the block spins.
    /// </summary>
    public void transformTo(int type)
    {
        this.type = type;
        Color32 toColor = Settings.block1Color;

        if (type == 1)
        {
            toColor = Settings.block1Color;
        } else if(type == 2)
        {
            toColor = Settings.block2Color;
        }
        else if (type == 3)
        {
            toColor = Settings.block3Color;
        }
        else if (type == 4)
        {
            toColor = Settings.block4Color;
        }

        rightBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        leftBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        upBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        downBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        // FastBeyond360 makes the 360 degree target a full turn instead of treating it as no
        // change.
        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);

    }


    /// <summary>
    /// The color comes from the theme's "M" group for this type, and every arm is tagged "M" plus
    /// the number (type 3 gives "M3"). The fade and spin take 0.3 s, half as long as transformTo.
    /// </summary>
    public void makeFiftenTransTo(int type)
    {
        this.type = type;
        Color32 toColor = ThemeManager.GetThemeColor("M", type);
        
        rightBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
        leftBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
        upBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
        downBlock.GetComponent<Image>().DOColor(toColor, 0.3f);

        rightBlock.tag = "M" + type.ToString();
        leftBlock.tag = "M" + type.ToString();
        upBlock.tag = "M" + type.ToString();
        downBlock.tag = "M" + type.ToString();
        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.3f, RotateMode.FastBeyond360);

    }

    /// <summary>
    /// Like transformTo with type 4, but the color comes from the active theme's B4 rather than
    /// Settings.block4Color.
    /// </summary>
    public void transType4()
    {
        type = 4;
        Color32 toColor = ThemeManager.theme.B4;
        rightBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        leftBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        upBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        downBlock.GetComponent<Image>().DOColor(toColor, 0.6f);

        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);

    }

    /// <summary>
    /// The arms are tagged "B5", and the label fades to white at alpha 230 and switches to the bold
    /// font. An exception inside the try block is swallowed, so the spin below still starts even if
    /// a lookup fails partway through.
    /// </summary>
    public void transType5()
    {
        type = 5;
        Color32 toColor = ThemeManager.theme.B5;
        try
        {
            rightBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
            leftBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
            upBlock.GetComponent<Image>().DOColor(toColor, 0.3f);
            downBlock.GetComponent<Image>().DOColor(toColor, 0.3f);

            rightBlock.tag = "B5";
            leftBlock.tag = "B5";
            upBlock.tag = "B5";
            downBlock.tag = "B5";

            gameObject.GetComponentInChildren<Text>().DOColor(new Color32(255, 255, 255, 230), 0.3f);
            gameObject.GetComponentInChildren<Text>().font = font_bold;

        }
        catch (System.Exception)
        {

        }

        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.3f, RotateMode.FastBeyond360);

    }


    /// <summary>
    /// Gives the same B5 color and tags as transType5 over a time chosen by the caller, and clears
    /// the label. It does not change type, the font, or rotation.
    /// </summary>
    public void changeColorType5(float time)
    {
        Color32 toColor = ThemeManager.theme.B5;

        try
        {
            rightBlock.GetComponent<Image>().DOColor(toColor, time);
            leftBlock.GetComponent<Image>().DOColor(toColor, time);
            upBlock.GetComponent<Image>().DOColor(toColor, time);
            downBlock.GetComponent<Image>().DOColor(toColor, time);

            rightBlock.tag = "B5";
            leftBlock.tag = "B5";
            upBlock.tag = "B5";
            downBlock.tag = "B5";
            gameObject.GetComponentInChildren<Text>().text = string.Empty;
        }
        catch (System.Exception)
        {
        }
    }


    /// <summary>
    /// Recolors and tags the arms with the theme's M6 group over the given time and clears the
    /// label. type is left unchanged.
    /// </summary>
    public void bonusFifteenTrans(float time)
    {
        Color32 toColor = ThemeManager.theme.M6;

        try
        {
            rightBlock.GetComponent<Image>().DOColor(toColor, time);
            leftBlock.GetComponent<Image>().DOColor(toColor, time);
            upBlock.GetComponent<Image>().DOColor(toColor, time);
            downBlock.GetComponent<Image>().DOColor(toColor, time);

            rightBlock.tag = "M6";
            leftBlock.tag = "M6";
            upBlock.tag = "M6";
            downBlock.tag = "M6";
            gameObject.GetComponentInChildren<Text>().text = string.Empty;
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Removes the ice offset from type and hides the child named "iced". For example, type 13
    /// becomes 3.
    /// </summary>
    public void breakIce()
    {
        type = type - 10;
        transform.FindChild("iced").gameObject.SetActive(false);
    }

    /// <summary>
    /// Produces a gray that darkens by 20 per type step above 5, with a floor of 120. Type 5 gives
    /// 210, type 7 gives 170, and type 10 would give 160 minus 50, that is 110, which is raised to
    /// 120.
    /// </summary>
    public void transType(int type)
    {
        this.type = type;
        int tone = 210 - (type - 5) * 20;
        tone = tone < 120 ? 120 : tone;
        Color32 toColor = new Color32((byte)tone, (byte)tone, (byte)tone, 255);
        rightBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        leftBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        upBlock.GetComponent<Image>().DOColor(toColor, 0.6f);
        downBlock.GetComponent<Image>().DOColor(toColor, 0.6f);

        gameObject.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);
    }

    /// <summary>
    /// The blink target is the type's B color moved 20% toward the theme's A2. Only types 1 to 4
    /// set these colors.
    /// </summary>
    public void blinkColor()
    {
        Color32 toColor = new Color32();
        Color32 originalColor = new Color32();

        if (type == 1)
        {
            toColor = Color.Lerp(ThemeManager.theme.B1, ThemeManager.theme.A2, 0.2f);
            originalColor = ThemeManager.theme.B1;
        }
        else if (type == 2)
        {
            toColor = Color.Lerp(ThemeManager.theme.B2, ThemeManager.theme.A2, 0.2f);
            originalColor = ThemeManager.theme.B2;
        }
        else if (type == 3)
        {

            toColor = Color.Lerp(ThemeManager.theme.B3, ThemeManager.theme.A2, 0.2f);
            originalColor = ThemeManager.theme.B3;
        }
        else if (type == 4)
        {
            toColor = Color.Lerp(ThemeManager.theme.B4, ThemeManager.theme.A2, 0.2f);
            originalColor = ThemeManager.theme.B4;
        }

        // Each arm ping-pongs between its current color and the target, one second per leg with
        // easeInExpo, under the tag "blink". The completion callback puts the type's B color back.
        LeanTween.color(rightBlock.GetComponent<RectTransform>(), toColor, 1).setTag("blink").setOnComplete((complete) =>
        {
            rightBlock.GetComponent<Image>().color = originalColor;
        }).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        LeanTween.color(leftBlock.GetComponent<RectTransform>(), toColor, 1).setTag("blink").setOnComplete((complete) =>
        {
            leftBlock.GetComponent<Image>().color = originalColor;
        }).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        LeanTween.color(upBlock.GetComponent<RectTransform>(), toColor, 1).setTag("blink").setOnComplete((complete) =>
        {
            upBlock.GetComponent<Image>().color = originalColor;
        }).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
        LeanTween.color(downBlock.GetComponent<RectTransform>(), toColor, 1).setTag("blink").setOnComplete((complete) =>
        {
            downBlock.GetComponent<Image>().color = originalColor;
        }).setEase(LeanTweenType.easeInExpo).setLoopPingPong();
    }

    /// <summary>
    /// Sets the arms straight to the theme's "B" color for the current type, with no tween.
    /// </summary>
    public void unblinkColor()
    {
        Color32 typeColor = ThemeManager.GetThemeColor("B", type);
        rightBlock.GetComponent<Image>().color = typeColor;
        leftBlock.GetComponent<Image>().color = typeColor;
        upBlock.GetComponent<Image>().color = typeColor;
        downBlock.GetComponent<Image>().color = typeColor;
    }
}
