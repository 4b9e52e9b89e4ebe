/*
 * Keeps the player's progress (skin, level, name, scene, kills, coins, car, unlocked cars, uid,
 * login time) in public fields mirrored to PlayerPrefs. Awake publishes the instance and loads
 * each field from its key, using the field's initializer as the fallback. Each Save method sets
 * the field and then writes the matching key, so other code should read the fields only after
 * Awake has run.
 */
using System;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance
    {
        get;
        private set;
    }

    [Header("玩家皮肤1-10（废弃，用playerCarID）")]
    public int playerSkin = 1;
    [Header("场景索引")]
    public int scenesIndex;
    [Header("总杀敌数")]
    public int killCount;
    [Header("玩家等级")]
    public int playerLevel = 1;
    [Header("玩家名字")]
    public string playerName = "";

    [Header("金币总数")]
    public int coinCount;

    [Header("玩家车id")]
    public int playerCarID = 1;

    [Header("玩家已解锁车id，逗号间隔")]
    public string playerUnlockCar = "";

    [HideInInspector]
    public int coinChangeValue;

    [Header("玩家uid")]
    public string uid = "";

    public string loginTime = "";

    void Awake()
    {
        // The instance is whichever object woke last, and reading it before any Awake has run
        // gives null.
        Instance = this;

        // Each read falls back to the field's current value, so a fresh install keeps defaults
        // such as level 1 and car 1.
        playerSkin = PlayerPrefs.GetInt("palyerCarSkin", playerSkin);
        playerLevel = PlayerPrefs.GetInt("playerCarLevel", playerLevel);
        playerName = PlayerPrefs.GetString("playerName", playerName);

        scenesIndex = PlayerPrefs.GetInt("scenesIndex", scenesIndex);
        // A stored index above 14 resets to 0, so 15 becomes 0; negative values pass through
        // unchanged.
        if (scenesIndex > 14)
        {
            scenesIndex = 0;
        }

        killCount = PlayerPrefs.GetInt("killCount", killCount);

        loginTime = PlayerPrefs.GetString("loginTime", loginTime);
        if (string.IsNullOrEmpty(loginTime))
        {
            // SaveLoginTime writes only the pref, not the field, so the value is read back here.
            // Awake records a time only when none is stored, so later launches keep the first one.
            SaveLoginTime();
            loginTime = PlayerPrefs.GetString("loginTime", loginTime);
        }

        coinCount = PlayerPrefs.GetInt("coinCount", coinCount);

        playerCarID = PlayerPrefs.GetInt("playerCarID", playerCarID);
        playerUnlockCar = PlayerPrefs.GetString("playerUnlockCar", playerUnlockCar);

        uid = PlayerPrefs.GetString("uid", uid);
    }

    public void SavePlayerSkin(int value)
    {
        playerSkin = value;
        PlayerPrefs.SetInt("palyerCarSkin", playerSkin);
    }

    public void SavePlayerLevel(int value)
    {
        playerLevel = value;
        PlayerPrefs.SetInt("playerCarLevel", playerLevel);
    }

    public void SavePlayerName(string value)
    {
        playerName = value;
        PlayerPrefs.SetString("playerName", playerName);
    }

    public void SaveScenesIndex(int value)
    {
        scenesIndex = value;
        PlayerPrefs.SetInt("scenesIndex", scenesIndex);
    }

    public void SaveKillCount(int value)
    {
        // This adds to the total rather than replacing it, so SaveKillCount(3) on a total of 10
        // stores 13.
        killCount += value;
        PlayerPrefs.SetInt("killCount", killCount);
    }

    public void SaveLoginTime()
    {
        // The time is formatted with the device's current culture, so the stored text differs by
        // locale.
        PlayerPrefs.SetString("loginTime", DateTime.Now.ToString());
    }

    public void SaveCoinCount(int value)
    {
        // This replaces the total rather than adding to it, so callers pass the new total and not
        // a change.
        coinCount = value;
        PlayerPrefs.SetInt("coinCount", coinCount);
    }

    public void SavePlayerCarID(int value)
    {
        playerCarID = value;
        PlayerPrefs.SetInt("playerCarID", playerCarID);
    }

    public void SavePlayerUnlockCar(string value)
    {
        // The list is stored as given, with no parsing or check for duplicates.
        playerUnlockCar = value;
        PlayerPrefs.SetString("playerUnlockCar", playerUnlockCar);
    }

    public void SaveUid(string value)
    {
        uid = value;
        PlayerPrefs.SetString("uid", uid);
    }

    [HideInInspector]
    public string debugProxyAddress = "";
}
