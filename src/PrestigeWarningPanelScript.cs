/// <summary>
/// Warning that going on starts a prestige; Yes runs the caller's action and closes the warning, as
/// an alert does.
/// </summary>
public class PrestigeWarningPanelScript : AlertPanelScript
{
}
