using UnityEngine;
using TMPro;

/// <summary>
/// Creates a clan with a name, description, icon, privacy (a private clan has a password) and a
/// stage requirement, for ServerVarsModel.createClanCost diamonds, spent once the server has made
/// it; the player then goes to its chat. With isSetting the leader edits the player's own clan in
/// the same form, at no cost; an empty password keeps a private clan's password. The yes button
/// sends the form; a clan needs a name.
/// </summary>
public class ClanCreatePanel : PanelScript
{
	public tk2dUITextInput nameInput;
	public tk2dUITextInput descriptionInput;
	public tk2dUITextInput passwordInput;
	public tk2dUITextInput stageRequirementInput;
	public tk2dUIItem iconButton;
	public tk2dSprite iconSprite;
	public tk2dUIItem privacyButton;
	public TextMeshPro privacyText;

	private bool isSetting;
	private ClanIconID clanIconID = ClanIconID.ClanIcon1;
	private bool isPrivateClan;
	private int screenBlockerID;

	public void Init(bool isSetting)
	{
		this.isSetting = isSetting;
		iconButton.OnClick += IconButtonPressed;
		privacyButton.OnClick += PrivacyButtonPressed;
		Clan myClan = Singleton<ClanModel>.instance.myClan;
		if (isSetting && myClan != null)
		{
			nameInput.Text = myClan.name;
			descriptionInput.Text = myClan.description;
			stageRequirementInput.Text = myClan.stageRequirement.ToString();
			clanIconID = myClan.clanIconID;
			isPrivateClan = myClan.isPrivateClan;
			SetTitle("CLAN_SETTINGS");
			SetYesButtonText("SAVE");
		}
		else
		{
			SetTitle("CLAN_CREATE");
			SetYesButtonText(GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CREATE_COST"), ServerVarsModel.createClanCost));
		}
		ShowIconAndPrivacy();
		Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
	}

	private void ShowIconAndPrivacy()
	{
		iconSprite.SetSprite(clanIconID.GetEnumString());
		privacyText.text = LocalizationModel.GetLocalizedString(isPrivateClan ? "PRIVATE" : "PUBLIC");
		passwordInput.gameObject.SetActive(isPrivateClan);
	}

	private void IconButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanChooseIconPanel().Init(clanIconID, delegate(ClanIconID iconID)
		{
			clanIconID = iconID;
			ShowIconAndPrivacy();
		});
	}

	private void PrivacyButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		isPrivateClan = !isPrivateClan;
		ShowIconAndPrivacy();
	}

	/// <summary>
	/// A stage requirement that is not a number is none (0).
	/// </summary>
	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		Clan settings = new Clan();
		settings.name = nameInput.Text.Trim();
		settings.description = descriptionInput.Text.Trim();
		settings.clanIconID = clanIconID;
		settings.isPrivateClan = isPrivateClan;
		int stageRequirement;
		int.TryParse(stageRequirementInput.Text.Trim(), out stageRequirement);
		settings.stageRequirement = Mathf.Max(stageRequirement, 0);
		string password = isPrivateClan ? passwordInput.Text : string.Empty;
		if (settings.name.Length == 0)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_NAME_EMPTY");
		}
		else if (isPrivateClan && password.Trim().Length == 0 && !(isSetting && Singleton<ClanModel>.instance.myClan.isPrivateClan))
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_PASSWORD_EMPTY");
		}
		else if (isSetting)
		{
			screenBlockerID = ScreenBlocker.Add(15f, true);
			Singleton<ClanController>.instance.ClanEdit(settings, password, SettingsSaved);
		}
		else if (Singleton<PlayerModel>.instance.CheckEnoughDiamondsShowPanel(ServerVarsModel.createClanCost, PurchaseType.Unknown, "CLAN_CREATE"))
		{
			screenBlockerID = ScreenBlocker.Add(15f, true);
			Singleton<ClanController>.instance.ClanCreate(settings, password, ClanCreated);
		}
	}

	private void ClanCreated(bool success)
	{
		ScreenBlocker.Remove(screenBlockerID);
		if (success)
		{
			Singleton<PlayerModel>.instance.SpendDiamonds(ServerVarsModel.createClanCost, DiamondTransactionType.Server);
			Singleton<PanelModel>.instance.CreateClanChatPanel();
			Singleton<ClanController>.instance.DestroyClanPanels();
		}
	}

	private void SettingsSaved(bool success)
	{
		ScreenBlocker.Remove(screenBlockerID);
		if (success)
		{
			DestroyPanel();
		}
	}
}
