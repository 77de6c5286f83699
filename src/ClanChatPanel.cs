/*
 * Shows the player's clan chat with a clan header, and sends the panel's buttons to other clan
 * panels. Start runs only when ClanModel has a clan. It subscribes to model, controller and HUD
 * delegates and renders cached messages through the same callback that later receives new ones.
 * OnDestroy removes those subscriptions and marks the chat closed. Update polls the touch keyboard
 * and posts finished text through ClanController, and a successful post sets a flag so the next
 * received batch scrolls to the bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class ClanChatPanel : PanelScript {

	public ScrollRect scrollRect;
	/// <summary>
	/// Local Y range of scrollIndicator: Update lerps from the first value at the bottom of the
	/// list (normalized position 0) to the second at the top (1), so at 0.5 the indicator sits at
	/// -1.126.
	/// </summary>
	private Vector2 scrollBarPos = new Vector2(-7.2f, 4.948f);
	public Canvas canvas;
	public GameObject messageContainer;
	public GameObject messageListItemPrefab;
	public GameObject newMessagesDividerPrefab;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public tk2dSprite clanIcon;

	public TextMesh clanNameText;
	public TMPro.TextMeshPro clanQuestText;
	public TMPro.TextMeshPro clanMemberCountText;
	public TMPro.TextMeshPro noMessageText;

	public tk2dUIItem clanSearchButton;
	public tk2dUIItem clanMemberButton;
	public tk2dUIItem clanSettingsButton;
	public tk2dUIItem clanLeaderboardButton;
	public tk2dUIItem clanChatButton;
	public tk2dUIItem clanShipAttackButton;
	public GameObject clanShipAttackNotificationImage;

	private TouchScreenKeyboard keyboard;

	/// <summary>
	/// Limits the new-messages divider to one per panel lifetime, even across several message
	/// batches.
	/// </summary>
	private bool newMessagesDividerShown = false;
	/// <summary>
	/// Set after a successful post so the next received batch jumps to the bottom wherever the user
	/// had scrolled, and cleared once used.
	/// </summary>
	private bool scrollToTheBottomOnChatReceived = false;
    public GameObject scrollIndicator;

	// Use this for initialization
	void Start () {

		// Without a clan nothing is subscribed or filled in, and the panel destroys itself.
		if(Singleton<ClanModel>.instance.myClan != null){
			TouchScreenKeyboard.hideInput = false;
			
			canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

			clanSearchButton.OnClick += ClanSearchButtonPressed;
			clanMemberButton.OnClick += ClanMemberButtonPressed;
			clanSettingsButton.OnClick += ClanSettingsButtonPressed;
			clanLeaderboardButton.OnClick += ClanLeaderboardButtonPressed;
			clanChatButton.OnClick += ClanChatButtonPressed;
			clanShipAttackButton.OnClick += ClanShipAttackButtonPressed;
			bigButtonTop.OnClick += BigCloseButtonHandler;
			bigButtonBottom.OnClick += BigCloseButtonHandler;

			Singleton<ClanModel>.instance.ClanChangedDelegate += ClanChangeHandler;
			Singleton<ClanModel>.instance.CurrClanMemberNumberChanged += CurrClanMemberNumberChangedHandler;
			Singleton<ClanController>.instance.newMessagesReceivedDelegate += ClanGetMessages_Callback;
			Singleton<HUD>.instance.clanButtonScript.ClanQuestAvailableStatusChangedDelegate += ClanQuestAvailableStatusChangedHandler;

			// Cached messages take the same path as live ones, so the divider and scroll rules
			// apply to them too.
			this.ClanGetMessages_Callback(Singleton<ClanModel>.instance.cachedClanMessages);
			
			Language curLang = LocalizationModel.currentLanguage;
			Singleton<LocalizationModel>.instance.SetFont(clanQuestText, curLang);
			Singleton<LocalizationModel>.instance.SetFont(clanMemberCountText, curLang);
			
			clanNameText.text = Singleton<ClanModel>.instance.myClan.name;

			// Long names get a smaller font: 14 or more characters use 20, 11 to 13 use 24, and
			// shorter names keep the prefab's size.
			if(this.clanNameText.text.Length > 13) {
				this.clanNameText.fontSize = 20;
			} else if(this.clanNameText.text.Length > 10) {
				this.clanNameText.fontSize = 24;
			}

			clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + Singleton<ClanModel>.instance.myClan.score;
			clanMemberCountText.text = Singleton<ClanModel>.instance.myClan.MemberCount + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
			clanIcon.SetSprite(GHTool.GetEnumString(Singleton<ClanModel>.instance.myClan.clanIconID));

			// Applies the current free-play state now rather than waiting for the delegate to
			// fire.
			ClanQuestAvailableStatusChangedHandler(Singleton<HUD>.instance.clanButtonScript.ClanQuestFreePlayAvailable());

			// Only a clan leader sees the settings button; a null player counts as not a leader.
			if(Singleton<ClanModel>.instance.player != null && Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader){
				clanSettingsButton.gameObject.SetActive(true);
			} else {
				clanSettingsButton.gameObject.SetActive(false);
			}

			Singleton<ClanModel>.instance.SetClanChatPanelOpen(true);

            // Deferred to the end of the frame so the layout has sized the cached messages before
            // the list is pinned to the bottom.
            StartCoroutine("UpdateScrollPosToBottomAtStart");
		}
		else {
			DestroyPanel();
		}
	}

	/// <summary>
	/// Must mirror the subscriptions made in Start, or a handler would stay registered on a
	/// destroyed panel.
	/// </summary>
	protected override void OnDestroy() {
		
		base.OnDestroy();
		
		Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
		Singleton<ClanModel>.instance.CurrClanMemberNumberChanged -= CurrClanMemberNumberChangedHandler;
		Singleton<ClanController>.instance.newMessagesReceivedDelegate -= ClanGetMessages_Callback;
		Singleton<HUD>.instance.clanButtonScript.ClanQuestAvailableStatusChangedDelegate -= ClanQuestAvailableStatusChangedHandler;

		Singleton<ClanModel>.instance.SetClanChatPanelOpen(false);

		// The free-play check is re-evaluated only while the HUD clan button is active.
		if (Singleton<HUD>.instance.clanButtonScript.gameObject.activeInHierarchy){
			Singleton<HUD>.instance.clanButtonScript.DetermineIfCheckNextFreePlayTimeShouldRun();
		}
	}

	void Update() {
		// Checked every frame, so leaving or losing the clan closes the panel while it is open.
		if(Singleton<ClanModel>.instance.myClan == null) {
			if(this.keyboard != null) {
				this.keyboard = null;
			}
			DestroyPanel();
		}		
		// Caps the text at 255 characters while typing, and again below when input finishes.
		if(this.keyboard != null && this.keyboard.active && this.keyboard.text.Length > 255) {
			this.keyboard.text = this.keyboard.text.Substring(0, 255);
		}
		if(this.keyboard != null && this.keyboard.done) {
			// Empty or canceled input is dropped. In every finished case the keyboard reference is
			// cleared, so the text is sent only once.
			if(String.IsNullOrEmpty(this.keyboard.text) == false && this.keyboard.wasCanceled == false) {
				if(this.keyboard.text.Length > 255) {
					keyboard.text = keyboard.text.Substring(0, 255);
				}
				ClanSendMessage(this.keyboard.text);
			}
			
			this.keyboard = null;
		}        
        scrollIndicator.transform.localPosition = new Vector3( scrollIndicator.transform.localPosition.x, Mathf.Lerp(  this.scrollBarPos.x, this.scrollBarPos.y, this.scrollRect.verticalNormalizedPosition), scrollIndicator.transform.localPosition.z);
    }

	/// <summary>
	/// Appends the messages in list order, then clears the new-message count. The divider goes
	/// before the first of the last numberOfNewMessages entries: with 10 messages and 3 new, 10 - i
	/// equals 3 at i = 7, so the last three follow it.
	/// </summary>
	private void ClanGetMessages_Callback(List<ClanMessage> clanMessages) {
		if(this.messageContainer != null) {
			// Read before the new rows are added, so UpdateScrollPos can tell where the user was.
			float oldVerticalNormalizedPosition = this.scrollRect.verticalNormalizedPosition;
			for(int i = 0; i < clanMessages.Count; i++) {
				if(this.newMessagesDividerShown == false && Singleton<ClanModel>.instance.numberOfNewMessages != 0 && Singleton<ClanModel>.instance.numberOfNewMessages == clanMessages.Count - i) {
					CreateNewMessagesDivider();
					this.newMessagesDividerShown = true;
				}
				this.CreateMessage(clanMessages[i]);
			}
			
			// The placeholder text is hidden once the container has any child, the divider
			// included.
			if(this.messageContainer.transform.childCount > 0) {
				this.noMessageText.gameObject.SetActive(false);
			}
			
			if(clanMessages.Count > 0) {
                this.StartCoroutine("UpdateScrollPos", oldVerticalNormalizedPosition);
			}
		}
		
		if(this.clanIcon != null && Singleton<ClanModel>.instance.myClan != null) {
			this.clanIcon.SetSprite(GHTool.GetEnumString(Singleton<ClanModel>.instance.myClan.clanIconID));
		}
        		
		// Reset after every batch, even when the container is gone, and the HUD badge is hidden to
		// match.
		Singleton<ClanModel>.instance.numberOfNewMessages = 0;
		Singleton<HUD>.instance.clanButtonScript.HideClanMessagesNumber();
	}
	
	/// <summary>
	/// Runs after the frame's layout. It snaps to the bottom only if the user was at or within
	/// 0.075 of it (0 is the bottom) or has just sent a message; otherwise the reading position is
	/// left alone.
	/// </summary>
	private IEnumerator UpdateScrollPos(float oldVerticalNormalizedPosition) {
		yield return new WaitForEndOfFrame();
		
		if(this.scrollRect != null) {	
			if(oldVerticalNormalizedPosition <= 0.075f || this.scrollToTheBottomOnChatReceived == true) {
				this.scrollRect.verticalNormalizedPosition = 0f;
				if(this.scrollToTheBottomOnChatReceived == true) {
					this.scrollToTheBottomOnChatReceived = false;
				}
			}
		}
    }
    
    private IEnumerator UpdateScrollPosToBottomAtStart() {
        yield return new WaitForEndOfFrame();
        this.scrollRect.verticalNormalizedPosition = 0f;
    }

	/// <summary>
	/// Creates one row under messageContainer. Scale and local position are reset after reparenting
	/// so the row has unit scale and sits at z -1.2 in the container's space.
	/// </summary>
	private void CreateMessage(ClanMessage clanMessage) {
		GameObject messageListItem = Instantiate(this.messageListItemPrefab, Vector3.forward * -1.2f, Quaternion.identity);
		messageListItem.transform.SetParent(this.messageContainer.transform);
		
		messageListItem.GetComponent<ClanMessageListItem>().Init(clanMessage.clanMessageType, clanMessage.message, clanMessage.memberPlayerId, clanMessage.memberName, clanMessage.role, clanMessage.avatarID,
			clanMessage.timeStamp, clanMessage.isMe, clanMessage.perkID, clanMessage.perkDuration);
		
		messageListItem.transform.localScale = Vector3.one;
		messageListItem.transform.localPosition = Vector3.forward * -1.2f;
	}
	
	/// <summary>
	/// Built the same way as a message row so it lines up with them in the list.
	/// </summary>
	private void CreateNewMessagesDivider() {
		GameObject newMessagesDivider = Instantiate(this.newMessagesDividerPrefab, Vector3.forward * -1.2f, Quaternion.identity);
		newMessagesDivider.transform.SetParent(this.messageContainer.transform);
		newMessagesDivider.transform.localScale = Vector3.one;
		newMessagesDivider.transform.localPosition = Vector3.forward * -1.2f;
	}


	private void ClanSearchButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanSearchPanel();
	}	

	private void ClanMemberButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// The member request uses the cache-invalid flag, and with an empty callback the member
		// list panel opens without waiting for the reply.
		Singleton<ClanController>.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers) {
		}, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
		Singleton<PanelModel>.instance.CreateClanMemberListPanel(null, false, true);
	}
	
	private void ClanSettingsButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanCreatePanel(true);
	}

	private void ClanLeaderboardButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateClanLeaderboardPanel();
	}

	private void ClanShipAttackButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

		// The blocker is removed by this ID only in the member callback, just before the dungeon
		// panel opens.
		int screenBlockerID = ScreenBlocker.Add(15f);

		Singleton<ClanController>.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers) {
			ScreenBlocker.Remove(screenBlockerID);
			Singleton<PanelModel>.instance.CreateClanDungeonPanel();
		}, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
	}

	void ClanChatButtonPressed() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);		
		
		// Only opens the keyboard; Update picks up the finished text.
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
	}
	
	/// <summary>
	/// Each cycle requests members, waits 1 s, refreshes the quest score and member count text,
	/// then waits 30 s, until the coroutine is stopped.
	/// </summary>
	private IEnumerator RefreshMembers() {
		
		WaitForSeconds waitTime_1 = new WaitForSeconds(1f);
		WaitForSeconds waitTime_30 = new WaitForSeconds(30f);
		
		while(true) {
			
			Singleton<ClanController>.instance.ClanGetMyMembers(ClanRefresh_Callback, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
			yield return waitTime_1;

			clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + Singleton<ClanModel>.instance.myClan.score;
			clanMemberCountText.text = Singleton<ClanModel>.instance.myClan.MemberCount + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");

			yield return waitTime_30;
		}
	}
	
	private void ClanRefresh_Callback(Dictionary<string, ClanMember> clanMembers) {
	}
	
	private void ClanSendMessage(string message) {
		// The message is not added to the list here; success only arms the scroll flag, and
		// failure shows an alert.
		Singleton<ClanController>.instance.ClanPostMessage(message, delegate(bool success) {
			if(success == true) {
				scrollToTheBottomOnChatReceived = true;
			} else {
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_CHAT_FAILED_MESSAGE_SEND");
			}
		});
	}

	/// <summary>
	/// Reads the icon from ClanModel rather than from the passed clan; a null clan leaves the icon
	/// unchanged.
	/// </summary>
	private void ClanChangeHandler(Clan clan) {
		if (clan != null) {
			this.clanIcon.SetSprite(GHTool.GetEnumString(Singleton<ClanModel>.instance.myClan.clanIconID));
		}
	}

	private void CurrClanMemberNumberChangedHandler(int num) {
		clanMemberCountText.text = num + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
	}

	private void ClanQuestAvailableStatusChangedHandler(bool isAvailable) {

		if(isAvailable){
			this.clanShipAttackNotificationImage.gameObject.SetActive(true);

			// The flag lives on the HUD button script, so the pulse plays once across panel
			// openings, not once per panel.
			if(Singleton<HUD>.instance.clanButtonScript.hasPulsatedClanQuestButton == false){
				Singleton<HUD>.instance.clanButtonScript.hasPulsatedClanQuestButton = true;
				StartCoroutine(this.PulsateClanQuestIcon());
			}
		} else {
			this.clanShipAttackNotificationImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Three cycles of scaling up to 110% over 0.5 s and back over 0.5 s, about 3 s in total.
	/// </summary>
	private IEnumerator PulsateClanQuestIcon() {
		var waitTime = new WaitForSeconds(0.5f);
		var numberOfTimes = 3;
		
		for(int i = 1; i <= numberOfTimes; i++) {
			GHTool.ScaleTo(clanShipAttackButton.gameObject, new Vector3(1.1f, 1.1f, 1f), 0.5f);
			
			yield return waitTime;
			GHTool.ScaleTo(clanShipAttackButton.gameObject, new Vector3(1f, 1f, 1f), 0.5f);

			yield return waitTime;
		}
	}

	/// <summary>
	/// Drops the keyboard reference so Update stops reading it.
	/// </summary>
	public override void DestroyPanel() {
		this.keyboard = null;
		base.DestroyPanel();
	} 
}
