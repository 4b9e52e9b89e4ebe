/*
 * Shows the end-of-arena result panel: a kill ranking, the killer's name and a coin reward, with
 * an option to double the reward through a video. Start builds one hidden row per report entry,
 * named Item0, Item1 and so on. Every frame, Update finds rows by those names and fills and sizes
 * them from a freshly sorted copy of the report. The coin amount comes from the player's level
 * score and is doubled by DoubleIcon, which RewardAction passes to RewardVideo.Show.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ArenaResult : MonoBehaviour
{
    [Header("内容面板")]
    public GameObject pannelObj;

    [Header("滚动视图")]
    public GameObject scrollContent;

    [Header("杀手名字")]
    public GameObject killerObj;

    [Header("继续")]
    public GameObject continueBtn;

    [Header("激励视频")]
    public GameObject rewardAdBtn;

    [Header("金币")]
    public GameObject iconObj;

    private bool waitingReward;
    private int iconNum;

    void Start()
    {
        // Removes rows already under the content; Destroy takes effect at the end of the frame.
        for (int i = scrollContent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(scrollContent.transform.GetChild(i).gameObject);
        }
        var reportInfo = GameManager.Instance.GetReportInfo();
        reportInfo.Sort(CompareByKilled);

        var reportPrefab = Resources.Load<GameObject>("Prefab/UI/Item/ReportItem");
        // Rows are created only here, so if the report grows later, Update fills only as many rows
        // as exist.
        for (int i = 0; i < reportInfo.Count; i++)
        {
            var reportObj = Instantiate(reportPrefab, scrollContent.transform);
            reportObj.SetActive(false);
            reportObj.name = "Item" + i;
        }
        killerObj.GetComponent<Text>().text = GameManager.Instance.GetKillerName();

        // The reward equals the current level's LevelScore, e.g. 105 coins at level 6; GetCarLevel
        // returns null if the table is not loaded or the level is unknown.
        iconNum = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel).LevelScore();
        iconObj.GetComponent<Text>().text = iconNum + "";
        pannelObj.SetActive(false);
        // A win shows the panel at once; otherwise it appears after a one-second delay.
        if (GameManager.Instance.Victory())
        {
            pannelObj.SetActive(true);
        }
        else
        {
            StartCoroutine(DelayVisiblePannel());
        }
    }

    private IEnumerator DelayVisiblePannel()
    {
        yield return new WaitForSeconds(1f);
        pannelObj.SetActive(true);
    }

    void Update()
    {
        var reportInfo = new List<CarInfoItem>(GameManager.Instance.GetReportInfo());
        reportInfo.Sort(CompareByKilled);

        var grid = scrollContent.GetComponent<GridLayoutGroup>();
        var rectTransform = scrollContent.GetComponent<RectTransform>();
        // The height is entries times cell height, e.g. 8 entries with 100-unit cells give 800, so
        // the scroll content fits every row.
        rectTransform.sizeDelta = new Vector2(0, reportInfo.Count * grid.cellSize.y);
        grid.constraintCount = reportInfo.Count;
        var itemCount = scrollContent.transform.childCount;
        for (int i = 0; i < itemCount; i++)
        {
            var item = scrollContent.transform.Find("Item" + i);
            if (i < reportInfo.Count)
            {
                item.gameObject.SetActive(true);
                var info = reportInfo[i];

                item.Find("Country").GetComponent<Image>().sprite =
                     Resources.Load<Sprite>($"UI/Guoqi/{info.Country}");

                var nameText = item.Find("Name").GetComponent<Text>();
                var rankText = item.Find("Rank").GetComponent<Text>();
                var killedText = item.Find("Killed").GetComponent<Text>();
                var bg = item.Find("Bg");
                nameText.text = info.Name;
                rankText.text = (i + 1) + "";
                killedText.text = info.killed + "";
                // Rows are refilled every frame, so other cars' rows must be reset to white and
                // the background hidden, not just left as they were.
                if (info.isPlayer)
                {
                    nameText.color = new Color(255f / 255f, 230f / 255f, 04f / 255f);
                    rankText.color = nameText.color;
                    killedText.color = nameText.color;
                    bg.gameObject.SetActive(true);
                }
                else
                {
                    nameText.color = Color.white;
                    rankText.color = nameText.color;
                    killedText.color = nameText.color;
                    bg.gameObject.SetActive(false);
                }
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sorts by kills, most first; ties go to the smaller lastUpdateKillTime, e.g. two cars on 4
    /// kills at times 10 and 12 put the one at 10 first.
    /// </summary>
    private int CompareByKilled(CarInfoItem carInfo1, CarInfoItem carInfo2)
    {
        if (carInfo1.killed != carInfo2.killed)
        {
            return carInfo2.killed.CompareTo(carInfo1.killed);
        }
        else
        {
            return carInfo1.lastUpdateKillTime.CompareTo(carInfo2.lastUpdateKillTime);

        }
    }

    private void DoubleIcon(float delay = 0)
    {
        // coinChangeValue records the doubled total, while the saved count gains one more iconNum.
        SaveManager.Instance.coinChangeValue = 2 * iconNum;
        SaveManager.Instance.SaveCoinCount(SaveManager.Instance.coinCount + iconNum);
        rewardAdBtn.SetActive(false);
        var sq = DOTween.Sequence();
        // The label switches to the doubled number while scaled to zero, then pops to 1.3 and
        // settles at 1, taking 0.45 seconds after the delay.
        sq.Append(iconObj.transform.DOScale(0, 0.15f).SetDelay(delay).OnComplete(() =>
        {
            iconObj.GetComponent<Text>().text = iconNum * 2 + "";
        }));
        sq.Append(iconObj.transform.DOScale(1.3f, 0.2f));
        sq.Append(iconObj.transform.DOScale(1f, 0.1f));
        // Repositions the continue button once the ad button is hidden, and raises hasContinue as
        // ContinueAction does.
        continueBtn.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 69, 0);
        UIManager.Instance.hasContinue = true;
    }

    public void ContinueAction()
    {
        UIManager.Instance.hasContinue = true;
    }

    public void RewardAction()
    {
        // DoubleIcon is handed to RewardVideo.Show as its callback; this handler grants nothing
        // itself.
        RewardVideo.Show(() => DoubleIcon());
    }
}
