/// <summary>
/// One entry of the clan chat: a member's message, or a system, perk or clan quest notice.
/// </summary>
public class ClanMessage
{
    public long id;
    public ClanMessageType clanMessageType;
    public string message;
    public string memberPlayerId;
    public string memberName;
    public ClanRole role;
    public AvatarID avatarID;
    public string timeStamp;
    public bool isMe;
    public PerkID perkID;
    public float perkDuration;
}
