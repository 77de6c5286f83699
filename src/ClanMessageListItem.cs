using UnityEngine;
using UnityEngine.UI;
using System;

// You cannot delete game objects or components here because of the object pooling.
// Game objects have to appear and disappear.

[RequireComponent(typeof(LayoutElement))]
public class ClanMessageListItem : MonoBehaviour
{
	public LayoutElement layoutElement;

	[Header("Background")]
	public Image backgroundImage;
	public RectTransform backgroundImageTransform;

	[Header("Chat Message")]
	public GameObject chatMsgGO;
	public Image backgroundHeaderImage;
	public tk2dSprite avatarSprite;
	public tk2dSprite avatarBackground;
	public Text memberNameText;
	public TMPro.TextMeshPro memberRoleText;
	public Text chatMsgText;
	public Text timeStampText;
	public Color meTextHeaderColor;
	public Color meTextMsgColor;
	public Color meAvatarBackgroundColor;
	public Color youTextHeaderColor;
	public Color youTextMsgColor;
	public Color youAvatarBackgroundColor;
	public tk2dSprite myArrow;
	public tk2dSprite yourArrow;
	public tk2dUIItem clanChatViewProfilePanelButton;
	public BoxCollider clanChatViewProfilePanelButtonBoxCollider;
	public GameObject viewProfilePanel;
	public tk2dUIItem viewProfileButton;
	public tk2dUIItem closeViewProfilePanelButton;

	[Header("System Message")]
	public GameObject systemMsgGO;
	public Text sysMsgText;
	public Color joinMsgColor;
	public Color leaveMsgColor;
	public Color sysMsgColor;
	public Color promotionColor;
	public Color demotionColor;
	public Color kickColor;

	[Header("Perk Message")]
	public GameObject	perkMsgGO;
	public tk2dSprite	perkSprite;
	public Text			perkHeaderText;
	public Text			perkTypeText;
	public Text			perkDescText;
	public Text			perkTimeStampText;
	public Color		perkMsgColor;

	[Header("Clan Dungeon Message")]
	public GameObject	clanMsgGO;
	public tk2dSprite	clanQuestSprite;
	public Text			clanQuestHeaderText;
	public Text			clanQuestDescText;
	public Text			clanQuestTimeStampText;
	public Color		clanMsgColor;

	// What the last chat Init added: the profile panel's offset and the click handlers, taken back
	// when a pooled item is initialised again.
	float viewProfilePanelOffset;
	Action openViewProfilePanelHandler, viewProfileHandler, closeViewProfilePanelHandler;

	// Init the list item
	public void Init(ClanMessageType messageType, string message = "", string memberPlayerId = "", string memberName = "", ClanRole clanRole = ClanRole.Member, AvatarID avatarID = AvatarID.Avatar1, string timeStamp = "", bool isMe = true, PerkID perkID = PerkID.None, float duration = 0f)
	{
		// Disable all game objects first
		// Then enable only the appropriate one
		backgroundImage.enabled = true;
		chatMsgGO.SetActive(false);
		systemMsgGO.SetActive(false);
		perkMsgGO.SetActive(false);
		clanMsgGO.SetActive(false);

		switch (messageType)
		{
			case ClanMessageType.Message:
				InitChatMessage(message, memberPlayerId, memberName, timeStamp, isMe, clanRole, avatarID);
				break;
			case ClanMessageType.Join:
				InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_WELCOME").Replace("{0}", message));
				sysMsgText.color = joinMsgColor;
				break;
			case ClanMessageType.Leave:
				InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_LEAVE").Replace("{0}", message));
				sysMsgText.color = leaveMsgColor;
				break;
			case ClanMessageType.Promote:
				InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_PROMOTE").Replace("{0}", message));
				sysMsgText.color = promotionColor;
				break;
			case ClanMessageType.Demote:
				InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_DEMOTE").Replace("{0}", message));
				sysMsgText.color = demotionColor;
				break;
			case ClanMessageType.Kick:
				InitSystemMessage(LocalizationModel.GetLocalizedString("CLAN_CHAT_KICK").Replace("{0}", message));
				sysMsgText.color = kickColor;
				break;
			case ClanMessageType.SystemMessage:
				InitSystemMessage("System message");
				sysMsgText.color = sysMsgColor;
				break;
			case ClanMessageType.MakeItRain:
				InitPerkMessage(memberName, perkID, duration, timeStamp);
				break;
			case ClanMessageType.LevelUp:
				InitClanDungeonMessage(message, timeStamp);
				break;
		}
	}

