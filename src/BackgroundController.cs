/*
 * Creates and replaces the stage background prefab for a theme, and raises platforms on it. The
 * unlock flag for each platform lives in BackgroundModel's platformUnlockedDict.
 * LoadAndCreateBackground destroys the previous instance before it instantiates the new one, so
 * only the latest BackgroundScript is tracked. SetPlatformAvailable calls into that script, so a
 * background must be loaded before it runs. Unlocking one platform also unlocks the lower
 * platforms it implies, and a prestige resets every flag to locked.
 */
using UnityEngine;
using System;

public class BackgroundController : Singleton<BackgroundController>
{
    private BackgroundScript currentBackgroundScript;
    public ParticleSystem platformRisePS;

    void Awake()
    {
        // Each prestige now runs PrestigeHandler, which relocks the platforms.
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
    }

    private void PrestigeHandler()
    {
        // Parses each enum name back to its value and overwrites that key with false. This only
        // resets the saved flags and does not hide platforms already shown on the current
        // background.
        var names = Enum.GetNames(typeof(PlatformPosition));

        for (int i = 0; i < names.Length; i++)
        {
            Singleton<BackgroundModel>.instance.platformUnlockedDict[GHTool.GetEnum<PlatformPosition>(names[i])] = false;
        }
    }

    public void LoadClanDungeonBackground()
    {
    }

    public BackgroundScript LoadCreateBackgroundByStageLevel(int stageLevel)
    {
        return LoadAndCreateBackground(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(stageLevel));
    }

    public BackgroundScript LoadAndCreateBackground(BackgroundType bgTheme)
    {
        // The clan ship switches theme first, so it changes even if the prefab that follows fails
        // to load.
        Singleton<ClanShipController>.instance.ChangeClanShipTheme(bgTheme);

        if (currentBackgroundScript != null)
        {
            UnityEngine.Object.Destroy(currentBackgroundScript.gameObject);
        }

        // The prefab path is built from the theme's name, so a theme written as ArcaneFields loads
        // Prefabs/BackgroundPrefabs/ArcaneFieldsBGPrefab.
        var backgroundGO = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/BackgroundPrefabs/" + bgTheme + "BGPrefab"));
        // The background's Y comes from the camera's orthographic size, so it lines up with the
        // ground height BackgroundModel computes.
        backgroundGO.transform.localPosition = Singleton<BackgroundModel>.instance.GetBackgroundPos();
        currentBackgroundScript = backgroundGO.GetComponent<BackgroundScript>();

        if (currentBackgroundScript != null)
        {
            return currentBackgroundScript;
        }
        else
        {
            // The instantiated object stays in the scene even when this error is logged, and the
            // method returns null.
            GHDebug.LogError(bgTheme + " prefab does not have a background script!");
        }

        return null;
    }

    // We don't want the background to cover the panel
    public void DestroyCurrentBackground()
    {
        if (currentBackgroundScript != null)
        {
            UnityEngine.Object.Destroy(currentBackgroundScript.gameObject);
        }
    }

    public void SetPlatformAvailable(PlatformPosition platformPosition)
    {
        // None means nothing happens
        if (platformPosition == PlatformPosition.None)
        {
            return;
        }

        // Only a locked platform plays the rise animation. An already unlocked one skips it, but
        // the cascade below still runs. The flag is set after the script call because
        // BackgroundScript reads the same flag, and it would treat an already set flag as unlocked
        // and just activate every platform.
        if (!Singleton<BackgroundModel>.instance.platformUnlockedDict[platformPosition])
        {
            currentBackgroundScript.SetPlatformAvailable(platformPosition, platformRisePS);
            Singleton<BackgroundModel>.instance.platformUnlockedDict[platformPosition] = true;
        }

        // Higher platforms pull up the ones beneath them, and recursion ends at the bottom
        // positions, which have no case. For example, TopRight unlocks BottomRight,
        // MiddleBottomRight and MiddleTopRight. The nested MiddleTopRight call revisits the first
        // two, finds them unlocked and skips their animation.
        switch (platformPosition)
        {
            case (PlatformPosition.TopLeft):
                this.SetPlatformAvailable(PlatformPosition.BottomLeft);
                break;

            case (PlatformPosition.MiddleBottomRight):
                this.SetPlatformAvailable(PlatformPosition.BottomRight);
                break;

            case (PlatformPosition.MiddleTopRight):
                this.SetPlatformAvailable(PlatformPosition.BottomRight);
                this.SetPlatformAvailable(PlatformPosition.MiddleBottomRight);
                break;

            case (PlatformPosition.TopRight):
                this.SetPlatformAvailable(PlatformPosition.BottomRight);
                this.SetPlatformAvailable(PlatformPosition.MiddleBottomRight);
                this.SetPlatformAvailable(PlatformPosition.MiddleTopRight);
                break;
        }
    }
}
