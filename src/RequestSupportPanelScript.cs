/*
 * Shows a support form with an email field, a category dropdown and a comment field. On submit it
 * checks the fields, uses a server time request to confirm the connection, and then opens a
 * support request through the support controller. The dropdown entries come from the rows of the
 * SupportInfo document, in order. That means the dropdown's Index is also the row index used later
 * to read the Tags, Description and SendSave columns, so the two must stay in the same order. A
 * screen blocker covers the wait and is removed on each response path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RequestSupportPanelScript : PanelScript
{
	public InputField emailInputField;
	public Canvas emailCanvas;
	public TextMeshProDropDownMenu supportDropdown;
	public InputField commentInputField;
	public Canvas commentCanvas;
	public tk2dUIItem submitButton;
	
	private InfoDoc supportInfoDoc;

	protected override void Awake()
	{
		base.Awake();

		// Both input canvases render through the HUD camera so that they line up with the rest of
		// the HUD panel.
		emailCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		commentCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		submitButton.OnClick += SubmitButtonHandler;

		//Load up the support infodoc, then create a dropdown box with all the selectable items
		supportInfoDoc = InfoDocs.GetInfoDoc("SupportInfo");
		int supportCellCount = supportInfoDoc.GetRowCount();
		
		List<string> supportCellList = new List<string>();
		for (int i = 0; i < supportCellCount; ++i)
		{
			string locText = string.Empty;
			// Each row adds one entry, the localized text of its LocalizationID cell, so row i
			// becomes dropdown entry i.
			supportInfoDoc.TryGetCell<string>(i, "LocalizationID", out locText);
			string publicName = LocalizationModel.GetLocalizedString(locText);
			supportCellList.Add(publicName);
		}

		supportDropdown.ItemList.AddRange(supportCellList);
		
		supportDropdown.dropDownButton.OnClick += () => {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
		};
		
		supportDropdown.OnSelectedItemChange += () => {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
		};
		
		// Pre-fills the email field with the account's stored address when there is one; otherwise
		// the field is left as it is.
		if (!string.IsNullOrEmpty(Singleton<AccountModel>.instance.email)) {
			emailInputField.text = Singleton<AccountModel>.instance.email;
		}
	}

	protected override void OnDestroy()
	{
		submitButton.OnClick -= SubmitButtonHandler;
		base.OnDestroy();
	}
	
	private void SubmitButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);

		if (!CheckFieldsAreValid())
			return;
		
		// Takes the last dot-separated part of the bundle identifier in lower case, for example
		// com.example.mygame gives mygame.
		string[] bundleParts = GameModel.bundleIdentifier.Split('.');
		string gameName = bundleParts[bundleParts.Length - 1].ToLower();
		string tags = supportInfoDoc.GetCellString(supportDropdown.Index, "Tags"); // Tags
		string subject = supportInfoDoc.GetCellString(supportDropdown.Index, "Description"); // Description
		
		if (tags == null)
			tags = string.Empty;

		// The id returned here must be passed to Remove on every path below, or the blocker stays
		// up until its own limit ends it.
		int blockId = ScreenBlocker.Add (30f, true);
		// The server time call is used only to check that the server can be reached; on failure
		// the user gets the internet-required alert and nothing is sent.
		ServerAPI.ServerTime((ServerResponse response) => {
			if(response.IsSuccess){	
				//Are we trying to use save as an attachment?
				bool sendSave = true;
				
				//Send save game instead of attachment
				sendSave = supportInfoDoc.TryGetCellOrDefault(supportDropdown.Index, "SendSave", sendSave);
				
				if (sendSave && ServerVarsModel.zendeskSaveUploading)
				{
					Singleton<SaveModel>.instance.UploadSaveToServer("Zendesk");
				}
				
				Singleton<ZendeskController>.instance.OpenCreateTicket(
					emailInputField.text, 
					subject, 
					commentInputField.text, 
					gameName + "," + 
					GameModel.deviceType.ToString().ToLower() + "," + 
					tags,
					(bool createTicketSucceeded) => {
						if (createTicketSucceeded)
						{
							// The panel is closed only after a success, so after a failure the
							// user can edit the form and submit again.
							DestroyPanel();
							Singleton<PanelModel>.instance.CreateAlertPanel("SUPPORT", 
							                                                GHTool.Format(LocalizationModel.GetLocalizedString("SUPPORT_TICKET_SUBMISSION_RESPONSE"), ServerVarsModel.supportPageLink)
							                                                );
						}
						else
						{
							Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", 
							                                                GHTool.Format(LocalizationModel.GetLocalizedString("SUPPORT_TICKET_SUBMISSION_FAILURE"), ServerVarsModel.supportPageLink)
							                                                );
						}
						ScreenBlocker.Remove(blockId);
					});
			}
			else {
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", 
				                                                "INTERNET_REQUIRED"
				                                                );
				ScreenBlocker.Remove(blockId);
			}
		});
	}
	
	private bool CheckFieldsAreValid()
	{
		// Both checks always run, so a form with an empty comment and a bad email shows two
		// alerts.
		bool fieldsAreValid = true;
		
		if (string.IsNullOrEmpty(commentInputField.text)) {
			Singleton<PanelModel>.instance.CreateAlertPanel("SUPPORT", 
			                                                "SUPPORT_TICKET_NO_COMMENT");
			fieldsAreValid = false;
		}
		
		if (!System.Text.RegularExpressions.Regex.IsMatch(emailInputField.text, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$")) {
			Singleton<PanelModel>.instance.CreateAlertPanel("SUPPORT", 
			                                                "INVALID_EMAIL");
			fieldsAreValid = false;
		}

		return fieldsAreValid;
	}
}
