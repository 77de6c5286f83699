using System.Collections.Generic;

/// <summary>
/// A clan as the server describes it, with its members by player code once they are known.
/// </summary>
public class Clan
{
    public string clanID;
    public string name;
    public string description;
    public string leaderName;
    public string countryCode;
    public ClanIconID clanIconID;
    public bool isPrivateClan;
    public int stageRequirement;
    public float score;

    public Dictionary<string, ClanMember> clanMembers { get; private set; } = new Dictionary<string, ClanMember>();

    public int MemberCount
    {
        get { return clanMembers.Count; }
    }

    public void SetMembers(Dictionary<string, ClanMember> members)
    {
        clanMembers = members;
    }

    /// <summary>
    /// Null when no member has this player code.
    /// </summary>
    public ClanMember GetMember(string playerID)
    {
        ClanMember member;
        clanMembers.TryGetValue(playerID, out member);
        return member;
    }

    public void ModifyMember(ClanMember member)
    {
        clanMembers[member.playerID] = member;
    }

    /// <summary>
    /// Player codes of up to ten members in ClanMember's own order (highest stage first).
    /// </summary>
    public List<string> GetTopTen()
    {
        List<ClanMember> members = new List<ClanMember>(clanMembers.Values);
        members.Sort();
        List<string> topTen = new List<string>();
        for (int i = 0; i < members.Count && i < 10; i++)
        {
            topTen.Add(members[i].playerID);
        }
        return topTen;
    }
}
