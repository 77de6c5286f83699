/// <summary>
/// Tutorial panel, opened from the options. Its pages belong to the tutorial job; for now it is a
/// plain panel that its close button closes.
/// </summary>
public class TutorialPanelScript : PanelScript
{
}