	void InitChatMessage(string message, string memberPlayerId, string memberName, string timeStamp, bool isMe, ClanRole role, AvatarID avatarID)
	{
		if (layoutElement == null)
		{
			layoutElement = GetComponent<LayoutElement>();
		}

		chatMsgGO.SetActive(true);

		// Dynamically resize the background images to look pretty
		// Add how many extra lines the message may take up
		float chatBoardVertSize = 1.65f + (Mathf.CeilToInt((message.Length / 48f)) - 1) * 0.4f;
		// The collider height grows by twice this value so its centre stays aligned with a board
		// that grows by two per extra line; e.g. 100 characters gives 2 extra lines, so 0.4 here
		// and a collider height of 2.4.
		float colliderCenterAdj = (Mathf.CeilToInt((message.Length / 48f)) - 1) * 0.2f;

		layoutElement.minHeight = chatBoardVertSize;
		backgroundImageTransform.sizeDelta = new Vector2(backgroundImageTransform.sizeDelta.x, chatBoardVertSize);
		clanChatViewProfilePanelButtonBoxCollider.size = new Vector3(clanChatViewProfilePanelButtonBoxCollider.size.x, 1.6f + 2f * colliderCenterAdj, clanChatViewProfilePanelButtonBoxCollider.size.z);
		// The offset of an earlier Init is taken back, so a pooled item keeps the panel in place.
		viewProfilePanel.transform.localPosition = new Vector3(viewProfilePanel.transform.localPosition.x, viewProfilePanel.transform.localPosition.y + colliderCenterAdj - viewProfilePanelOffset, viewProfilePanel.transform.localPosition.z);
		viewProfilePanelOffset = colliderCenterAdj;

		// Fill in the data
		chatMsgText.text = message;
		memberNameText.text = memberName;
		memberRoleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + GHTool.GetEnumString(role)) + ClanModel.GetClanRoleSprite(role);
		LocalizationModel.instance.SetFont(memberRoleText, LocalizationModel.currentLanguage);
		avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(avatarID));

		// Assign colors
		backgroundImage.color = isMe ? meTextMsgColor : youTextMsgColor;
		backgroundHeaderImage.color = isMe ? meTextHeaderColor : youTextHeaderColor;
		avatarBackground.color = isMe ? meAvatarBackgroundColor : youAvatarBackgroundColor;

		// Position the board - left offset vs right offset
		float offSetDistance = 0.2f;
		backgroundImage.transform.position = new Vector3(isMe ? offSetDistance : -offSetDistance, backgroundImage.transform.position.y, backgroundImage.transform.position.z);
		chatMsgGO.transform.position = new Vector3(isMe ? offSetDistance : -offSetDistance, chatMsgGO.transform.position.y, chatMsgGO.transform.position.z);

		timeStampText.text = GetTimePassedTimestamp(timeStamp);

		myArrow.gameObject.SetActive(!isMe);
		yourArrow.gameObject.SetActive(isMe);

		// The handlers of an earlier Init hold the earlier message's player id and name, so a
		// pooled item removes them before adding this message's.
		clanChatViewProfilePanelButton.OnClick -= openViewProfilePanelHandler;
		viewProfileButton.OnClick -= viewProfileHandler;
		closeViewProfilePanelButton.OnClick -= closeViewProfilePanelHandler;

		openViewProfilePanelHandler = delegate
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
			viewProfilePanel.gameObject.SetActive(true);
			viewProfilePanel.ScaleTo(new Vector3(1f, 1f, 1f));
		};
		clanChatViewProfilePanelButton.OnClick += openViewProfilePanelHandler;

		viewProfileHandler = delegate
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
			if (!string.IsNullOrEmpty(memberPlayerId))
			{
				int blockerId = ScreenBlocker.Add();
				// The screen blocker is removed only inside this callback, so the callback has to
				// run on every path or the screen stays blocked.
				ClanController.instance.ClanGetMyMembers(delegate (System.Collections.Generic.Dictionary<string, ClanMember> clanMembers)
				{
					ScreenBlocker.Remove(blockerId);
					// The member is looked up in the model after the fetch, not in the callback's
					// dictionary, so it reflects whatever the fetch stored in myClan.
					ClanMember member = ClanModel.instance.myClan.GetMember(memberPlayerId);
					if (member != null)
					{
						PanelModel.instance.CreateMemberInfoPanel(member);
					}
					else
					{
						PanelModel.instance.CreateAlertPanel("ERROR_HEADER", GHTool.Format(LocalizationModel.GetLocalizedString("NOT_IN_CLAN"), memberName));
					}
				},
				ClanModel.instance.clanMemberCacheInvalid);
			}
			else
			{
				PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
			}
		};
		viewProfileButton.OnClick += viewProfileHandler;

		closeViewProfilePanelHandler = delegate
		{
			viewProfilePanel.gameObject.SetActive(false);
			// Passing 0 for the duration snaps the panel back to half scale at once, so the next
			// open starts its scale-up from 0.5.
			viewProfilePanel.ScaleTo(new Vector3(0.5f, 0.5f, 1f), 0f);
		};
		closeViewProfilePanelButton.OnClick += closeViewProfilePanelHandler;
	}

	void InitSystemMessage(string message)
	{
		systemMsgGO.SetActive(true);
		// The background is hidden here; Init shows it again for the next message.
		backgroundImage.enabled = false;
		layoutElement.minHeight = 0.5f;
		sysMsgText.text = message;
	}
	
	void InitPerkMessage(string memberName, PerkID id, float duration, string timeStamp)
	{
		perkMsgGO.SetActive(true);
		layoutElement.minHeight = 2.5f;
		backgroundImage.color = perkMsgColor;
		backgroundImageTransform.sizeDelta = new Vector2(8.4f, 2.5f);

		string iconName = GHTool.GetEnumString(id);
		perkSprite.SetSprite(iconName);
		perkHeaderText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CHAT_SHARED_A_PERK_MESSAGE"), "<color='#FCB938'>" + memberName + "</color>");

		if (id == PerkID.ClanMakeItRain)
		{
			// this shows up when make it rain message is shown
			perkTypeText.text = LocalizationModel.GetLocalizedString("PERK_TITLE_" + iconName);
		}
		else
		{
			// this shows up when perk message is shown
			perkTypeText.text = LocalizationModel.GetLocalizedString("PERK_TITLE_" + iconName) + ": " + duration;
		}

		perkDescText.text = LocalizationModel.GetLocalizedString("PERK_MESSAGE_DESC_" + iconName);
		perkTimeStampText.text = GetTimePassedTimestamp(timeStamp);
	}

	void InitClanDungeonMessage(string message, string timeStamp)
	{
		clanMsgGO.SetActive(true);
		layoutElement.minHeight = 2.5f;
		backgroundImage.color = clanMsgColor;
		backgroundImageTransform.sizeDelta = new Vector2(8.4f, 2.5f);

		// Convert from text to int and convert raw rank to actual rank display
		int rank = 0;
		// If the text does not convert, rank keeps its value of 0 and is not decremented; a
		// converted "5" becomes 4, which feeds both the icon lookup and the title.
		if (GHTool.TryConvert(message, out rank))
		{
			// Subtract 1 to make the rank look correct
			rank--;
		}

		clanQuestSprite.SetSprite(ClanDungeonModel.instance.GetClanDungeonMonsterIconName(rank));

		string clanName = "<color='#FCB938'>" + (ClanModel.instance.myClan != null ? ClanModel.instance.myClan.name : string.Empty) + "</color>";
		clanQuestHeaderText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CHAT_LEVEL_UP_TITLE"), clanName, rank);
		clanQuestDescText.text = LocalizationModel.GetLocalizedString("CLAN_CHAT_LEVEL_UP_DESC");
		clanQuestTimeStampText.text = GetTimePassedTimestamp(timeStamp);
	}

	string GetTimePassedTimestamp(string dateTimeToConvert)
	{
		// DateTime.Parse throws FormatException on text it cannot read and ArgumentNullException
		// on null, so an Init that leaves the default empty timestamp on a chat, perk or level-up
		// message throws here.
		return GetTimePassedTimestamp(DateTime.Parse(dateTimeToConvert));
	}

	string GetTimePassedTimestamp(DateTime dateTimeToConvert)
	{
		// Age
		int age = (int)Mathf.Abs((float)(dateTimeToConvert - GHTime.currentTimeUTC).TotalDays);
		if (age < 1)
		{
			int minRemaining = (int)Mathf.Abs((float)(dateTimeToConvert - GHTime.currentTimeUTC).TotalMinutes);
			// Exactly 60 minutes still shows as "60 minutes ago"; from 61 on, the integer division
			// rounds down, so 119 minutes shows as 1 hour.
			if (minRemaining > 60)
			{
				minRemaining /= 60;
				return minRemaining + " " + LocalizationModel.GetLocalizedString("HOURS_AGO");
			}
			else if (minRemaining == 0)
			{
				// Just now shows if the message was sent less than a minute ago, since
				// "0 minutes ago" looks weird.
				return LocalizationModel.GetLocalizedString("JUST_NOW");
			}
			else
			{
				return minRemaining + " " + LocalizationModel.GetLocalizedString("MINUTES_AGO");
			}
		}
		else if (age >= 1 && age <= 30)
		{
			// Minimum of 1 day ago  to 30 days ago
			return age + " " + LocalizationModel.GetLocalizedString("DAYS_AGO");
		}
		else
		{
			// Just show the date. More than 30 days have passed.
			return "" + dateTimeToConvert.Date;
		}
	}
}
