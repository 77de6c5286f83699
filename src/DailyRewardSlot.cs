using UnityEngine;
using TMPro;

/// <summary>
/// One day of the daily reward panel: shows that day's reward and whether it was collected;
/// tapping selects it in the panel.
/// </summary>
public class DailyRewardSlot : MonoBehaviour
{
    public tk2dUIItem slotButton;
    public tk2dSprite rewardImage;
    public TextMeshPro dayText;
    public TextMeshPro amountText;
    public GameObject collectedIcon;

    public int dayNumber;
    public DailyRewardInfo info;

    DailyRewardPanelScript dailyRewardPanel;

    void Awake()
    {
        slotButton.OnClick += ClickHandler;
    }

    public void setDailyRewardsPanel(DailyRewardPanelScript panel)
    {
        dailyRewardPanel = panel;
    }

    public void LoadInfo(int day)
    {
        dayNumber = day;
        Singleton<DailyRewardModel>.instance.allDailyRewardInfo.TryGetValue(day, out info);
        dayText.text = string.Format(LocalizationModel.GetLocalizedString("DAILY_REWARD_DAY"), day);
        amountText.text = info.amount.ToString();
        SetPanelStatus();
    }

    /// <summary>
    /// Days up to the last collected one in the current cycle show as collected.
    /// </summary>
    public void SetPanelStatus()
    {
        DailyRewardModel model = Singleton<DailyRewardModel>.instance;
        collectedIcon.SetActive(dayNumber <= model.dailyRewardDayNumberLastCollected % model.NUMBER_OF_DAYS);
    }

    void ClickHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        dailyRewardPanel.setSelectedSlot(this);
    }
}
