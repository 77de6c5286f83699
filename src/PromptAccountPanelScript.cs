/// <summary>
/// Asks the player to make an account (title and text from PanelModel). Its buttons close it.
/// </summary>
public class PromptAccountPanelScript : PanelScript
{
	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		DestroyPanel();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		DestroyPanel();
	}
}
