/// <summary>
/// Asks the player to make an account. Its account steps belong to the account job; for now it is a
/// plain panel that its close button closes.
/// </summary>
public class PromptAccountPanelScript : PanelScript
{
}
