/*
 * Drives the Android and iOS bridges with a host whose country code is "86", capturing the console
 * to check the logged Android calls. It then plays a timed arena round and checks that the code
 * reaches GameManager and the result list.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class DeviceTests
{
    [Fact]
    public void BridgesReachTheAndroidActivityAndTheIOSPlugin()
    {
        var host = new Host(StartTests.NewPrefs(), countryCode: "86");
        var log = RoundTests.Logged(() =>
        {
            Assert.Equal(86, NativeBridge.GetCountryCode());
            NativeBridge.Virbration(200);
            TestAndroidBridge.callAndroid();
            TestAndroidBridge.androidNotification(3600, "Bumper", "Come back", true);
            Assert.Equal(RuntimeInformation.OSDescription, TestAndroidBridge.AndroidData());
        });
        Assert.Contains("MainActivity.Vibrate(200)", log);
        Assert.Contains("callAndroid:::MainActivity test", log);
        Assert.Contains("MainActivity.setReminder(True, 3600, Bumper, Come back)", log);
        Assert.Equal(86, TestIOSBridge.getCountryZipCode());
        Assert.False(TestIOSBridge.ISIphoneX());
        TestIOSBridge.IOSVirbration(200);

        host.Tap("arena");
        host.Tap("timelimit");
        host.Tap("no");
        host.Wait(3.2f);
        Assert.Equal(86, GameManager.Instance.PlayerCountryCode);
        // leftTime is cut to 1 before the two-second wait, after which the Content list is read.
        GameManager.Instance.leftTime = 1;
        host.Wait(2);
        var list = host.Find("Content").transform;
        for (int i = 0; i < list.childCount; i++)
        {
            var row = list.GetChild(i);
            // Rows with an inactive Bg child are skipped; every other row must show the sprite
            // named for code 86.
            if (row.Find("Bg").gameObject.activeSelf)
            {
                Assert.Equal("UI/Guoqi/86", row.Find("Country").GetComponent<UnityEngine.UI.Image>().sprite.name);
            }
        }
    }
}
