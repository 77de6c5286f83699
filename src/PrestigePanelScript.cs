/// <summary>
/// Prestige panel, opened from the prestige list item. Its prestige offer belongs to the prestige
/// job; for now it is a plain panel that its close button closes.
/// </summary>
public class PrestigePanelScript : PanelScript
{
}
