using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class PickCarTests
{
    /// <summary>
    /// Sets coins and level, opens the pick page and steps right as many times, waiting 0.7 s for
    /// each scroll to finish.
    /// </summary>
    static Host Pick(string prefs, int coins = 0, int level = 1, int right = 0)
    {
        var host = new Host(prefs);
        SaveManager.Instance.SaveCoinCount(coins);
        SaveManager.Instance.SavePlayerLevel(level);
        host.Tap("pick");
        for (int i = 0; i < right; i++)
        {
            host.Tap("right");
            host.Wait(0.7f);
        }
        return host;
    }

    static int Model(Host host) => host.Cars.playerCar.GetComponent<Car>().carModelID;

    [Fact]
    public void PickPageScrollsUnlocksAVideoCarPutsItOnThePodiumAndClosesOnAPressOutside()
    {
        var prefs = StartTests.NewPrefs();
        var host = Pick(prefs);
        Assert.Contains("UnlockText: Selected", host.Show());
        Assert.Contains("carousel: CarModel_22 CarModel_17 CarModel_1 CarModel_11 CarModel_12", host.Show());
        // A drag of -100 scrolls the carousel by one model.
        host.Drag(-100, 0);
        host.Wait(0.7f);
        Assert.Contains("carousel: CarModel_17 CarModel_1 CarModel_11 CarModel_12 CarModel_13", host.Show());
        host.Tap("left");
        host.Wait(0.7f);
        // One left and four rights land on the car unlocked by a video (model 2).
        for (int i = 0; i < 4; i++)
        {
            host.Tap("right");
            host.Wait(0.7f);
        }
        Assert.Contains("<unlock>  UnlockText: Free", host.Show());
        host.Tap("unlock");
        Assert.Equal(2, Model(host));
        Assert.Contains("<unlock off>  UnlockText: Selected", host.Show());
        // A press outside the page closes it and brings the steering back.
        Assert.True(host.Press("PickCarUI"));
        Assert.False(host.pickCar.activeSelf);
        Assert.True(host.steering.activeSelf);
        host.Quit();
        Assert.Equal(2, Model(new Host(prefs)));
        Assert.Equal(",2", SaveManager.Instance.playerUnlockCar);
    }

    [Fact]
    public void ACoinCarTakesItsPriceAndAShortPurseLeavesTheButtonOff()
    {
        var host = Pick(StartTests.NewPrefs(), coins: 1500, right: 5);
        Assert.Contains("<unlock>  UnlockText: 1000", host.Show());
        host.Tap("unlock");
        // 1500 - 1000 = 500 coins left.
        Assert.Equal(500, SaveManager.Instance.coinCount);
        Assert.Equal(5, Model(host));
        host.Wait(0.7f);
        Assert.Contains("UnlockText: Selected  <left>  <right>  Coins: 500", host.Show());
        for (int i = 0; i < 4; i++)
        {
            host.Tap("right");
            host.Wait(0.7f);
        }
        // 2000 costs more than the 500 left, so the button is off and a tap hits nothing.
        Assert.Contains("<unlock off>  UnlockText: 2000", host.Show());
        Assert.False(host.Tap("unlock"));
        Assert.Equal(500, SaveManager.Instance.coinCount);
    }

    [Fact]
    public void ARankCarStaysOffUntilThePlayersLevelReachesItsGrade()
    {
        // The rank car needs Silver 5, reached at level 6, not 5.
        Assert.Contains("<unlock off>  UnlockText: Silver 5", Pick(StartTests.NewPrefs(), level: 5, right: 6).Show());
        var host = Pick(StartTests.NewPrefs(), level: 6, right: 6);
        Assert.Contains("<unlock>  UnlockText: Select", host.Show());
        host.Tap("unlock");
        Assert.Equal(9, Model(host));
    }

    [Fact]
    public void TheResultPagesVideoDoublesTheRoundsCoinsAndOnlyAFinishedVideoRewards()
    {
        var host = RoundTests.Readying();
        host.Cars.playerCar.transform.position = new Vector3(20, 0, 0);
        host.Wait(3);
        Assert.Equal(30, SaveManager.Instance.coinCount);
        // A skipped video pays nothing; the next, finished, one doubles the round's 30 coins to
        // 60.
        Advertisement.nextResult = ShowResult.Skipped;
        host.Tap("video");
        Assert.Equal(30, SaveManager.Instance.coinCount);
        Assert.Contains("Coins: 30  <continue>  <video>", host.Show());
        host.Tap("video");
        Assert.Equal(60, SaveManager.Instance.coinCount);
        Assert.True(UIManager.Instance.hasContinue);

        var pick = Pick(StartTests.NewPrefs(), right: 4);
        // A failed video neither unlocks nor selects the car.
        Advertisement.nextResult = ShowResult.Failed;
        pick.Tap("unlock");
        Assert.Equal(1, Model(pick));
        Assert.Contains("UnlockText: Free", pick.Show());
    }
}
