/*
 * Exercises the UI panels, each test on a fresh host: the HUD alert queue, loading and toast
 * states, the debug panel's typed fields, reloading saved progress from the same prefs file, and
 * the home-page decor, frame rate and score overlay. Results are read from host.Show text, tap
 * outcomes and the SaveManager and GameManager singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PanelTests
{
    [Fact]
    public void AlertsQueueLoadingTurnsTapsOffAndToastsHideAfterAMoment()
    {
        var host = new Host(StartTests.NewPrefs());
        // Two alerts in a row are queued: the second appears only after the first is dismissed
        // with ok, and the HUD hides once both are gone.
        UIManager.Instance.ShowAlert("first");
        UIManager.Instance.ShowAlert("second");
        Assert.Contains("[HUD] AlertText: first  <ok>", host.Show());
        Assert.True(host.Tap("ok"));
        Assert.Contains("[HUD] AlertText: second  <ok>", host.Show());
        host.Tap("ok");
        Assert.False(host.hud.activeSelf);

        UIManager.Instance.ToggleLoading(true);
        Assert.Contains("[HUD] Loading: Loading...", host.Show());
        // While loading shows, taps are swallowed, so Tap reports false; turning loading off
        // re-enables the event system.
        Assert.False(host.Tap("play"));
        UIManager.Instance.ToggleLoading(false);
        Assert.True(host.eventSystem.activeSelf);

        UIManager.Instance.ShowHud(HUDCategory.HUDCategorySuccess);
        Assert.Contains("[HUD] Success: Success", host.Show());
        // A success toast disables input at once; the HUD is still up after 1.1 seconds but gone
        // by 1.3, when input returns.
        Assert.False(host.eventSystem.activeSelf);
        host.Wait(1.1f);
        Assert.True(host.hud.activeSelf);
        host.Wait(0.2f);
        Assert.False(host.hud.activeSelf);
        Assert.True(host.eventSystem.activeSelf);
        UIManager.Instance.ShowHud(HUDCategory.HUDCategoryFail);
        Assert.Contains("[HUD] Fail: Fail", host.Show());
    }

    [Fact]
    public void DebugPanelAppliesWhatIsTypedAndAnEmptyFieldChangesNothing()
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("debug");
        Assert.Contains("map=[0]  <mapok>  level=[1]  <levelok>  coins=[0]", host.Show());
        host.Type("map", "1");
        host.Tap("mapok");
        host.Step();
        Assert.Equal(1, SaveManager.Instance.scenesIndex);
        // Applying map 1 rebuilds the cars from that level's AiCars spawns plus one for the
        // player.
        Assert.Equal(GameManager.Instance.levelScenes[1].transform.Find("AiCars").childCount + 1, host.Cars.cars.Count);

        host.Tap("pick");
        host.Tap("debug");
        host.Type("coins", "700");
        host.Tap("coinsok");
        Assert.Equal(700, SaveManager.Instance.coinCount);
        Assert.True(host.steering.activeSelf);
        host.Tap("debug");
        host.Type("proxy", "localhost:8888");
        host.Tap("proxyok");
        Assert.Equal("localhost:8888", SaveManager.Instance.debugProxyAddress);

        // An empty entry in any field, applied with its ok button, leaves the saved value
        // unchanged, as the asserts after the loop show.
        foreach (var field in new[] { "map", "level", "coins" })
        {
            host.Tap("debug");
            host.Type(field, "");
            host.Tap(field + "ok");
        }
        Assert.Equal(1, SaveManager.Instance.scenesIndex);
        Assert.Equal(1, SaveManager.Instance.playerLevel);
        Assert.Equal(700, SaveManager.Instance.coinCount);
        host.Tap("debug");
        host.Tap("victory");
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);

        host.Tap("debug");
        host.Tap("delete");
        Assert.Equal(0, PlayerPrefs.GetInt("coinCount"));
    }

    [Fact]
    public void SavedProgressSurvivesARestart()
    {
        var prefs = StartTests.NewPrefs();
        var host = RoundTests.Readying();
        // Readying creates its own prefs file, so the path is switched afterwards and only the
        // saves below land in prefs.
        PlayerPrefs.path = prefs;
        var save = SaveManager.Instance;
        save.SavePlayerCarID(5);
        save.SavePlayerUnlockCar(",5");
        save.SaveUid("u-42");
        save.SaveLoginTime();
        // Marking the player as the last hitter and moving the car off the map gives the player a
        // kill before the forced victory.
        host.Cars.cars[0].GetComponent<Car>().lastCollisionCar = host.Cars.playerCar;
        host.Cars.cars[0].transform.position = new Vector3(20, 0, 0);
        host.Wait(1);
        host.Tap("debug");
        host.Tap("victory");
        host.Wait(5);
        host.Tap("continue");
        host.Quit();
        string login = PlayerPrefs.GetString("loginTime");

        // A new host on the same prefs file must read back level 2, one kill, 45 coins, map 1 and
        // the saved login time, car id, unlocks and uid.
        new Host(prefs);
        save = SaveManager.Instance;
        Assert.Equal((2, 1, 45, 1, login), (save.playerLevel, save.killCount, save.coinCount, save.scenesIndex, save.loginTime));
        Assert.Equal((5, ",5", "u-42"), (save.playerCarID, save.playerUnlockCar, save.uid));
    }

    [Fact]
    public void DecorMovesFrameRateIsTheHostsAndTheScoreOverlayLetsDragsThrough()
    {
        var host = new Host(StartTests.NewPrefs());
        Assert.Equal(60, Application.targetFrameRate);
        var shark = host.Find("Shark");
        var frog = host.Find("Frog").GetComponent<FrogAnimation>();
        var start = shark.transform.position;
        // Over 13.7 seconds the shark moves more than one unit, the frog logs its text, its
        // animator plays once and its particles twice.
        var log = RoundTests.Logged(() => host.Wait(13.7f));
        Assert.True(Vector3.Distance(start, shark.transform.position) > 1);
        Assert.Contains("青蛙动画", log);
        Assert.Equal(1, frog.forgObj.GetComponent<Animator>().plays);
        Assert.Equal(2, host.Find("Frog").GetComponentInChildren<ParticleSystem>().plays);

        host.Tap("play");
        host.Wait(3.2f);
        // Once playing, ScoreUI carries TouchIgnore, so a drag still reaches the steering and
        // turns the player to 45 degrees.
        Assert.NotNull(host.Find("ScoreUI").GetComponent<TouchIgnore>());
        host.Drag(100, 100);
        Assert.Equal(45, host.Cars.playerCar.transform.eulerAngles.y, 0.5f);
    }
}
