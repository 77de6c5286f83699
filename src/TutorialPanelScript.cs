/// <summary>
/// Tutorial panel, opened from the options: tells how the game is played. Its buttons close it.
/// </summary>
public class TutorialPanelScript : PanelScript
{
	void Start()
	{
		SetDescription("TUTORIAL_DESC");
	}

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
