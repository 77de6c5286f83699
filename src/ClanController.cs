using System;
using System.Collections.Generic;

/// <summary>
/// The clan requests to the game's server, and the clan panels to close together after a join.
/// </summary>
public class ClanController : Singleton<ClanController>
{
    public Action<List<ClanMessage>> newMessagesReceivedDelegate;

    private List<PanelScript> clanPanelsToDestroy = new List<PanelScript>();

    public void AddClanPanelsToDestroy(PanelScript panel)
    {
        clanPanelsToDestroy.Add(panel);
    }

    /// <summary>
    /// Panels already closed on their own are skipped.
    /// </summary>
    public void DestroyClanPanels()
    {
        foreach (PanelScript panel in clanPanelsToDestroy)
        {
            if (panel != null)
            {
                panel.DestroyPanel();
            }
        }
        clanPanelsToDestroy.Clear();
    }

    public void ClanFind(string clanCode, Action<Clan> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanSearch(Action<List<Clan>> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanJoin(string clanCode, Action<bool> onComplete, Clan clan, string password)
    {
        throw new NotImplementedException();
    }

    public void ClanLeave(Action<bool> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanGetMyMembers(Action<Dictionary<string, ClanMember>> onComplete, bool forceRefresh)
    {
        throw new NotImplementedException();
    }

    public void ClanGetMembersByCode(string clanCode, Action<Dictionary<string, ClanMember>> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanGetNewMessages(Action<List<ClanMessage>> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanPostMessage(string message, Action<bool> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanKickMember(string playerID, Action<bool> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanPromoteMember(string playerID, Action<bool> onComplete)
    {
        throw new NotImplementedException();
    }

    public void ClanDemoteMember(string playerID, Action<bool> onComplete)
    {
        throw new NotImplementedException();
    }

    public void LoadClanMemberCustomization(ClanMember member, PlayerLWFSprite playerSprite, DungeonPlayerAnimationStateHandler stateHandler)
    {
        throw new NotImplementedException();
    }

    public void UpdateClanMemberCustomization()
    {
        throw new NotImplementedException();
    }
}
