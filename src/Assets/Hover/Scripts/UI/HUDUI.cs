/*
 * Drives one overlay that shows a waiting spinner, a success or fail badge, or an alert with text.
 * ToggleVisible picks the state and shows or hides the object, and success or fail hides the whole
 * HUD again after 1.2 s. While an alert is on screen, later show requests only queue their text,
 * and AlertOKAction shows the queued texts one at a time before hiding. Showing the HUD turns off
 * the scene event system unless the state is alert, and hiding it turns the event system back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDUI : MonoBehaviour
{
    /// <summary>
    /// Spinner speed in degrees per second around Z; at 200 a full turn takes 1.8 s.
    /// </summary>
    public float rotateSpeed = 200;

    /// <summary>
    /// FIFO of alert texts that arrived while an alert was already showing.
    /// </summary>
    private List<string> alertContents = new List<string>();

    private HUDCategory hUDCategory;

    [Header("进度")]
    public GameObject progressObj;

    [Header("事件")]
    public GameObject eventsystem;

    [Header("waiting")]
    public GameObject waitingObj;
    [Header("成功")]
    public GameObject successObj;
    [Header("失败")]
    public GameObject failObj;
    [Header("提示框")]
    public GameObject alertObj;
    public GameObject alertContentObj;
    private RectTransform rectComponent;

    // Use this for initialization
    void Start()
    {
        rectComponent = progressObj.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        rectComponent.Rotate(0, 0, rotateSpeed * Time.deltaTime);
    }

    private void OnEnable()
    {
        // Runs inside the SetActive call in ToggleVisible, after hUDCategory is assigned, so the
        // new state decides whether input is blocked. It fires only when the HUD goes from hidden
        // to shown, so a state change while visible keeps the earlier setting.
        if (hUDCategory != HUDCategory.HUDCategoryAlert)
        {
            eventsystem.SetActive(false);
        }
    }

    private void OnDisable()
    {
        eventsystem.SetActive(true);
    }

    public void  ToggleVisible(bool show,HUDCategory hUDCategory,string content="")
    {
        // While an alert is visible, any show request of any category is queued as text instead of
        // replacing the alert.
        if (this.hUDCategory == HUDCategory.HUDCategoryAlert && this.gameObject.activeInHierarchy && show)
        {
            alertContents.Add(content);
            return;
        }
        this.hUDCategory = hUDCategory;
        this.gameObject.SetActive(show);
        waitingObj.SetActive(false);
        successObj.SetActive(false);
        failObj.SetActive(false);
        alertObj.SetActive(false);
        if (show)
        {
            if (hUDCategory == HUDCategory.HUDCategoryWaiting)
            {
                waitingObj.SetActive(true);
            }
            else if (hUDCategory == HUDCategory.HUDCategorySuccess)
            {
                successObj.SetActive(true);
                // The coroutine stops if the object is disabled before the 1.2 s are up.
                StartCoroutine(ExecuteAfterTime(1.2f));
            }
            else if (hUDCategory == HUDCategory.HUDCategoryFail)
            {
                failObj.SetActive(true);
                StartCoroutine(ExecuteAfterTime(1.2f));
            }else if (hUDCategory == HUDCategory.HUDCategoryAlert)
            {
                alertContentObj.GetComponent<Text>().text = content ;
                alertObj.SetActive(true);
                BoomObj(alertObj);
            }
        }
    }

    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pop effect: grows to 1.2 in 0.2 s, dips to 0.95 in 0.1 s, then settles at 1 in 0.1 s, for
    /// 0.4 s in all.
    /// </summary>
    private void BoomObj(GameObject obj)
    {
        Sequence s = DOTween.Sequence();
        s.Append(obj.transform.DOScale(1.2f, 0.2f));
        s.Append(obj.transform.DOScale(0.95f, 0.1f));
        s.Append(obj.transform.DOScale(1f, 0.1f));
    }

    public void AlertOKAction()
    {
        if (alertContents.Count >0)
        {
            //循环显示
            alertContentObj.GetComponent<Text>().text = alertContents[0];
            BoomObj(alertObj);
            alertContents.RemoveAt(0);
        }
        else
	   	ToggleVisible(false, HUDCategory.HUDCategoryAlert);

    }
}
