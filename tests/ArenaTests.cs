using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
    /// <summary>
    /// Taps arena, timelimit and the offered answer ("no" or "watch"), then waits 3.2 s so the
    /// countdown is over and the round is playing.
    /// </summary>
    static Host Arena(string offer)
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("arena");
        host.Tap("timelimit");
        host.Tap(offer);
        host.Wait(3.2f);
        return host;
    }

    static Car Car(Host host, int i) => host.Cars.cars[i].GetComponent<Car>();

    /// <summary>
    /// x = 20 lies beyond the map, so the car counts as fallen off on the next check.
    /// </summary>
    static void OffTheMap(Car car) => car.transform.position = new Vector3(20, 0, 0);

    [Fact]
    public void ArenaRoundOffersLivesRevivesWhereTheDragPointsAndEndsOnTheResultList()
    {
        var host = new Host(StartTests.NewPrefs());
        host.Tap("arena");
        host.Tap("close");
        Assert.Contains("[WaitingUI]", host.Show());
        host.Tap("arena");
        host.Tap("timelimit");
        host.Tap("close");
        Assert.Contains("[ArenaList(Clone)] <timelimit>  <close>", host.Show());
        host.Tap("timelimit");
        host.Tap("watch");
        host.Wait(3.2f);
        Assert.Equal(GameState.GameStatePlaying, GameManager.Instance.gameState);
        Assert.Contains("[ArenaScoreUI] Time: Time: 60  Life: life: 2  Name: 1.", host.Show());

        var player = host.Cars.playerCar.GetComponent<Car>();
        var killer = Car(host, 0);
        // The killer sits 1.2 ahead, turned to face the player, so one step bumps them and records
        // the killer as the last hitter.
        killer.transform.position = player.transform.position + new Vector3(0, 0, 1.2f);
        killer.transform.rotation = Quaternion.Euler(0, 180, 0);
        host.Step();
        OffTheMap(player);
        host.Wait(1);
        Assert.True(player.waitingRevive);
        Assert.Contains($"[ReviveTime(Clone)] Time: 3  Killer: {killer.carInfoItem.Name}", host.Show());
        var camera = Camera.main.transform;
        float z = camera.position.z;
        // Dragging down by 300 moves the camera back by more than one unit on z.
        host.Drag(0, -300);
        Assert.True(camera.position.z < z - 1);
        // The revive lands tan(24°) * 40 ≈ 17.8 units ahead of the camera in z.
        float height = Mathf.Tan(24 * Mathf.Deg2Rad) * 40;
        var landing = new Vector3(camera.position.x, 0, camera.position.z + height);
        host.Wait(3);
        // The revive spends one of the two lives: 2 - 1 = 1.
        Assert.Equal(1, player.leftLife);
        Assert.Contains(player.gameObject, host.Cars.cars);
        Assert.True(Vector3.Distance(landing, player.transform.position) < 1);

        // Two seconds left, so a 3 s wait ends the round.
        GameManager.Instance.leftTime = 2;
        host.Wait(3);
        Assert.True(GameManager.Instance.timeUp);
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
        var show = host.Show();
        Assert.Matches(@"\[ArenaResult\] flag \d+  Rank: 1  Name: ", show);
        Assert.Contains("*  Killed: 0*", show);
        Assert.Contains("Coins: 30  <continue>  <video>", show);
        Assert.Contains("[ArenaScoreUI]", show);
        host.Tap("continue");
        host.Wait(0.5f);
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
    }

    [Fact]
    public void ACarWithALifeLeftRevivesAndOneWithItsLastLifeIsRemoved()
    {
        var host = Arena("no");
        Car again = Car(host, 0), gone = Car(host, 1);
        again.leftLife = 2;
        gone.leftLife = 1;
        OffTheMap(again);
        OffTheMap(gone);
        host.Wait(1);
        Assert.True(again.waitingRevive);
        Assert.DoesNotContain(gone.gameObject, host.Cars.cars);
        host.Wait(3);
        Assert.False(again.GetWillDie());
        Assert.Equal(1, again.leftLife);
        Assert.Contains(again.gameObject, host.Cars.cars);
        Assert.True(UnityEngine.AI.NavMesh.SamplePosition(again.transform.position, out _, 0.5f, UnityEngine.AI.NavMesh.AllAreas));
    }

    [Fact]
    public void TheLandingBlastPushesTheCarsNearby()
    {
        var host = Arena("watch");
        var player = host.Cars.playerCar.GetComponent<Car>();
        OffTheMap(player);
        host.Wait(1);
        var near = Car(host, 0);
        var landing = Camera.main.transform.position + new Vector3(0, 0, Mathf.Tan(24 * Mathf.Deg2Rad) * 40);
        // Re-placed 2 units east of the landing point every step, for at most 240 steps, until the
        // blast registers the player as its last collision.
        for (int i = 0; i < 240 && near.lastCollisionCar != player.gameObject; i++)
        {
            near.transform.position = new Vector3(landing.x + 2, 0, landing.z);
            host.Step();
        }
        Assert.Same(player.gameObject, near.lastCollisionCar);
        // The blast pushes away from the landing point, so positive x.
        Assert.True(near.GetComponent<Rigidbody>().velocity.x > 0);
    }

    [Fact]
    public void TheTimerEndsTheRoundAndStopsTheCars()
    {
        var host = Arena("no");
        GameManager.Instance.leftTime = 2;
        // With 2 s left the round is still running after 1 s and over after 2.1 s; the result page
        // follows 0.5 s later.
        host.Wait(1);
        Assert.False(GameManager.Instance.timeUp);
        host.Wait(1.1f);
        Assert.True(GameManager.Instance.timeUp);
        host.Step();
        Assert.All(host.Cars.cars.Where(c => c != host.Cars.playerCar), c => Assert.Equal(Vector3.zero, c.GetComponent<Rigidbody>().velocity));
        host.Wait(0.5f);
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
    }

    [Fact]
    public void BoardsRankByKillsThenByWhoGotThereFirst()
    {
        var host = Arena("no");
        var infos = host.Cars.carInfoList.ToArray();
        // Kills rank first; infos[1] and infos[0] tie on 2, and the earlier lastUpdateKillTime (3
        // before 5) ranks higher.
        infos[0].killed = 2;
        infos[0].lastUpdateKillTime = 5;
        infos[1].killed = 2;
        infos[1].lastUpdateKillTime = 3;
        infos[2].killed = 3;
        host.Step();
        Assert.Contains($"Name: 1.{infos[2].Name}  Kill: 3  Name: 2.{infos[1].Name}  Kill: 2  Name: 3.{infos[0].Name}  Kill: 2", host.Show());
        GameManager.Instance.leftTime = 1;
        host.Wait(3);
        Assert.Matches($@"Rank: 1  Name: {infos[2].Name}  Killed: 3  flag \d+  Rank: 2  Name: {infos[1].Name}  Killed: 2  flag \d+  Rank: 3  Name: {infos[0].Name}  Killed: 2", host.Show());
    }
}
