using System;

/// <summary>
/// The player's settings: sound and music levels (0 off, 1 low, 2 medium, 3 high), notifications,
/// number display, level rounding and the helper upgrade step. Each change is saved at once.
/// </summary>
public class OptionsController : Singleton<OptionsController>, ISavable<ISavableGlobal>, ISavableGlobal
{
    const int VOLUME_LEVELS = 4;

    public Action UpgradeAmountChangedDelegate;

    public int optionVolume { get; private set; } = VOLUME_LEVELS - 1;
    public int optionMusic { get; private set; } = VOLUME_LEVELS - 1;
    public bool optionNotification { get; private set; } = true;
    public bool roundUpgrades { get; private set; }
    public bool showScientific { get; private set; }
    public UpgradeAmount upgradeAmount { get; private set; } = UpgradeAmount.Upgrade1;

    void Awake()
    {
        Singleton<GameController>.instance.GameLoadedDelegate += ApplySoundLevels;
    }

    /// <summary>
    /// AudioController set its levels (and started the music) from the defaults in its Start,
    /// before the save was read, so the loaded levels are applied again once the game is loaded.
    /// </summary>
    private void ApplySoundLevels()
    {
        Singleton<AudioController>.instance.SetEffectsVolume(optionVolume);
        Singleton<AudioController>.instance.SetMusicVolume(optionMusic);
    }

    /// <summary>
    /// Steps the sound level up one, from high back to off, and returns the new level.
    /// </summary>
    public int ChangeSFXVolume()
    {
        optionVolume = (optionVolume + 1) % VOLUME_LEVELS;
        Singleton<AudioController>.instance.SetEffectsVolume(optionVolume);
        SaveModel.Instance.Save();
        return optionVolume;
    }

    public int ChangeGameMusicVolume()
    {
        optionMusic = (optionMusic + 1) % VOLUME_LEVELS;
        Singleton<AudioController>.instance.SetMusicVolume(optionMusic);
        SaveModel.Instance.Save();
        return optionMusic;
    }

    public void ToggleLocalNotifications()
    {
        optionNotification = !optionNotification;
        SaveModel.Instance.Save();
    }

    public void ToggleFairy()
    {
        Singleton<FairyController>.instance.optionFairyVideoOn = !Singleton<FairyController>.instance.optionFairyVideoOn;
        SaveModel.Instance.Save();
    }

    public void ToggleRoundUpgrades()
    {
        roundUpgrades = !roundUpgrades;
        SaveModel.Instance.Save();
        if (UpgradeAmountChangedDelegate != null) UpgradeAmountChangedDelegate();
    }

    public void ToggleScientific()
    {
        showScientific = !showScientific;
        SaveModel.Instance.Save();
    }

    /// <summary>
    /// The tabs call this from their own change handler, so the event is raised (and the choice
    /// saved) only on a real change.
    /// </summary>
    public void SetNumUpgrades(UpgradeAmount amount)
    {
        if (upgradeAmount == amount)
        {
            return;
        }
        upgradeAmount = amount;
        SaveModel.Instance.Save();
        if (UpgradeAmountChangedDelegate != null)
        {
            UpgradeAmountChangedDelegate();
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("optionVolume", optionVolume);
        saveDict.Add("optionMusic", optionMusic);
        saveDict.Add("optionNotification", optionNotification);
        saveDict.Add("roundUpgrades", roundUpgrades);
        saveDict.Add("showScientific", showScientific);
        saveDict.Add("upgradeAmount", upgradeAmount);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        optionVolume = saveDict.GetValueOrDefault("optionVolume", VOLUME_LEVELS - 1);
        optionMusic = saveDict.GetValueOrDefault("optionMusic", VOLUME_LEVELS - 1);
        optionNotification = saveDict.GetValueOrDefault("optionNotification", true);
        roundUpgrades = saveDict.GetValueOrDefault("roundUpgrades", false);
        showScientific = saveDict.GetValueOrDefault("showScientific", false);
        upgradeAmount = saveDict.GetValueOrDefault<UpgradeAmount>("upgradeAmount", UpgradeAmount.Upgrade1);
    }
}
