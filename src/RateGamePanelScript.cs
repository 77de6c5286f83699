using UnityEngine;

/// <summary>
/// Asks the player to rate the game. Rating opens the store page and marks the game as rated, so
/// HUD asks no more; the other buttons only close the panel.
/// </summary>
public class RateGamePanelScript : PanelScript
{
	void Start()
	{
		SetDescription("RATE_GAME_DESC");
		SetYesButtonText("RATE");
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		Singleton<PlayerModel>.instance.hasRatedGame = true;
		SaveModel.Instance.Save();
		Singleton<AdsModel>.instance.ShowRateGamePage();
		DestroyPanel();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		DestroyPanel();
	}
}
