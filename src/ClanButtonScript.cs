using UnityEngine;
using System;

/// <summary>
/// The HUD clan button: knows from the last clan quest report whether a free quest attack is
/// available and tells listeners when that changes.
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

    void OnDestroy()
    {
        ClanDungeonPanel.UpdateNextFreePlay -= NextFreePlayUpdatedHandler;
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

    public void HideClanMessagesNumber()
    {
        Singleton<HUD>.instance.clanMessagesNumber.gameObject.SetActive(false);
    }
}
