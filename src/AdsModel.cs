using UnityEngine;

/// <summary>
/// Ads and the store page. No ad is ever shown here.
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
}
