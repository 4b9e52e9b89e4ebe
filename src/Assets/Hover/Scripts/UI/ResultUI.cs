/*
 * Fills the end-of-match panel from GameManager and SaveManager and handles its two exits. One is
 * Continue; the other is a reward video that doubles the coin reward. Both set
 * UIManager.hasContinue.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultUI : MonoBehaviour
{

    [Header("继续")]
    public GameObject continueBtn;

    [Header("激励视频")]
    public GameObject rewardAdBtn;

    [Header("排名")]
    public GameObject rankText;

    [Header("杀敌数")]
    public GameObject killText;

    [Header("被杀者名字")]
    public GameObject killerText;

    [Header("积分面板")]
    public GameObject scorePannel;

    [Header("滚动内容")]
    public GameObject scrollContent;

    [Header("底部布局")]
    public Transform bottomPannel;

    [Header("金币")]
    public GameObject iconObj;

    private bool waitingReward = false;
    private int iconNum = 0;

    // Use this for initialization
    void Start()
    {
        int rank = GameManager.Instance.GetRank();
        int killNum = GameManager.Instance.GetKillNum();

        rankText.GetComponent<Text>().text = rank + "";
        killText.GetComponent<Text>().text = killNum + "";
        killerText.GetComponent<Text>().text = GameManager.Instance.GetKillerName();

        // The coin reward comes from LevelScore of the player's current level entry.
        iconNum = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel).LevelScore();
        iconObj.GetComponent<Text>().text = iconNum + "";

        // Only first place shows Continue at once; any other rank shows it after 1.8 s.
        if (rank != 1)
        {
            continueBtn.SetActive(false);
            Invoke("DelayShowContinueBtn", 1.8f);
        }
    }

    void DelayShowContinueBtn()
    {
        continueBtn.SetActive(true);
    }

    private void DoubleIcon(float delay = 0f)
    {
        // Sets the change value to twice the reward and adds one more reward to the saved balance.
        // With iconNum 50 that is a change value of 100 and +50 coins.
        SaveManager.Instance.coinChangeValue = 2 * iconNum;
        SaveManager.Instance.SaveCoinCount(SaveManager.Instance.coinCount + iconNum);

        rewardAdBtn.SetActive(false);
        Sequence s = DOTween.Sequence();
        // The label shrinks to 0, switches to the doubled amount at that moment, pops to 1.3, then
        // settles at 1.
        s.Append(iconObj.transform.DOScale(0, 0.15f).SetDelay(delay).OnComplete(() => { iconObj.GetComponent<Text>().text = (iconNum * 2) + ""; }));
        s.Append(iconObj.transform.DOScale(1.3f, 0.2f));
        s.Append(iconObj.transform.DOScale(1, 0.1f));
        UIManager.Instance.hasContinue = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ContinueAction()
    {
        UIManager.Instance.hasContinue = true;
    }

    public void RewardAction()
    {
        RewardVideo.Show(() => DoubleIcon());
    }
}
