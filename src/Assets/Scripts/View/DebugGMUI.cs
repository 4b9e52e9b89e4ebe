/*
 * A debug panel that edits saved game values and forces restarts. OpenDebug toggles the input list
 * and, when opening it, fills each field from SaveManager. Each apply action hides the list,
 * parses its field and saves through SaveManager. It then reloads the game or rebuilds the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugGMUI : MonoBehaviour
{
    public GameObject levelObj;
    public GameObject itemsObj;
    public GameObject removeAdBtn;
    public GameObject playerLevelObj;
    public GameObject coinObj;
    public GameObject proxyObj;
    public GameObject levelTipObj;

    // Start is called before the first frame update
    void Start()
    {
        // Shows the valid map index range, e.g. 0~4 for five level scenes.
        levelTipObj.GetComponent<Text>().text = $"地图编号(0~{GameManager.Instance.levelScenes.Length - 1})";
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenDebug()
    {
        itemsObj.SetActive(!itemsObj.activeInHierarchy);

        if (itemsObj.activeInHierarchy)
        {
            levelObj.GetComponent<InputField>().text = SaveManager.Instance.scenesIndex + "";
            playerLevelObj.GetComponent<InputField>().text = SaveManager.Instance.playerLevel + "";
            coinObj.GetComponent<InputField>().text = SaveManager.Instance.coinCount + "";
            proxyObj.GetComponent<InputField>().text = SaveManager.Instance.debugProxyAddress;
        }
    }

    public void LevelChangeAction()
    {
        itemsObj.SetActive(false);
        var level = levelObj.GetComponent<InputField>().text;
        // int.Parse throws on non-numeric or out-of-range text; the list is already hidden and
        // nothing is saved in that case.
        if (level != "" && level != null && level.Length > 0)
        {
            var levelInt = int.Parse(level);
            SaveManager.Instance.SaveScenesIndex(levelInt);
            GameManager.Instance.DebugReload();
        }
    }

    public void PlayerLevelChangeAction()
    {
        itemsObj.SetActive(false);
        var level = playerLevelObj.GetComponent<InputField>().text;
        if (level != "" && level != null && level.Length > 0)
        {
            var levelInt = int.Parse(level);
            SaveManager.Instance.SavePlayerLevel(levelInt);
            GameManager.Instance.DebugReload();
        }
    }

    public void PlayerCoinAction()
    {
        itemsObj.SetActive(false);
        var coin = coinObj.GetComponent<InputField>().text;
        if (coin != "" && coin != null && coin.Length > 0)
        {
            var coinInt = int.Parse(coin);
            SaveManager.Instance.SaveCoinCount(coinInt);
            // Instead of a reload, the UI is destroyed and rebuilt for the current game state.
            UIManager.Instance.DebugDestoryAllUI();
            UIManager.Instance.UpdateGameState(GameManager.Instance.gameState);
        }
    }

    public void DeleteAllData()
    {
        itemsObj.SetActive(false);
        // Wipes every PlayerPrefs key, then reloads the game.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        GameManager.Instance.DebugReload();
    }

    public void VictoryAction()
    {
        itemsObj.SetActive(false);
        // Forcing a win works only while a round is playing.
        if (GameManager.Instance.gameState == GameState.GameStatePlaying)
        {
            GameManager.Instance.DebugVictory();
        }
    }

    public void SetProxyAddress()
    {
        // Only sets the SaveManager field; no reload follows.
        SaveManager.Instance.debugProxyAddress = proxyObj.GetComponent<InputField>().text;
        itemsObj.SetActive(false);
    }
}
