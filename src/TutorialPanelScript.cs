/// <summary>
/// Tutorial panel, opened from the options: tells how the game is played. Its buttons close it, as
/// an alert's do.
/// </summary>
public class TutorialPanelScript : AlertPanelScript
{
	void Start()
	{
		SetDescription("TUTORIAL_DESC");
	}
}
