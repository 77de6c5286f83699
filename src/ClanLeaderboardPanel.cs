/// <summary>
/// Clan leaderboard, opened from clan chat. Its list belongs to the clans job; for now it is a
/// plain panel that its close button closes.
/// </summary>
public class ClanLeaderboardPanel : PanelScript
{
}
