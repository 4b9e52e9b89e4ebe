/*
 * Runs rounds as an endless coroutine chain: wait for the UI's ready flag, a readying delay, play
 * until the CarsController reports game over, an ending step, and a result step. After the result
 * it shows an interstitial ad and starts the chain again. Entering the waiting state rebuilds the
 * level: the saved scene prefab is instantiated, its "AiCars" and "PlayerTemp" placeholder
 * transforms are swapped for real cars, and all are wired to a fresh CarsController. Other scripts
 * reach it through the static Instance and use its pass-through methods for input, stats and
 * debug.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour
{
    [Header("关卡")]
    public GameObject[] levelScenes;
    [Header("ai车")]
    public GameObject aiCarPrefab;
    [Header("玩家车")]
    public GameObject playerCarPrefab;

    [Header("胜利相机")]
    public GameObject victoryCm;

    [Header("地图每秒缩小的比例")]
    public float mapScaleRate = 0.01f;
    [Header("地图缩小竞技场/普通模式的倍数")]
    public float arenaMapScaleRateAdd = 2f;
    [Header("地图最小比例.基于初始比例")]
    public Vector3 mapMinScale = new Vector3(0.3f, 1f, 0.3f);
    [Header("AI黄金车最多的数量")]
    public int aiGoldMaxCount = 4;

    [Header("玩家国家代码")]
    public int PlayerCountryCode;

    private string GameID = "YOUR_UNITY_ADS_GAME_ID";
    public string placementId = "Interstitial";

    [HideInInspector]
    public GameState gameState;
    [HideInInspector]
    public GameMode gameMode;

    private GameObject scene;
    private CarsController carsController;

    /// <summary>
    /// Set in Awake with no guard, so if several GameManagers exist the last one to wake wins.
    /// </summary>
    public static GameManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        Advertisement.Initialize(GameID);//插屏广告初始化
    }
    void Start()
    {
        // Runs before GameLoop starts, because CreateScene and the round steps read CarInfoItem
        // and CarLevelItem data.
        CarInfoItem.LoadJson();
        CarLevelItem.LoadJson();
        CarUnlockItem.LoadJson();
        StartCoroutine("GameLoop");
    }

    /// <summary>
    /// Each phase is awaited in turn, so no phase begins until the one before it finishes. The loop
    /// restarts itself by name so that DebugReload can stop it with StopCoroutine("GameLoop").
    /// </summary>
    IEnumerator GameLoop()
    {
        yield return StartCoroutine(RoundWaiting());
        yield return StartCoroutine(RoundReadying());
        yield return StartCoroutine(RoundPlaying());
        yield return StartCoroutine(RoundEnding());
        yield return StartCoroutine(RoundResult());
        showInterstitial();
        StartCoroutine("GameLoop");
    }
    [HideInInspector]
    public int leftTime;
    [HideInInspector]
    public bool timeUp;
    /// <summary>
    /// levelUP is set in RoundEnding when the new level's entry has upgrade == 1, and it is
    /// consumed at the start of the next RoundWaiting to show the ranking alert.
    /// </summary>
    private bool levelUP, ladderUP;
    IEnumerator RoundWaiting()
    {

        // Both flags are cleared here so that presses from the previous round don't skip the two
        // waits.
        UIManager.Instance.hasContinue = false;
        UIManager.Instance.hasReady = false;

        timeUp = false;


        if (levelUP)
        {
            levelUP = false;
            var carLevel = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel);
            UIManager.Instance.ShowAlert("You Reached New Ranking Level!\n" + carLevel.grade);
        }

        // Entering the waiting state is what builds the new scene (see UpdateGameState).
        UpdateGameState(GameState.GameStateWaiting);

        while (!UIManager.Instance.hasReady)
        {
            yield return null;
        }
    }

    IEnumerator RoundReadying()
    {
        UpdateGameState(GameState.GameStateReadying);

        // The country code is fetched only while it is still 0, so a value set in the inspector or
        // fetched in an earlier round is kept.
        if (PlayerCountryCode == 0)
        {
            PlayerCountryCode = NativeBridge.GetCountryCode();
        }

        carsController.GameBegin();
        yield return new WaitForSeconds(GameConfig.readyingTime);

    }
    IEnumerator RoundPlaying()
    {
        UpdateGameState(GameState.GameStatePlaying);
        while (!carsController.GameOver())
        {
            yield return null;
        }
    }

    IEnumerator RoundEnding()
    {

        int newLevelIndex = 0;
        // With more than one level, it keeps drawing until the index differs from the current one.
        // For example, with 3 levels and a saved index of 1, it loops until it draws 0 or 2. The
        // saved index is read by CreateScene at the next waiting phase.
        if (levelScenes.Length > 1)
        {
            do
            {
                newLevelIndex = UnityEngine.Random.Range(0, levelScenes.Length);
            } while (newLevelIndex == SaveManager.Instance.scenesIndex);

        }
        else
        {
            newLevelIndex = SaveManager.Instance.scenesIndex;
        }

        SaveManager.Instance.SaveScenesIndex(newLevelIndex);
        SaveManager.Instance.SaveKillCount(GetKillNum());

        if (carsController.Victory())
        {
            // If GetCarLevel returns null for the next level, the player's level and both flags
            // stay as they are.
            int newLevel = SaveManager.Instance.playerLevel + 1;
            var carLevel = CarLevelItem.GetCarLevel(newLevel);
            if (carLevel != null)
            {
                ladderUP = true;
                levelUP = carLevel.upgrade == 1;
                SaveManager.Instance.SavePlayerLevel(newLevel);
            }

            victoryCm.SetActive(true);
            UpdateGameState(GameState.GameStateVictory);

            // On a win the victory camera holds for 3 seconds. A loss passes through after one
            // frame.
            yield return new WaitForSeconds(3);
        }
        else
        {
            yield return null;
        }
    }

    IEnumerator RoundResult()
    {

        victoryCm.SetActive(false);
        // The coins are based on the level after any raise above, so GetCarLevel must return an
        // entry for the current level.
        SaveManager.Instance.SaveCoinCount(SaveManager.Instance.coinCount + CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel).LevelScore());
        UpdateGameState(GameState.GameStateResult);

        while (!UIManager.Instance.hasContinue)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The state is stored and the scene is built before the UI is told, so the UI sees the new
    /// scene when it updates.
    /// </summary>
    void UpdateGameState(GameState state)
    {
        gameState = state;
        if (state == GameState.GameStateWaiting)
        {
            CreateScene();
        }
        UIManager.Instance.UpdateGameState(state);
    }

    /// <summary>
    /// The scene prefab must have children named "AiCars", "PlayerTemp" and "Map". Destroy is
    /// deferred, so the old scene lingers until the end of the frame.
    /// </summary>
    void CreateScene()
    {
        if (scene != null)
        {
            Destroy(scene);
        }
        GameObject levelScene = levelScenes[SaveManager.Instance.scenesIndex];
        scene = Instantiate(levelScene);
        scene.transform.localPosition = Vector3.zero;
        //假aicar的位置父节点
        Transform aiEmpty = scene.transform.Find("AiCars");
        carsController = scene.AddComponent<CarsController>();
        List<Transform> list = new List<Transform>();
        List<CarInfoItem> usedInfo = new List<CarInfoItem>();
        // The count is taken before the loop because each new AI car becomes a child of aiEmpty.
        // Indexes below n still reach only the original placeholders, which come first.
        int n = aiEmpty.childCount;
        for (var i = 0; i < n; i++)
        {
            Transform aiCarEmpty = aiEmpty.GetChild(i);
            //创建真aicar
            GameObject aiCarGameObject = Instantiate(aiCarPrefab, aiEmpty);
            // AI cars start inactive, and CarsController.cars gets them before the player car,
            // which is added last.
            aiCarGameObject.SetActive(false);
            aiCarGameObject.transform.localPosition = aiCarEmpty.localPosition;
            AICar aiCar = aiCarGameObject.GetComponent<AICar>();
            aiCar.carsController = carsController;
            aiCar.carInfoItem = GetCarInfo(usedInfo);
            // Random.Range with ints excludes the maximum, so this yields 1 to carModelCount
            // inclusive.
            aiCar.carModelID = UnityEngine.Random.Range(1, GameConfig.carModelCount + 1);
            carsController.cars.Add(aiCarGameObject);

            list.Add(aiCarEmpty);
        }
        // Placeholders are destroyed after the loop, once their positions have been copied.
        foreach (var item in list)
        {
            Destroy(item.gameObject);
        }

        Transform playerTempEmpty = scene.transform.Find("PlayerTemp");
        //创建真playerCar
        GameObject playerGameObject = Instantiate(playerCarPrefab, scene.transform);
        PlayerCar playerCar = playerGameObject.GetComponent<PlayerCar>();
        playerCar.carsController = carsController;
        playerCar.carModelID = SaveManager.Instance.playerCarID;
        playerGameObject.transform.localPosition = playerTempEmpty.localPosition;

        // The placeholder's world rotation becomes the heading PlayerCar.BeginGame tweens to.
        playerCar.defaultRotate = playerTempEmpty.rotation.eulerAngles;
        Destroy(playerTempEmpty.gameObject);


        carsController.cars.Add(playerGameObject);

        carsController.playerCar = playerGameObject;
        carsController.mapBox = scene.transform.Find("Map").gameObject;
    }

    /// <summary>
    /// Draws random entries until it finds one not already used this scene, then records it. There
    /// must be at least as many items as AI placeholders, or the loop never ends. Each drawn entry,
    /// even a rejected one, has killed reset to 0.
    /// </summary>
    CarInfoItem GetCarInfo(List<CarInfoItem> usedInfo)
    {
        CarInfoItem carInfo = null;
        do
        {
            carInfo = CarInfoItem.items[UnityEngine.Random.Range(0, CarInfoItem.items.Length)];
            carInfo.killed = 0;

        } while (usedInfo.Contains(carInfo));

        usedInfo.Add(carInfo);

        return carInfo;
    }

    public void ChangePalyerCarModel()
    {
        carsController.playerCar.GetComponent<PlayerCar>().ChangePalyerCarModel();
    }

    public void ChangePlayerCarSkin(bool next)
    {
        carsController.playerCar.GetComponent<PlayerCar>().ChangePalyerCarSkin(next);
    }

    /// <summary>
    /// Input is ignored once the round is over. The same check guards RotateEndPlayerCar.
    /// </summary>
    public void RotatePlayerCar(Vector3 direction)
    {
        if (!carsController.GameOver())
        {
            carsController.playerCar.GetComponent<PlayerCar>().DoRotate(direction);
        }
    }

    public void RotateEndPlayerCar()
    {
        if (!carsController.GameOver())
        {
            carsController.playerCar.GetComponent<PlayerCar>().DoRotateEnd();
        }
    }
    public bool Victory()
    {
        return carsController.Victory();
    }

    public int GetKillNum()
    {
        return GetKillCarInfo().Count;
    }

    public string GetKillerName()
    {
        return carsController.killerName;
    }

    public List<CarInfoItem> GetKillCarInfo()
    {
        return carsController.killCarInfoList;
    }

    public List<CarInfoItem> GetReportInfo()
    {
        return carsController.carInfoList;
    }

    /// <summary>
    /// A win returns 1. Otherwise it returns the entry count of carsController.cars plus one; for
    /// example, 3 entries gives 4.
    /// </summary>
    public int GetRank()
    {
        var n = carsController.cars.Count;
        return carsController.Victory() ? 1 : n + 1;
    }

    public int PlayerLeftLife()
    {
        return carsController.PlayerLeftLife();
    }

    public void SetPlayerLeftLife(int life)
    {
        carsController.SetPlayerLeftLife(life);
    }

    public void DebugVictory()
    {
        carsController.DebugVictory();
    }

    /// <summary>
    /// Restarting by name works only because GameLoop was started with its string name.
    /// </summary>
    public void DebugReload()
    {
        StopCoroutine("GameLoop");
        StartCoroutine("GameLoop");
    }

    /// <summary>
    /// 插屏广告
    /// </summary>
    public void showInterstitial()
    {
        // If ads are not initialized or the placement is not ready, nothing is shown and the next
        // round starts at once.
        if (Advertisement.isInitialized && Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            Advertisement.Show(placementId, options);
        }
    }
    /// <summary>
    /// Only logs the outcome and gives no reward.
    /// </summary>
    public void HandleShowResult(ShowResult result)   //回调方法
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }

}
