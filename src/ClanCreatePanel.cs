using System;

/// <summary>
/// Creates a clan, or with isSetting edits the player's own clan. Its form belongs to the clans
/// job.
/// </summary>
public class ClanCreatePanel : PanelScript
{
	private bool isSetting;

	public void Init(bool isSetting)
	{
		this.isSetting = isSetting;
		throw new NotImplementedException();
	}
}
