using UnityEngine;
using System;

/// <summary>
/// The HUD clan button: opens the clan main panel for a player with no clan and the clan chat for
/// one with a clan, shows the number of new chat messages, knows from the last clan quest report
/// whether a free quest attack is available and tells listeners when that changes.
/// </summary>
public class ClanButtonScript : MonoBehaviour
{
    public Action<bool> ClanQuestAvailableStatusChangedDelegate;
    public bool hasPulsatedClanQuestButton;

    bool isDungeonActive;
    DateTime lastFreePlayTime;

    void Awake()
    {
        ClanDungeonPanel.UpdateNextFreePlay += NextFreePlayUpdatedHandler;
    }

    void Start()
    {
        Singleton<HUD>.instance.clanButton.OnClick += ClanButtonPressed;
        ShowClanMessagesNumber();
    }

    void OnDestroy()
    {
        ClanDungeonPanel.UpdateNextFreePlay -= NextFreePlayUpdatedHandler;
    }

    /// <summary>
    /// A player kicked while away is told first.
    /// </summary>
    void ClanButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        if (Singleton<ClanModel>.instance.shouldShowKickedPanel)
            Singleton<ClanModel>.instance.ShowKickedPanel();
        if (Singleton<ClanModel>.instance.myClan == null)
            Singleton<PanelModel>.instance.CreateClanMainPanel();
        else
            Singleton<PanelModel>.instance.CreateClanChatPanel();
    }

    void NextFreePlayUpdatedHandler(bool dungeonActive, DateTime lastTime, DateTime startTime)
    {
        isDungeonActive = dungeonActive;
        lastFreePlayTime = lastTime;
        CheckNextFreePlayTime();
        DetermineIfCheckNextFreePlayTimeShouldRun();
    }

    /// <summary>
    /// Free while the quest is active and the player never attacked or the wait has passed.
    /// </summary>
    public bool ClanQuestFreePlayAvailable()
    {
        return isDungeonActive && (lastFreePlayTime == DateTime.MinValue ||
            lastFreePlayTime.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) <= GHTime.currentTimeUTC);
    }

    /// <summary>
    /// While the free attack is still waiting, schedules a check for the moment it comes.
    /// </summary>
    public void DetermineIfCheckNextFreePlayTimeShouldRun()
    {
        CancelInvoke("CheckNextFreePlayTime");
        if (isDungeonActive && !ClanQuestFreePlayAvailable())
        {
            TimeSpan wait = lastFreePlayTime.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) - GHTime.currentTimeUTC;
            Invoke("CheckNextFreePlayTime", (float)wait.TotalSeconds);
        }
    }

    void CheckNextFreePlayTime()
    {
        if (ClanQuestAvailableStatusChangedDelegate != null)
            ClanQuestAvailableStatusChangedDelegate(ClanQuestFreePlayAvailable());
    }

    /// <summary>
    /// The count of new messages, hidden when there are none.
    /// </summary>
    public void ShowClanMessagesNumber()
    {
        int count = Singleton<ClanModel>.instance.numberOfNewMessages;
        if (count == 0)
        {
            HideClanMessagesNumber();
            return;
        }
        Singleton<HUD>.instance.clanMessagesNumber.text = count.ToString();
        Singleton<HUD>.instance.clanMessagesNumber.gameObject.SetActive(true);
    }

    public void HideClanMessagesNumber()
    {
        Singleton<HUD>.instance.clanMessagesNumber.gameObject.SetActive(false);
    }
}
