using System;
using System.Collections.Generic;

/// <summary>
/// Holds the player's clan, its damage and memory bonuses, the cached chat messages and the chat
/// polling timer; it is saved locally and updated from the server's clan code.
/// </summary>
public class ClanModel : Singleton<ClanModel>, ISavable<ISavableGlobal>, IServerSave {
	public string DAMAGE_STRING = "clan_score_damage";
	public string MEMORY_STRING = "clan_score_memory";

	public Clan myClan { get; private set; }
	public ClanMember player {
		get {
			if (myClan != null) {
				return myClan.GetMember(AccountModel.instance.supportCode);
			}
			else {
				return null;
			}
		}
	}

	public long lastMessageId { get; set; }
	public int numberOfNewMessages { get; set; }
	public DateTime lastViewMessageBoard { get; set; }

	public DateTime lastLeaderboardTimestamp { get; private set; }
	public System.Action<double, double> ClanBonusChangedDelegate;
	public System.Action<Clan> ClanChangedDelegate;

	/* Hooked in many classes to fire events, such as adding and removing
	 * clan members.
	 */
	public System.Action<int> CurrClanMemberNumberChanged;

	private List<Clan> clanLeaderboard = null;
	public List<ClanMessage> cachedClanMessages = new List<ClanMessage>();
	public HashSet<long> cachedClanMessageIDs = new HashSet<long>();

	/* If the player got kicked, this flag is saved so the
	 * kicked panel can be shown later.
	 */
	public bool shouldShowKickedPanel { get; private set; }

	/* This variable is set to true when the clan is cleared
	 * (e.g. leaving a clan or getting kicked), so the next
	 * ClanController.ClanGetMyMembers call fetches fresh data.
	 * 
	 * The my-members API is a really expensive call in terms of server CPU resources,
	 * so this invalidation bool is used to reduce the number of these API calls in the game.
	 */
	public bool clanMemberCacheInvalid { get; set; }

	// dictates when the next time to check the clan chat messages should be
	public DateTime lastTimeClanChatMessagesSynced { get; private set; }
	public float secondsUntilNextClanChatMessagesSync { get; private set; }
	public bool clanChatPanelOpen { get; private set; }
	public bool forceClanChatMessagesCheck { get; set; }

	public void SetMyClan(Clan clan) {
		myClan = clan;
		ApplyClanBonus();

		// Listeners are told also when the clan is cleared (null, zero members).
		if (ClanChangedDelegate != null) {
			ClanChangedDelegate(myClan);
		}
		// Update clan member count changed here since this function gets called in a handful of contexts
		// (e.g. create, join, kicked, left, and other instances that call server).
		if (CurrClanMemberNumberChanged != null) {
			if (myClan == null) {
				CurrClanMemberNumberChanged(0);
			} else {
				CurrClanMemberNumberChanged(myClan.MemberCount);
			}
		}
	}

