/*
 * Shows the in-match kill count, lives and arena timer, reading GameManager every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreUI : MonoBehaviour
{
    [Header("杀敌数")]
    public GameObject scoreGameObject;
    [Header("生命数父节点")]
    public GameObject lifeGameBoxObject;
    [Header("生命数")]
    public GameObject lifeGameObject;
    [Header("倒计时")]
    public GameObject timeObject;
    [Header("倒计时节点")]
    public GameObject timeStringObject;

    private int timeAnimation = 0;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        scoreGameObject.GetComponent<Text>().text = "kill: " + GameManager.Instance.GetKillNum();
        lifeGameObject.GetComponent<Text>().text = "life: " + GameManager.Instance.PlayerLeftLife();
        // A time of zero or less shows Time up.
        timeObject.GetComponent<Text>().text =GameManager.Instance.leftTime>0?(GameManager.Instance.leftTime +""):"Time up";
        // Pulses the timer once for each new value from 5 down; timeAnimation remembers the last
        // value that pulsed.
        if (timeAnimation != GameManager.Instance.leftTime && GameManager.Instance.leftTime <= 5)
        {
            timeAnimation = GameManager.Instance.leftTime;
            Sequence s = DOTween.Sequence();
            s.Append(timeObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.1f));
            s.Append(timeObject.transform.DOScale(new Vector3(1, 1, 1), 0.9f).SetEase(Ease.OutQuart));
        }
    }

    private void OnEnable()
    {
        // Lives and timer are shown only in GameModeArena1, and the timer text starts at the full
        // arena time.
        bool isArena = GameManager.Instance.gameMode == GameMode.GameModeArena1;
        lifeGameBoxObject.SetActive(isArena);
        timeStringObject.SetActive(isArena);
        lifeGameObject.GetComponent<Text>().text = "life: " + GameManager.Instance.PlayerLeftLife();
        timeObject.GetComponent<Text>().text = GameConfig.arenaTime + "";
    }
}
