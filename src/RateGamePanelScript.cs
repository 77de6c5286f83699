/// <summary>
/// Asks the player to rate the game. Its store link belongs to a later job; for now it is a plain
/// panel that its close button closes.
/// </summary>
public class RateGamePanelScript : PanelScript
{
}
