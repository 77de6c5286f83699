/// <summary>
/// Prestige panel, opened from the prestige list item: it offers the relics and skill points that a
/// prestige from the stage reached gives; Yes prestiges, No or close keep playing.
/// </summary>
public class PrestigePanelScript : PanelScript
{
	void Start()
	{
		SetTitle("PRESTIGE");
		SetYesButtonText("PRESTIGE");
		ShowOffer();
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		ShowOffer();
	}

	private void ShowOffer()
	{
		PrestigeModel prestigeModel = Singleton<PrestigeModel>.instance;
		description.text = GHTool.Format(LocalizationModel.GetLocalizedString("PRESTIGE_DESC"),
			GHTool.ShowDoubleInShortString(prestigeModel.GetPrestigeRelics(), false), prestigeModel.GetPrestigeSkillPoints());
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		Singleton<PrestigeModel>.instance.Prestige();
		DestroyPanel();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		DestroyPanel();
	}
}
