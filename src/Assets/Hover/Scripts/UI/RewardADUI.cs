/*
 * Offers an extra life by reward video before an arena round. Declining starts with one life,
 * watching starts with two, and closing only dismisses the view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RewardADUI : MonoBehaviour
{
    public GameObject watchBtn;

    private bool waitingReward = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void CloseAction()
    {
        UIManager.Instance.CloseRewardView(false);
    }

    public void NoAction()
    {
        BeginGame(1);
    }

    public void WatchAction()
    {
        RewardVideo.Show(() => BeginGame(2));
    }

    private void BeginGame(int life)
    {
        // Also resets the arena timer and sets hasReady for UIManager.
        UIManager.Instance.CloseRewardView(true);
        GameManager.Instance.SetPlayerLeftLife(life);
        GameManager.Instance.leftTime = GameConfig.arenaTime;
        UIManager.Instance.hasReady = true;
    }

}
