/// <summary>
/// Clan finder, opened from the clan main and search panels. Its search by code belongs to the
/// clans job; for now it is a plain panel that its close button closes.
/// </summary>
public class ClanFindPanel : PanelScript
{
}
