/*
 * Plays rounds end to end: Readying starts one and waits through the countdown, Place and HeadOn
 * pose cars with zero velocity, and Step or Wait lets the game resolve contacts. Tests cover the
 * state sequence from ready to result, the result screen and continue, ladder wins, bump impulses,
 * kill credit and removal of cars off the map. Logged captures console output for checks on ad and
 * native calls.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    // an individual round in READY?/GO!: every car is on the map and stands still
    public static Host Readying()
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("play");
        host.Wait(2.2f);
        return host;
    }

    static Car AI(Host host, int i) => host.Cars.cars[i].GetComponent<Car>();

    static Car Player(Host host) => host.Cars.playerCar.GetComponent<Car>();

    static void Place(Car car, float x, float z, float heading)
    {
        car.transform.position = new Vector3(x, 0, z);
        car.transform.rotation = Quaternion.Euler(0, heading, 0);
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // the player at the centre facing north and the other car running into its front
    static void HeadOn(Host host, Car player, Car other)
    {
        Place(player, 0, 0, 0);
        Place(other, 0, 1.2f, 180);
        host.Step();
    }

    static Vector3 Velocity(Car car) => car.GetComponent<Rigidbody>().velocity;

    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    public static string Logged(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Output goes to a buffer; finally restores the previous writer even if the action throws,
        // so later tests still log normally.
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void PlayLeadsToARoundWhereAICarsDriveTheDragSteersAndItEndsOnItsOwn()
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("play");
        host.Wait(0.1f);
        Assert.Equal(GameState.GameStateReadying, GameManager.Instance.gameState);
        host.Wait(3.5f);
        Assert.Equal(GameState.GameStatePlaying, GameManager.Instance.gameState);
        Assert.Equal(66, Camera.main.transform.eulerAngles.x, 0.5f);
        var spawns = GameManager.Instance.levelScenes[0].transform.Find("AiCars");
        // At least one AI car must be active and off its spawn point, showing the AI drives.
        Assert.Contains(Enumerable.Range(0, spawns.childCount), i => host.Cars.cars[i].activeSelf && host.Cars.cars[i].transform.localPosition != spawns.GetChild(i).localPosition);
        host.Drag(100, 100);
        Assert.Equal(45, Player(host).transform.eulerAngles.y, 0.5f);
        // A drag of (100, 100) sets the heading to 45 and the velocity points along
        // Util.GetForceByAngles(45, 1).
        Near(Util.GetForceByAngles(45, 1), Velocity(Player(host)).normalized);
        // The round gets at most 20 seconds to end with no input; at the result the player car is
        // gone.
        for (int i = 0; i < 20 && GameManager.Instance.gameState == GameState.GameStatePlaying; i++)
        {
            host.Wait(1);
        }
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
        Assert.Null(host.Cars.playerCar);
    }

    [Fact]
    public void ResultShowsRankKillsKillerAndCoinsThenContinueLeadsHomeOnANewLevel()
    {
        var host = Readying();
        Car player = Player(host), victim = AI(host, 0), killer = AI(host, 1);
        HeadOn(host, player, victim);
        // Moving the victim to x = 20 puts it off the map after the player hit it, so the player
        // gets the kill.
        Place(victim, 20, 0, 0);
        host.Wait(1);
        HeadOn(host, player, killer);
        Place(player, 20, 0, 0);
        host.Wait(3);
        var show = host.Show();
        // The player left the list, so rank is the remaining car count plus one; one kill earns 30
        // coins.
        Assert.Contains($"[ResultUI] Rank: {host.Cars.cars.Count + 1}  Kills: 1  Killer: {killer.carInfoItem.Name}  Coins: 30", show);
        Assert.Equal(30, SaveManager.Instance.coinCount);
        host.Tap("debug");
        host.Type("coins", "30");
        host.Tap("coinsok");
        host.Wait(2);
        Assert.True(host.Tap("continue"));
        // Continue plays an interstitial ad, then returns home on map 1 with that level's cars
        // loaded and the kill kept.
        var log = Logged(() => host.Wait(0.5f));
        Assert.Contains("[ad] Interstitial played: Finished", log);
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
        Assert.Equal(1, SaveManager.Instance.scenesIndex);
        Assert.Equal(1, SaveManager.Instance.killCount);
        Assert.Equal(30, SaveManager.Instance.coinCount);
        Assert.Equal(GameManager.Instance.levelScenes[1].transform.Find("AiCars").childCount + 1, host.Cars.cars.Count);
    }

    [Fact]
    public void AWinRaisesTheLadderTurnsTheVictoryCameraOnAndATierStepAlertsTheGrade()
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("debug");
        host.Type("level", "5");
        host.Tap("levelok");
        host.Tap("play");
        host.Wait(4);
        // At ladder level 5 the AI follow probability is 0.18; after the win, at level 6, it is
        // 0.2.
        Assert.Equal(0.18f, ((AICar)AI(host, 0)).aiFollowProbability);
        host.Tap("debug");
        host.Tap("victory");
        host.Wait(1);
        Assert.Equal(GameState.GameStateVictory, GameManager.Instance.gameState);
        Assert.Equal(6, SaveManager.Instance.playerLevel);
        // The victory camera is on one second after the win and off three seconds later, before
        // the result shows rank 1.
        Assert.True(host.victoryCamera.activeSelf);
        host.Wait(3);
        Assert.False(host.victoryCamera.activeSelf);
        Assert.Contains("Rank: 1", host.Show());
        host.Tap("continue");
        host.Wait(0.5f);
        // Level 6 starts a new tier, so continue alerts its grade, Silver 5, matching the level
        // table.
        Assert.Contains("[HUD] AlertText: You Reached New Ranking Level! Silver 5  <ok>", host.Show());
        host.Tap("debug");
        host.Type("map", "0");
        host.Tap("mapok");
        host.Tap("play");
        host.Wait(4);
        Assert.Equal(0.2f, ((AICar)AI(host, 0)).aiFollowProbability);
        host.Tap("debug");
        host.Tap("victory");
        host.Wait(1);
        Assert.Equal(7, SaveManager.Instance.playerLevel);
    }

    [Fact]
    public void BumpsPushAsTheTailHeadOnAndSideRulesSay()
    {
        var host = Readying();
        Car player = Player(host), behind = AI(host, 0), ahead = AI(host, 1), side = AI(host, 2);
        Place(player, 0, 0, 0);
        Place(behind, 0, -1.2f, 0);
        host.Step();
        // A car hitting the player's tail pushes the player forward at 6 * 1.6 = 9.6 and bounces
        // back at 6.
        Near(new Vector3(0, 0, 6 * 1.6f), Velocity(player));
        Near(new Vector3(0, 0, -6), Velocity(behind));

        Place(behind, 8, 0, 0);
        HeadOn(host, player, ahead);
        // Head-on, each car bounces straight back at 6.
        Near(new Vector3(0, 0, -6), Velocity(player));
        Near(new Vector3(0, 0, 6), Velocity(ahead));

        Place(ahead, -8, 0, 0);
        Place(player, 0, 0, 0);
        Place(side, -1.1f, 0, 90);
        host.Step();
        // A side hit from the west pushes the player east at 6, while the hitter is sent north at
        // 6.
        Near(new Vector3(6, 0, 0), Velocity(player));
        Near(new Vector3(0, 0, 6), Velocity(side));
    }

    [Fact]
    public void TheKillGoesToTheLastCarThatHitAndACarOffTheMapLeavesTheRound()
    {
        var host = Readying();
        Car player = Player(host), first = AI(host, 0), last = AI(host, 1);
        HeadOn(host, player, first);
        host.Wait(1);
        Place(last, 0, -1.2f, 0);
        host.Step();
        // The last car to touch the player owns lastCollisionCar, so it, not the head-on car, gets
        // the kill, its time and the killer name.
        Assert.Same(last.gameObject, player.lastCollisionCar);
        Place(player, 20, 0, 0);
        host.Step();
        Assert.True(player.GetWillDie());
        Assert.Equal(last.carInfoItem.Name, host.Cars.killerName);
        Assert.Equal(1, last.carInfoItem.killed);
        Assert.Equal(Time.time, last.carInfoItem.lastUpdateKillTime);
        Assert.Equal(0, first.carInfoItem.killed);
        host.Wait(1);
        // One second later the killer has scale 0.6 and mass 1.05, and the dead player has left
        // the car list.
        Assert.Equal(0.6f, last.transform.localScale.x, 0.01f);
        Assert.Equal(1.05f, last.GetComponent<Rigidbody>().mass);
        Assert.DoesNotContain(player.gameObject, host.Cars.cars);
        Assert.Null(host.Cars.playerCar);
        host.Wait(2);
        Assert.True(player == null);
    }
}
