using System;
using UnityEngine;

/// <summary>
/// Ads and the store page. Rewarded videos come from the phone's ad service; when it has no ad,
/// the player is told so and gets nothing.
/// </summary>
public class AdsModel : Singleton<AdsModel>
{
    /// <summary>
    /// Opens the game's page in the device's app store, where the player can rate or update it.
    /// </summary>
    public void ShowRateGamePage()
    {
        Application.OpenURL("market://details?id=" + GameModel.bundleIdentifier);
    }

    /// <summary>
    /// onWatched runs only once the whole video was watched.
    /// </summary>
    public void ShowRewardedVideo(string placement, Action onWatched)
    {
        VideoAds.ShowRewardedVideo(placement, (bool watched) =>
        {
            if (watched)
                onWatched();
            else
                Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("VIDEO_NOT_AVAILABLE"), 5f);
        });
    }
}
