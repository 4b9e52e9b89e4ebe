/*
 * Draws the in-arena score HUD: remaining lives, time left, the top three by kills and, when the
 * player ranks below third, a fourth row with the player's own place. Each frame, Update sorts a
 * copy of the report the same way ArenaResult does and finds the player's index. It then hands
 * each row to UpdateItemByTop, which also picks the player's highlight background. Start loads the
 * two row backgrounds that UpdateItemByTop switches between.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaScoreUI : MonoBehaviour
{
    public GameObject timeObj;
    public GameObject lifeObj;
    public GameObject top1Obj;
    public GameObject top2Obj;
    public GameObject top3Obj;
    public GameObject topSelfObj;

    private Sprite defaltTopBg;
    private Sprite selfTopBg;

    // Start is called before the first frame update
    void Start()
    {
        defaltTopBg = Resources.Load<Sprite>("UI/Common/round_bg1");
        selfTopBg = Resources.Load<Sprite>("UI/Common/round_bg2");
    }

    // Update is called once per frame
    void Update()
    {
        lifeObj.GetComponent<Text>().text = "life: " + GameManager.Instance.PlayerLeftLife();
        // At zero or below, the label reads Time up instead of a number.
        timeObj.GetComponent<Text>().text = (GameManager.Instance.leftTime > 0 ? "Time: " + GameManager.Instance.leftTime : "Time up");
        var reportInfo = new List<CarInfoItem>(GameManager.Instance.GetReportInfo());
        reportInfo.Sort(CompareByKilled);
        // If no entry is the player, the index stays 0 and the first row is styled as the
        // player's; if several entries are the player, the last one is used.
        var playerIndex = 0;
        for (int i = 0; i < reportInfo.Count; i++)
        {
            if (reportInfo[i].isPlayer)
            {
                playerIndex = i;
            }
        }
        UpdateItemByTop(reportInfo, 0, top1Obj, playerIndex == 0); //  top 1
        UpdateItemByTop(reportInfo, 1, top2Obj, playerIndex == 1); //  top 2
        UpdateItemByTop(reportInfo, 2, top3Obj, playerIndex == 2); //  top 3
        if (playerIndex > 2)
        {
            // Passes the player's own index, so the row reads e.g. 7.Name for seventh place.
            UpdateItemByTop(reportInfo, playerIndex, topSelfObj, true); // self
            topSelfObj.SetActive(true);
        }
        else
        {
            topSelfObj.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Refreshes the labels as soon as the HUD is enabled, before the next Update; this time
        // text has no Time up case.
        lifeObj.GetComponent<Text>().text = "life: " + GameManager.Instance.PlayerLeftLife();
        timeObj.GetComponent<Text>().text = "Time: " + GameManager.Instance.leftTime;
    }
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

    /// <summary>
    /// 更新top1,2,3管理的item
    /// </summary>
    private void UpdateItemByTop(List<CarInfoItem> carInfoItems, int top, GameObject topObj, bool isPlayer)
    {
        var nameText = topObj.transform.Find("Name").GetComponent<Text>();
        var killText = topObj.transform.Find("Kill").GetComponent<Text>();
        var bg = topObj.GetComponent<Image>();
        // When fewer than top + 1 cars are reported, the row shows - with 0 kills.
        var carInfo = carInfoItems.Count > top ? carInfoItems[top] : null;
        var name = carInfo != null ? carInfo.Name : "-";
        var kill = carInfo != null ? carInfo.killed + "" : "0";
        nameText.text = (top + 1) + "." + name;
        killText.text = kill;
        if (isPlayer)
        {
            bg.sprite = selfTopBg;
            killText.color = new Color(169f / 255f, 38f / 255f, 38f / 255);
        }
        else
        {
            bg.sprite = defaltTopBg;
            killText.color = Color.white;
        }
        // The name copies the kill color, so both use the player's color or white together.
        nameText.color = killText.color;
    }
}
