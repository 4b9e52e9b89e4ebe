/*
 * Shows and hides UI panels to match the game state. UpdateGameState maps each state to a set of
 * prefabs, picking the score and result prefabs by GameManager's mode. UpdateUIActive then
 * reconciles the live instances in activeUIList with that set by name: wanted panels survive, the
 * rest are destroyed and missing ones are instantiated. The arena list, reward and pick-car views
 * are layered over the waiting panel found by GetWaitingUI, while the HUD object handles loading
 * and alerts. DebugDestoryAllUI tears all of this down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance
    {
        get;
        private set;
    }

    [Header("等待页")]
    public GameObject waitingPrefab;
    [Header("即将开始页")]
    public GameObject readyingPrefab;
    [Header("胜利页")]
    public GameObject victoryPrefab;
    [Header("积分页")]
    public GameObject scorePrefab;
    [Header("竞技场积分页")]
    public GameObject arenaScorePrefab;
    [Header("结果页面")]
    public GameObject resultPrefab;
    [Header("设置页面")]
    public GameObject settingPrefab;
    [Header("竞技场结果页面")]
    public GameObject arenaResultPrefab;
    [Header("选择车型页面")]
    public GameObject pickCarObj;
    [Header("车方向接收事件页面")]
    public GameObject playerEventObj;
    [Header("loading")]
    public GameObject hud;

    /// <summary>
    /// This holds live instances, not prefabs, and each instance is renamed to its prefab's name so
    /// that name matching works.
    /// </summary>
    private List<GameObject> activeUIList = new List<GameObject>();


    [HideInInspector]
    public bool hasReady;
    [HideInInspector]
    public bool hasContinue;

    private GameObject arenaListObj;
    private GameObject arenaRewardObj;

    void Awake()
    {
        Instance = this;
    }

    //更新游戏状态
    public void UpdateGameState(GameState state)
    {
        switch (state)
        {
            case GameState.GameStateWaiting:
                UpdateUIActive(new List<GameObject> { waitingPrefab });
                break;
            case GameState.GameStateReadying:
                UpdateUIActive(new List<GameObject> { readyingPrefab, GetScorePrefab() });
                break;
            case GameState.GameStatePlaying:
                UpdateUIActive(new List<GameObject> { GetScorePrefab() });
                break;
            case GameState.GameStateVictory:
                UpdateUIActive(new List<GameObject> { victoryPrefab, GetScorePrefab() });
                break;
            case GameState.GameStateResult:
                UpdateUIActive(new List<GameObject> { GetResultPrefab(), GetScorePrefab() });
                break;
        }
    }

    private GameObject GetScorePrefab()
    {
        // Any mode other than GameModeIndivid uses the arena variant.
        if (GameManager.Instance.gameMode == GameMode.GameModeIndivid)
        {
            return scorePrefab;
        }
        return arenaScorePrefab;
    }

    private GameObject GetResultPrefab()
    {
        if (GameManager.Instance.gameMode == GameMode.GameModeIndivid)
        {
            return resultPrefab;
        }
        return arenaResultPrefab;
    }

    //刷新UI的显示
    private void UpdateUIActive(List<GameObject> actives)
    {
        List<GameObject> newUIList = new List<GameObject>();

        // Existing instances are matched to requested prefabs by name. When Readying changes to
        // Playing, the score panel is kept, the readying panel is destroyed and nothing new is
        // created.
        for (int i = 0; i < activeUIList.Count; i++)
        {
            GameObject ui = activeUIList[i];
            var hasExist = false;
            for (int j = 0; j < actives.Count; j++)
            {
                if (actives[j].name.Equals(ui.name))
                {
                    hasExist = true;
                    // Removing the match lets each prefab claim at most one instance, and it
                    // leaves only the prefabs that still need creating. It changes the caller's
                    // list, and UpdateGameState always passes a fresh one.
                    actives.RemoveAt(j);
                    break;
                }
            }
            if (!hasExist)
            {
                Destroy(ui);
            }
            else
            {
                newUIList.Add(ui);
            }
        }

        activeUIList = new List<GameObject>(newUIList);

        for (int i = 0; i < actives.Count; i++)
        {
            GameObject ui = actives[i];
            GameObject newUI = GameObject.Instantiate(ui);
            // Instantiate adds "(Clone)" to the name, so restoring the prefab's name lets the next
            // call match this instance.
            newUI.name = ui.name;

            activeUIList.Add(newUI);
        }
    }

    //展示loading页面
    public void ToggleLoading(bool show)
    {
        hud.GetComponent<HUDUI>().ToggleVisible(show, HUDCategory.HUDCategoryWaiting);
    }

    //展示加载完成页面
    public void ShowHud(HUDCategory complete)
    {
        hud.GetComponent<HUDUI>().ToggleVisible(true, complete);
    }

    //alert框
    public void ShowAlert(string content)
    {
        hud.GetComponent<HUDUI>().ToggleVisible(true, HUDCategory.HUDCategoryAlert, content);
    }

    //展示竞技场列表
    public void ShowArenaList()
    {
        // The list opens only while a waiting panel is live; otherwise the call does nothing.
        WaitingUI waitingUI = GetWaitingUI();
        if (waitingUI != null)
        {
            waitingUI.gameObject.SetActive(false);
            arenaListObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/ArenaList"));
        }
    }

    //关闭竞技场列表
    public void CloseArenaList()
    {
        WaitingUI waitingUI = GetWaitingUI();
        if (waitingUI != null)
        {
            waitingUI.gameObject.SetActive(true);
            Destroy(arenaListObj);
        }
    }

    //展示奖励面板
    public void ShowRewardView()
    {
        // The list is hidden rather than destroyed so that CloseRewardView(false) can show it
        // again.
        arenaListObj.SetActive(false);
        arenaRewardObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/RewardAD"));
    }

    public void CloseRewardView(bool doContinue)
    {
        Destroy(arenaRewardObj);
        // Continuing removes the list entirely, while declining returns to it.
        if (doContinue)
        {
            Destroy(arenaListObj);
        }
        else
        {
            arenaListObj.SetActive(true);
        }
    }

    //展示复活倒计时
    public void ShowReviveTime()
    {
        // The countdown is not tracked, so neither UpdateUIActive nor DebugDestoryAllUI removes
        // it.
        GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/ReviveTime"));
    }

    public void TogglePickCarView()
    {
        // The picker flips state, and when a waiting panel is live, it and the direction-event
        // object take the opposite state.
        pickCarObj.SetActive(!pickCarObj.activeInHierarchy);

        WaitingUI waitingUI = GetWaitingUI();
        if (waitingUI != null)
        {
            waitingUI.gameObject.SetActive(!pickCarObj.activeInHierarchy);
            playerEventObj.SetActive(!pickCarObj.activeInHierarchy);
        }
    }

    private WaitingUI GetWaitingUI()
    {
        for (int i = 0; i < activeUIList.Count; i++)
        {
            // Returns the first live instance that carries a WaitingUI component.
            WaitingUI waitingUI = activeUIList[i].GetComponent<WaitingUI>();
            if (waitingUI != null)
            {
                return waitingUI;
            }
        }
        return null;
    }

    public void DebugDestoryAllUI()
    {
        for (int i = 0; i < activeUIList.Count; i++)
        {
            Destroy(activeUIList[i]);
        }

        if (arenaListObj != null)
        {
            Destroy(arenaListObj);
        }
        if (arenaRewardObj)
        {
            Destroy(arenaRewardObj);
        }

        // Puts the picker and the event object in their picker-closed states.
        pickCarObj.SetActive(false);
        playerEventObj.SetActive(true);

        // Resetting the list stops destroyed instances from being matched or destroyed again by
        // later calls.
        activeUIList = new List<GameObject>();
    }
}
