/// <summary>
/// Asks the player to make an account (title and text from PanelModel); confirming makes it
/// (AccountModel.ShowAccountPanel). Its buttons close it, as an alert's do.
/// </summary>
public class PromptAccountPanelScript : AlertPanelScript
{
}
