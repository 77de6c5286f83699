/// <summary>
/// Finds a clan by the code typed in and opens its info panel; the yes button looks it up.
/// </summary>
public class ClanFindPanel : PanelScript
{
	public tk2dUITextInput clanCodeInput;

	private int screenBlockerID;

	void Start()
	{
		SetTitle("CLAN_FIND");
		SetYesButtonText("CLAN_FIND_BUTTON");
		Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		string clanCode = clanCodeInput.Text.Trim();
		if (clanCode.Length > 0)
		{
			screenBlockerID = ScreenBlocker.Add(15f, true);
			Singleton<ClanController>.instance.ClanFind(clanCode, ClanFindComplete);
		}
	}

	private void ClanFindComplete(Clan clan)
	{
		ScreenBlocker.Remove(screenBlockerID);
		if (clan == null)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_NOT_FOUND");
		}
		else
		{
			Singleton<PanelModel>.instance.CreateClanInfoPanel(clan);
		}
	}
}
