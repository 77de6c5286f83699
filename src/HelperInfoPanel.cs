/// <summary>
/// Info panel for one helper, opened from its list item. It shows the helper's name; its story,
/// skills and stats belong to the helpers job.
/// </summary>
public class HelperInfoPanel : PanelScript
{
	private HelperID helperID;

	public void Initialize(HelperID ID)
	{
		helperID = ID;
		SetTitle("HELPERNAME_" + helperID);
	}
}
