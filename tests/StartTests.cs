/*
 * Checks the home page after load: the waiting state and its buttons, AI cars parked inactive on
 * the level's spawns, and the player spinning in place, then that drags steer the player.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Each call names a new temp prefs file, so no test sees another's saved progress.
    /// </summary>
    public static string NewPrefs() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    [Fact]
    public void SceneLoadsToTheHomePageWithTheLevelsCarsAndASpinningPlayer()
    {
        var host = new Host(NewPrefs());
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
        Assert.Contains("[WaitingUI] <play>  <pick>  <arena>", host.Show());
        var cars = host.Cars;
        var spawns = GameManager.Instance.levelScenes[0].transform.Find("AiCars");
        Assert.Equal(spawns.childCount + 1, cars.cars.Count);
        for (int i = 0; i < spawns.childCount; i++)
        {
            Assert.Equal(spawns.GetChild(i).localPosition, cars.cars[i].transform.localPosition);
            Assert.False(cars.cars[i].activeSelf);
        }
        var player = cars.playerCar.transform;
        Assert.Equal(new Vector3(0, 0, -1), player.position);
        float before = player.eulerAngles.y;
        host.Wait(0.5f);
        // The home spin turns the player 30 degrees in half a second, i.e. 60 degrees per second.
        Assert.Equal(before + 30, player.eulerAngles.y, 0.5f);
        Assert.Equal(24, cars.mapBox.transform.localScale.x);
    }

    [Fact]
    public void DragOnTheSteeringAreaTurnsTheCarAndHoldsTheSpin()
    {
        var host = new Host(NewPrefs());
        host.Drag(100, 100);
        var player = host.Cars.playerCar.transform;
        Assert.Equal(46, player.eulerAngles.y, 0.5f);
        host.Drag(-100, -100);
        // Dragging back the opposite way turns the heading a further 180 degrees, from 46 to 226.
        Assert.Equal(226, player.eulerAngles.y, 0.5f);
    }
}