	public void ApplyClanBonus() { 
		if (myClan != null) {
			// Pow(base, score) is at least 0 for a base of 0 or more, so with a score of 0 the
			// bonus is 1, not 0, and the damage bonus is applied rather than removed.
			double bonus = GetBonusDamageFromClanScore(myClan.score);
			if (bonus <= 0) {
				Singleton<BonusModel>.instance.RemoveBonus(DAMAGE_STRING);
			}
			else {
				Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, bonus, DAMAGE_STRING);
			}
			float memBonus = GetBonusMemoryFromClanScore(myClan.score);
			if (memBonus <= 0) {
				Singleton<BonusModel>.instance.RemoveBonus(MEMORY_STRING);
			} else {
				Singleton<BonusModel>.instance.ModifyBonus(BonusType.Memory, memBonus, MEMORY_STRING);
			}
		}
		else {
			// if we dont have a clan, remove bonus
			Singleton<BonusModel>.instance.RemoveBonus(DAMAGE_STRING);
			Singleton<BonusModel>.instance.RemoveBonus(MEMORY_STRING);
		}
	}

	public double GetBonusDamageFromClanScore(float _score) {
		// const base
		double mathResult = System.Math.Pow(ServerVarsModel.clanBonusBase, _score);

		return mathResult;
	}

	public float GetBonusMemoryFromClanScore(float _score) {
		// const base
		float mathResult = ServerVarsModel.clanMemoryBase * _score;

		// cap at the max memory amount
		if (mathResult > ServerVarsModel.maxMemoryAmount) {
			mathResult = ServerVarsModel.maxMemoryAmount;
		}
		return mathResult;
	}

	public void NumberOfClanMembersChanged(Clan c) {
		if (c == myClan && CurrClanMemberNumberChanged != null) {
			if (c == null) {
				CurrClanMemberNumberChanged(0);
			} else {
				CurrClanMemberNumberChanged(c.MemberCount);
			}
		}
	}

	// This should only be used when receiving the clan role from the server
	public void UpdateMyClanMemberRole(ClanMember member, ClanRole newRole) {
		// This changes the passed member before ModifyMember, so myClan must not be null here or
		// the call throws after the member was already changed.
		member.clanRole = newRole;
		myClan.ModifyMember(member);
		if (ClanChangedDelegate != null) {
			ClanChangedDelegate(myClan);
		}
	}

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
		if (myClan != null) {
			saveDict.Add("clan", myClan);
			saveDict.Add("clanMembers", myClan.clanMembers);
		}

		saveDict.Add("clanMessages", cachedClanMessages);

		saveDict.Add("lastMessageId", lastMessageId);
		saveDict.Add("numberOfNewMessages", numberOfNewMessages);
		saveDict.Add("lastViewMessageBoard", lastViewMessageBoard);
		saveDict.Add("shouldShowKickedPanel", shouldShowKickedPanel);
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
		myClan = saveDict.GetValueOrDefault<Clan>("clan", null);
		if (myClan != null) {
			myClan.SetMembers(saveDict.GetValueOrDefault<Dictionary<string, ClanMember>>("clanMembers", null));
		}

		ApplyClanBonus();

		if (ClanChangedDelegate != null) {
			ClanChangedDelegate(myClan);
		}

		lastMessageId = saveDict.GetValueOrDefault("lastMessageId", 0L);
		lastViewMessageBoard = saveDict.GetValueOrDefault("lastViewMessageBoard", DateTime.MinValue);
		numberOfNewMessages = saveDict.GetValueOrDefault("numberOfNewMessages", 0);

		cachedClanMessages = saveDict.GetValueOrDefault("clanMessages", new List<ClanMessage>());

		shouldShowKickedPanel = saveDict.GetValueOrDefault("shouldShowKickedPanel", false);

		// initialize values always
		lastTimeClanChatMessagesSynced = DateTime.MinValue;

		// iterate through the cache messages and populate our cache ids
		foreach (ClanMessage cachedMsg in cachedClanMessages) {
			// Add is called on the existing set without clearing it, so ids left over from before
			// this load are kept.
			cachedClanMessageIDs.Add(cachedMsg.id);
		}
	}

	public void SyncToServer(Dictionary<string, object> saveDict) {
		LoadFromServer(saveDict);
	}

	public void SaveToServer(Dictionary<string, object> saveDict) {

	}

	public void LoadFromServer(Dictionary<string, object> saveDict) {
		if (saveDict.ContainsKey("clan_code")) {
			string clanCode = GHTool.GetValueOrDefault<string>("clan_code", saveDict, null);
			// An empty or null code while a clan is still held means the player was removed from
			// it, so the kicked panel is flagged to be shown later.
			if (string.IsNullOrEmpty(clanCode)) {
				if (Singleton<ClanModel>.instance.myClan != null) {
					ClearClanFully();
					shouldShowKickedPanel = true;
				}
			}
			else if (Singleton<ClanModel>.instance.myClan == null || Singleton<ClanModel>.instance.myClan.clanID != clanCode) {
				// Fetched only when the code differs from the current clan, so an unchanged code
				// makes no server call.
				ClanController.instance.ClanFind(clanCode, delegate(Clan retClan) {
					if (retClan != null) {
						SetMyClan(retClan);
					}
					else {
						ClearClanFully();
					}
				});
			}
		}
	}

	public void ClearClanFully(bool wasKicked=false) {
		ClanModel.instance.SetMyClan(null);
		ClanModel.instance.clanMemberCacheInvalid = true;

		lastMessageId = 0;
		cachedClanMessages.Clear();
		cachedClanMessageIDs.Clear();
		ClanModel.instance.numberOfNewMessages = 0;

		// clear and reset values
		lastTimeClanChatMessagesSynced = DateTime.MinValue;
		secondsUntilNextClanChatMessagesSync = GetMinSecondsBetweenCheckingMessages();

		if (wasKicked) {
			ShowKickedPanel();
		}
	}

	public void ShowKickedPanel(System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null) {
		PanelModel.instance.CreateAlertPanel("CLAN_KICKED_MESSAGE_TITLE", "CLAN_KICKED_MESSAGE", iYesButtonDelegate, iCloseButtonDelegate);
		shouldShowKickedPanel = false;
	}

	public static string GetClanRoleSprite(ClanRole clanRole) {
		string roleSprite;
		switch (clanRole) {
			case ClanRole.Leader:
				roleSprite = "<sprite=\"textSprites\" index=21>";
				break;
			case ClanRole.CoLeader:
				roleSprite = "<sprite=\"textSprites\" index=22>";
				break;
			case ClanRole.Elder:
				roleSprite = "<sprite=\"textSprites\" index=20>";
				break;
			default:
				roleSprite = string.Empty;
				break;
		}
		return roleSprite;
	}

	// Gets the id of the last message saved
	public long GetLastMessageID() {
		long lastMessageID = 0L;
		if (ClanModel.instance.cachedClanMessages.Count > 0) {
			// Assumes the cache is kept in ascending id order, since the last entry is treated as
			// the newest; an empty cache gives 0.
			lastMessageID = ClanModel.instance.cachedClanMessages[ClanModel.instance.cachedClanMessages.Count - 1].id;
		}
		return lastMessageID;
	}

	#region Clan Chat Polling
	public void UpdateSecondsUntilNextClanChatMessagesSync() {
		float maxSecBetweenChecks = GetMaxSecondsBetweenCheckingMessages();
		if (lastTimeClanChatMessagesSynced == DateTime.MinValue) {
			// new timer
			secondsUntilNextClanChatMessagesSync = maxSecBetweenChecks;
		}
		else {
			// timer already started
			// increase it until it reached our max time
			if (secondsUntilNextClanChatMessagesSync != maxSecBetweenChecks) {
				// The wait grows geometrically up to the max; e.g. from 5 seconds with a
				// multiplier of 2 it goes 10, 20, 40, then caps at 120. Once it equals the max it
				// stays there until reset.
				float fallOffMultiplier = GetClanChatFallOffMultiplier();
				secondsUntilNextClanChatMessagesSync = secondsUntilNextClanChatMessagesSync * fallOffMultiplier;
				if (secondsUntilNextClanChatMessagesSync > maxSecBetweenChecks) {
					secondsUntilNextClanChatMessagesSync = maxSecBetweenChecks;
				}
			}
		}
		Singleton<ClanModel>.instance.lastTimeClanChatMessagesSynced = GHTime.currentTimeUTC;
	}

	// called from ClanChatPanel
	public void SetClanChatPanelOpen(bool clanChatPanelOpen) {
		this.clanChatPanelOpen = clanChatPanelOpen;

		if (clanChatPanelOpen) {
			// polling should be faster when the clan chat panel is opened
			
			if ((GHTime.currentTimeUTC - Singleton<ClanModel>.instance.lastTimeClanChatMessagesSynced).TotalSeconds > GetMinSecondsBetweenCheckingMessages())
			{
				ClanController.instance.ClanGetNewMessages(delegate(List<ClanMessage> clanMessages)
				{
					// do nothing
				});
			}
		}
		// reset timer
		ResetCheckClanChatMessagesTimer();
	}

	public void ResetCheckClanChatMessagesTimer() {
		lastTimeClanChatMessagesSynced = GHTime.currentTimeUTC;
		secondsUntilNextClanChatMessagesSync = GetMinSecondsBetweenCheckingMessages();
	}

	public float GetMaxSecondsBetweenCheckingMessages() {
		float seconds = 120f;
		if (clanChatPanelOpen) {
			seconds = ServerVarsModel.clanChatOpenMaxSecondsBetweenChecking;
			if (seconds <= 0) {
				GHDebug.LogError("ServerVarsModel.clanChatOpenMaxSecondsBetweenChecking is less than or equal to 0, defaulting to 30");
				seconds = 30;
			}
		}
		else {
			seconds = ServerVarsModel.clanChatClosedMaxSecondsBetweenChecking;
			if (seconds <= 0) {
				GHDebug.LogError("ServerVarsModel.clanChatClosedMaxSecondsBetweenChecking is less than or equal to 0, defaulting to 120");
				seconds = 120;
			}
		}
		return seconds;
	}

	public float GetMinSecondsBetweenCheckingMessages() {
		float seconds = 5f;
		if (clanChatPanelOpen) {
			seconds = ServerVarsModel.clanChatOpenMinSecondsBetweenChecking;
			if (seconds <= 0) {
				GHDebug.LogError("ServerVarsModel.clanChatOpenMinSecondsBetweenChecking is less than or equal to 0, defaulting to 5");
				seconds = 5;
			}
		}
		else {
			seconds = ServerVarsModel.clanChatClosedMinSecondsBetweenChecking;
			if (seconds <= 0) {
				GHDebug.LogError("ServerVarsModel.clanChatClosedMinSecondsBetweenChecking is less than or equal to 0, defaulting to 5");
				seconds = 5;
			}
		}
		return seconds;
	}

	public float GetClanChatFallOffMultiplier() {
		float multiplier = 2f;
		if (clanChatPanelOpen) {
			multiplier = ServerVarsModel.clanChatOpenFallOffMultiplier;
			// A multiplier of 1 or less would never grow the wait, or would shrink it, so it is
			// replaced by 2.
			if (multiplier <= 1) {
				GHDebug.LogError("ServerVarsModel.clanChatOpenFallOffMultiplier is less than or equal to 1, defaulting to 2");
				multiplier = 2;
			}
		}
		else {
			multiplier = ServerVarsModel.clanChatClosedFallOffMultiplier;
			if (multiplier <= 1) {
				GHDebug.LogError("ServerVarsModel.clanChatClosedFallOffMultiplier is less than or equal to 1, defaulting to 2");
				multiplier = 2;
			}
		}
		return multiplier;
	}
	#endregion Clan Chat Polling

	public double GetClanShipAttackDamage() {
		return Singleton<ClanModel>.instance.myClan == null ? 0 : Singleton<ClanModel>.instance.myClan.MemberCount * ServerVarsModel.clanShipDmgMult
			* (Singleton<PlayerModel>.instance.level + Singleton<HelperModel>.instance.GetAllHelperDPS());
	}
}
