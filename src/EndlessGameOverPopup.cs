using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
#if FACEBOOK_ADS_INTEGRATION
using Facebook.Unity;
#endif

public class EndlessGameOverPopup : MonoBehaviour
{
    private int[,] boardMatrix;

    static OnBackButton backCallback;

    string fileName = "screenshot.png";

    /// <summary>
    /// retryButton click event
    /// </summary>
    public void retryGame()
    {
        Settings.instance.sendAnalyticsEvent("Classic", "Restart", "score", EndlessManager.instance.score);

        EndlessManager.instance.InitGame();
    }

    public void Start()
    {
        /// android back button
        this.GetComponent<Popup>().onBackButtonCallback += delegate ()
        {
            Transition.LoadLevel("Home", 1f, ThemeManager.theme.A1);
        };

        StartCoroutine(createBoardImage());
    }

    public void clicked2x()
    {
        gameObject.transform.FindChild("2xStar").gameObject.SetActive(false);

        Settings.instance.sendAnalyticsEvent("Classic", "GameOverRewarded", "clicked", 0);
        AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);
    }

    public void rewardedDisplayed()
    {
        int rewardGold = 15;
        GoldManager.increment(rewardGold);
        gameObject.transform.FindChild("goldGroup/gold").GetComponent<Text>().text = GoldManager.count().ToString();
        gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text = (int.Parse(gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text) + rewardGold).ToString();
    }

    public void rewardedClosed()
    {

    }

    public void shareImage()
    {
        string boardText = PlayerPrefs.GetString("Game.boardTextForEndless");
        Api.instance.getShareImage(boardText, EndlessManager.instance.score, delegate (Texture2D texture)
        {
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, bytes);
            StartCoroutine(shareAfter(0.1f));
        });
    }

    public IEnumerator shareAfter(float second)
    {
        yield return new WaitForSeconds(second);
        NativeShare.Share("#lologame", Application.persistentDataPath + "/" + fileName, string.Empty, string.Empty);
    }

    public void openInAppPopup()
    {
        Settings.instance.showInAppPopup(string.Empty);
    }

    public IEnumerator createBoardImage()
    {
        this.boardMatrix = new int[Settings.columns + 2, Settings.rows + 2];

        yield return new WaitForSeconds(0.5f);
        string boardText = PlayerPrefs.GetString("Game.boardTextForEndless");
        string[] parts = boardText.Split('|');
        foreach (string part in parts)
        {
            string[] partInfo = part.Split(';');

            int positionX = int.Parse(partInfo[0]);
            int positionY = int.Parse(partInfo[1]);
            int connectionCount = int.Parse(partInfo[2]);
            int type = int.Parse(partInfo[3]);

            boardMatrix[positionX, positionY] = type;
            Color32 themeColor = ThemeManager.GetThemeColor("B", type);
            GameObject block = gameObject.transform.FindChild("BoardGroup/BoardImage/block_" + positionX.ToString() + positionY.ToString()).gameObject;
            block.GetComponent<BlockManager>().setNumber(connectionCount, false);
            block.transform.FindChild("upBlock").GetComponent<Image>().DOColor(themeColor, 0.3f);
            block.transform.FindChild("downBlock").GetComponent<Image>().DOColor(themeColor, 0.3f);
            block.transform.FindChild("leftBlock").GetComponent<Image>().DOColor(themeColor, 0.3f);
            block.transform.FindChild("rightBlock").GetComponent<Image>().DOColor(themeColor, 0.3f);
            block.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);
            yield return new WaitForSeconds(0.005f);
        }
    }

    List<Vector2> getConnectionMatrix(int x, int y)
    {
        List<Vector2> allCoordinats = new List<Vector2>();
        checkNeighbour(ref allCoordinats, x, y);
        allCoordinats.Remove(new Vector2(x, y));
        return allCoordinats;
    }

    public void makeConnection()
    {
        for (int j = 1; j < Settings.columns + 1; j++)
        {
            for (int i = 1; i < Settings.rows + 1; i++)
            {
                List<Vector2> neighbourList = getConnectionMatrix(j, i);
                if (neighbourList.Count >= Settings.minimumConnectionCount - 1)
                {

                    bool up = false;
                    bool right = false;
                    bool down = false;
                    bool left = false;

                    if (i < Settings.rows && boardMatrix[j, i + 1] == boardMatrix[j, i])
                    {
                        up = true;
                    }

                    if (j < Settings.columns && boardMatrix[j + 1, i] == boardMatrix[j, i])
                    {
                        right = true;
                    }

                    if (i > 1 && boardMatrix[j, i - 1] == boardMatrix[j, i])
                    {
                        down = true;
                    }

                    if (j > 1 && boardMatrix[j - 1, i] == boardMatrix[j, i])
                    {
                        left = true;
                    }

                    gameObject.transform.FindChild("BoardGroup/BoardImage/block_" + j.ToString() + i.ToString()).GetComponent<BlockManager>().makeConnection(up, right, down, left);
                }
                else
                {
                    gameObject.transform.FindChild("BoardGroup/BoardImage/block_" + j.ToString() + i.ToString()).GetComponent<BlockManager>().removeConnection();
                }
            }
        }

    }


    void checkNeighbour(ref List<Vector2> allCoordinats, int x, int y, int[,] matrix = null)
    {
        int actNumber = boardMatrix[x, y];
        /// Üst kontrolü
        if (y < Settings.rows && boardMatrix[x, y + 1] == actNumber && !checkExist(allCoordinats, x, y + 1))
        {
            allCoordinats.Add(new Vector2(x, y + 1));
            checkNeighbour(ref allCoordinats, x, y + 1);
        }

        /// Alt Kontrolü
        if (y > 1 && boardMatrix[x, y - 1] == actNumber && !checkExist(allCoordinats, x, y - 1))
        {
            allCoordinats.Add(new Vector2(x, y - 1));
            checkNeighbour(ref allCoordinats, x, y - 1);
        }

        /// Sol Kontrolü
        if (x > 1 && boardMatrix[x - 1, y] == actNumber && !checkExist(allCoordinats, x - 1, y))
        {
            allCoordinats.Add(new Vector2(x - 1, y));
            checkNeighbour(ref allCoordinats, x - 1, y);
        }

        /// Sağ kontrolü
        if (x < Settings.columns && boardMatrix[x + 1, y] == actNumber && !checkExist(allCoordinats, x + 1, y))
        {
            allCoordinats.Add(new Vector2(x + 1, y));
            checkNeighbour(ref allCoordinats, x + 1, y);
        }
    }

    bool checkExist(List<Vector2> coordinats, int x, int y)
    {
        foreach (Vector2 coordinat in coordinats)
        {
            if (coordinat.x == x && coordinat.y == y)
            {
                return true;
            }
        }
        return false;
    }
}
