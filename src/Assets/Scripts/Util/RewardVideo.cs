/*
 * Plays the rewarded placement through Unity Ads; when ads are not initialized or the placement is
 * not ready, it returns without showing anything and the callback is never called.
 */
using UnityEngine.Advertisements;

public static class RewardVideo
{
    public static string placementId = "rewardedVideo";

    /// <summary>
    /// 激励视频, 看完才给奖励
    /// </summary>
    public static void Show(System.Action reward)
    {
        if (Advertisement.isInitialized && Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    reward();
                }
            };
            Advertisement.Show(placementId, options);
        }
    }
}
