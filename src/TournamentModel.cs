/*
 * Tracks the player's tournament: the one joined (current), the one announced (next) and a
 * retirement cutoff, and derives a status from those and the clock. RefreshTournamentStatus is the
 * hub: load, resume, server sync, retiring and claiming all end in it, and it reschedules itself
 * with Unity Invoke for the next time the status can change. A status change sets or clears the
 * tournament's damage/stat bonus and raises onStatusUpdate. Server calls join, report progress,
 * fetch the leaderboard and claim rewards, and the claim's payload is turned into granted items
 * plus a reward animation. Prize tables are built from info docs and cached as localized strings
 * until the language changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentModel : Singleton<TournamentModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {

	/// <summary>
	/// Raised only when RefreshTournamentStatus computes a status different from the last one it
	/// saw, not on every refresh.
	/// </summary>
	public Action<TournamentStatus> onStatusUpdate;

	/// <summary>
	/// Receives the stage number that was sent, after the server accepts a score in UpdateProgress.
	/// </summary>
	public Action<int> onProgressReported;

	public TournamentInfo currentTournament { get; private set; }

	public TournamentInfo nextTournament { get; private set; }

	public TournamentStatus tournamentStatus { get; private set; }

	/// <summary>
	/// Key under which the tournament bonus is filed in BonusModel, so each status change replaces
	/// or removes the same entry instead of stacking a new one.
	/// </summary>
	private const string TOURNAMENT_BONUS_ID = "TournamentBonus";
	/// <summary>
	/// Last status that was announced; compared against the new status so the bonus and event run
	/// once per change.
	/// </summary>
	private TournamentStatus lastTournamentStatus; 
	/// <summary>
	/// While the clock is at or before this time and no tournament is joined, the status is
	/// Retired. MinValue (also what loading falls back to) means never retired.
	/// </summary>
	private DateTime retiredUntil = DateTime.MinValue;
	/// <summary>
	/// Prize lists keyed by "type_bracket". The labels hold localized text, so the cache is cleared
	/// on a language change.
	/// </summary>
	private Dictionary<string, List<PrizeInfo>> allPrizeInfos = new Dictionary<string, List<PrizeInfo>>();
	/// <summary>
	/// Bucket rows by BucketID, used to map a stage to a bracket; filled in Awake.
	/// </summary>
	private Dictionary<int, TournamentBucketInfo> allTournamentBuckets = new Dictionary<int, TournamentBucketInfo>();
	#region Saving/Loading

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
		saveDict["currentTournament"] = currentTournament;
		saveDict["nextTournament"] = nextTournament;
		saveDict["retiredUntil"] = retiredUntil;
	}

	/// <summary>
	/// Missing keys load as null tournaments and a default date, which RefreshTournamentStatus
	/// treats as "nothing joined, nothing announced, not retired".
	/// </summary>
	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
		currentTournament = saveDict.GetValueOrDefault("currentTournament", (TournamentInfo)null);
		nextTournament = saveDict.GetValueOrDefault("nextTournament", (TournamentInfo)null);
		retiredUntil = saveDict.GetValueOrDefault("retiredUntil", default(DateTime));
	}

	public void SaveToServer(Dictionary<string, object> saveDict) {
		// The server does not require this data
	}

	/// <summary>
	/// Each part is applied only when its key is present, so a payload without "tournament_end_utc"
	/// leaves the current tournament untouched rather than clearing it.
	/// </summary>
	public void LoadFromServer(Dictionary<string, object> saveDict)
	{
		if (saveDict.ContainsKey("next_tournament"))
		{
			// Re-fetches the next tournament only when its start differs from the one already
			// held, then refreshes the status either way.
			UpdateNextTournamentDate(GHTool.GetValueOrDefault<DateTime>("next_tournament", saveDict, default(DateTime)));
		}
		if (saveDict.ContainsKey("tournament_end_utc"))
		{
			// Rebuilt from scratch, so local progress values are not carried over; a missing
			// bracket defaults to 1.
			currentTournament                   = new TournamentInfo();
			currentTournament.tournamentType    = GHTool.GetValueOrDefault<TournamentType>("tournament_type",   saveDict, TournamentType.None);
			currentTournament.tournamentID      = GHTool.GetValueOrDefault<string>("tournament_id",     saveDict, null);
			currentTournament.startTime         = GHTool.GetValueOrDefault<DateTime>("tournament_start",  saveDict, default(DateTime));
			currentTournament.endTime           = GHTool.GetValueOrDefault<DateTime>("tournament_end_utc",saveDict, default(DateTime));
			currentTournament.tournamentBracket = GHTool.GetValueOrDefault<int>("tournament_bracket",saveDict, 1);
		}
	}


	/// <summary>
	/// Incoming data is applied exactly as on load.
	/// </summary>
	public void SyncToServer(Dictionary<string, object> data) {
		LoadFromServer(data);
	}

	#endregion

	#region Startup

	/// <summary>
	/// Subscribes to load, resume and language events and parses buckets once, so brackets can be
	/// computed before any prize lookup.
	/// </summary>
	private void Awake() {
		GameController.instance.GameLoadedDelegate += GameLoadedHandler;
		GameController.instance.GameResumeDelegate += GameResumeHandler;

		LocalizationModel.instance.LanguageChangedDelegate += LanguageChangedHandler;

		ParseTournamentBuckets();
	}

	/// <summary>
	/// Unsubscribes so the singletons do not call into a destroyed object.
	/// </summary>
	private void OnDestroy() {
		GameController.instance.GameLoadedDelegate -= GameLoadedHandler;
		GameController.instance.GameResumeDelegate -= GameResumeHandler;

		LocalizationModel.instance.LanguageChangedDelegate -= LanguageChangedHandler;
	}

	private void GameLoadedHandler() {
		RefreshTournamentStatus();
	}

	/// <summary>
	/// The elapsed time is not needed; the status is recomputed from the current UTC clock.
	/// </summary>
	private void GameResumeHandler(float timeElapsed) {
		RefreshTournamentStatus();
	}

	/// <summary>
	/// Prize labels are localized strings, so they are rebuilt on the next lookup.
	/// </summary>
	private void LanguageChangedHandler(Language newLanguage) {
		ClearPrizeInfoCache();
	}

	#endregion


	#region Tournament Status

	/// <summary>
	/// Cancels any pending self-call first so at most one timer is queued; each branch below that
	/// needs a future change queues a fresh one.
	/// </summary>
	public void RefreshTournamentStatus() {
		CancelInvoke("RefreshTournamentStatus");

		DateTime currentTime = GHTime.currentTimeUTC;
		// With no joined tournament, Retired beats Available. Example: start 10:00, end 12:00. At
		// 11:00 secondsToStart is -3600 and secondsToEnd is 3600, so the status is Available. At
		// 9:00 it is None and a refresh is queued in 3600 s. At 13:00 it is None with nothing
		// queued.
		if (currentTournament == null) {
			if (currentTime <= retiredUntil) {
				tournamentStatus = TournamentStatus.Retired;
				Invoke("RefreshTournamentStatus", (float)(retiredUntil - currentTime).TotalSeconds);
			}
			else if (nextTournament != null) {
				double secondsToStart = (nextTournament.startTime - currentTime).TotalSeconds;
				double secondsToEnd = (nextTournament.endTime - currentTime).TotalSeconds;
				if (secondsToStart <= 0 && secondsToEnd > 0) {
					tournamentStatus = TournamentStatus.Available;
				}
				else {
					tournamentStatus = TournamentStatus.None;
					if (secondsToStart > 0)
						Invoke("RefreshTournamentStatus", (float)secondsToStart);
				}
			}
			else {
				// Nothing joined and nothing announced: no timer, so only an outside event (load,
				// resume, server sync) can move the status.
				tournamentStatus = TournamentStatus.None;
			}
		}
		else {
			// Ended persists until CollectReward or a 404 on claim drops the current tournament.
			if (currentTime >= currentTournament.endTime) {
				tournamentStatus = TournamentStatus.Ended;
			}
			else {
				// Active is re-evaluated on every refresh, so progress is reported even when the
				// status did not change.
				tournamentStatus = TournamentStatus.Active;

				// Every time the tournament becomes active, try to send player's progress
				TournamentModel.instance.UpdateProgress(StageLogicController.instance.currentStage);

				// This is needed to trigger the TournamentEnded state
				Invoke("RefreshTournamentStatus", (float)(currentTournament.endTime - currentTime).TotalSeconds);
			}
		}

		// The bonus and event run only on a transition. A refresh that keeps the same status, such
		// as Active to Active, changes neither.
		if (lastTournamentStatus != tournamentStatus) {
			lastTournamentStatus = tournamentStatus;
			ApplyTournamentBonus();

			if (onStatusUpdate != null) 
				onStatusUpdate(tournamentStatus);
		}
	}

	/// <summary>
	/// The bonus of the tournament's type counts while the player's tournament is Active.
	/// </summary>
	private void ApplyTournamentBonus() {
		// Every status other than Active, and tournament types not listed (Standard included),
		// leave None and 0, which removes the bonus.
		BonusType bonusType = BonusType.None;
		double amount = 0;
		if (tournamentStatus == TournamentStatus.Active) {
			switch (currentTournament.tournamentType) {
				case TournamentType.Helper:      bonusType = BonusType.AllHelperDamage;    amount = ServerVarsModel.tournamentBonusHelper; break;
				case TournamentType.MeleeHelper: bonusType = BonusType.MeleeHelperDamage;  amount = ServerVarsModel.tournamentBonusMeleeHelper; break;
				case TournamentType.RangeHelper: bonusType = BonusType.RangedHelperDamage; amount = ServerVarsModel.tournamentBonusRangeHelper; break;
				case TournamentType.SpellHelper: bonusType = BonusType.SpellHelperDamage;  amount = ServerVarsModel.tournamentBonusSpellHelper; break;
				case TournamentType.CritChance:  bonusType = BonusType.CritChance;         amount = ServerVarsModel.tournamentBonusCritChance; break;
				case TournamentType.DoubleFairy: bonusType = BonusType.DoubleFairyChance;  amount = ServerVarsModel.tournamentBonusDoubleFairy; break;
				case TournamentType.ManaPool:    bonusType = BonusType.ManaPoolCap;        amount = ServerVarsModel.tournamentBonusManaPool; break;
				case TournamentType.ManaRegen:   bonusType = BonusType.ManaRegen;          amount = ServerVarsModel.tournamentBonusManaRegen; break;
				case TournamentType.TapDamage:   bonusType = BonusType.TapDamage;          amount = ServerVarsModel.tournamentBonusTapDamage; break;
			}
		}
		// A zero amount takes the bonus off.
		BonusModel.instance.ModifyOrRemoveBonus(bonusType, amount, TOURNAMENT_BONUS_ID);
	}

	/// <summary>
	/// Clamped at zero, so an ended or missing tournament reads as no time left rather than a
	/// negative span.
	/// </summary>
	public TimeSpan GetRemainingActiveTime() {
		TimeSpan ts = TimeSpan.Zero;
		if (currentTournament != null) 
			ts = currentTournament.timeLeft;

		if (ts < TimeSpan.Zero) 
			ts = TimeSpan.Zero;

		return ts;
	}

	/// <summary>
	/// Same clamp for the announced tournament; zero when none is announced.
	/// </summary>
	public TimeSpan GetRemainingJoinTime() {
		TimeSpan ts = TimeSpan.Zero;
		if (nextTournament != null) 
			ts = nextTournament.timeLeft;

		if (ts < TimeSpan.Zero) 
			ts = TimeSpan.Zero;

		return ts;
	}

	/// <summary>
	/// Returns the last score the server accepted, not local progress; 0 when no tournament is
	/// joined.
	/// </summary>
	public int GetReportedScore() {
		if (currentTournament != null)
			return (int)currentTournament.progressReported;

		return 0;
	}

	/// <summary>
	/// Before joining (Available or None) the rules describe the next tournament, otherwise the
	/// joined one. The bonus value replaces "{0}". Crit and double-fairy values are multiplied by
	/// 100, so 0.05 shows as 5, and mana regen uses the short-number format.
	/// </summary>
	public string GetTournamentRules() {

		TournamentInfo tournamentInfo = null; 
		if(tournamentStatus == TournamentStatus.Available ||  tournamentStatus== TournamentStatus.None)
		{
			tournamentInfo = TournamentModel.instance.nextTournament; 
		} else {
			tournamentInfo =  TournamentModel.instance.currentTournament;
		}
		if (tournamentInfo != null)
		{
			switch (tournamentInfo.tournamentType)
         		{
                			case TournamentType.Standard:
                   				 return    LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_STANDARD");
                			case TournamentType.Helper:
                    				return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_HELPER"), "{0}",ServerVarsModel.tournamentBonusHelper.ToString());
               				case TournamentType.MeleeHelper:
                  				  return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MELEEHELPER"), "{0}",ServerVarsModel.tournamentBonusMeleeHelper.ToString());
                			case TournamentType.RangeHelper:
                    				return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_RANGEHELPER"), "{0}",ServerVarsModel.tournamentBonusRangeHelper.ToString());
                			case TournamentType.SpellHelper:
                    				return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_SPELLHELPER"), "{0}",ServerVarsModel.tournamentBonusSpellHelper.ToString());
                			case TournamentType.CritChance:
                   				return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_CRITCHANCE"), "{0}",(ServerVarsModel.tournamentBonusCritChance*100).ToString());
                			case TournamentType.DoubleFairy:
                   				 return    GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_DOUBLEFAIRY"), "{0}",(ServerVarsModel.tournamentBonusDoubleFairy*100).ToString());
					case TournamentType.ManaPool:
        					return  GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MANAPOOL"), "{0}",ServerVarsModel.tournamentBonusManaPool.ToString());
					case TournamentType.ManaRegen:
        					 return   GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MANAREGEN"), "{0}",GHTool.ShowDoubleInShortString(ServerVarsModel.tournamentBonusManaRegen, true));
					case TournamentType.TapDamage:
        					return   GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_TAPDAMAGE"), "{0}",ServerVarsModel.tournamentBonusTapDamage.ToString());
            		}
		}
		// No tournament, or a type without a case (None), gives an empty string.
		return string.Empty;
	}
	#endregion

	#region Leaderboard

	/// <summary>
	/// The rank is read from the cached leaderboard's "player_self" entry. Outside Active/Ended, or
	/// with no cached data, the rank is 0.
	/// </summary>
	public int GetCurrentRank() {
		if (tournamentStatus != TournamentStatus.Active && tournamentStatus != TournamentStatus.Ended) 
			return 0;

		if (currentTournament == null || currentTournament.cachedTournamentData == null)
			return 0;

		return GHTool.GetValueOrDefault<int>("rank", currentTournament.cachedTournamentData["player_self"] as Dictionary<string, object>, 0);
	}


	#endregion

	#region Actions

	/// <summary>
	/// The screen blocker is removed on both outcomes before anything else runs. On success the
	/// joined tournament replaces any current one, and the server's "start_stage" (default 1)
	/// becomes the already reported score.
	/// </summary>
	public void JoinTournament(Action onSuccess = null, Action onFail = null) {
		var blockerID = ScreenBlocker.Add(30);

		ServerAPI.TournamentJoin(StageLogicController.instance.currentStage, (result) => {
			ScreenBlocker.Remove(blockerID);

			if (result.IsSuccess) {
				currentTournament                = new TournamentInfo();
				currentTournament.tournamentID   = result.GetValueOrDefault("tournament_id",  (string)null);
				currentTournament.tournamentType = result.GetValueOrDefault("tournament_type",TournamentType.None);
				currentTournament.startTime      = result.GetValueOrDefault("tournament_start", default(DateTime));
				currentTournament.endTime        = result.GetValueOrDefault("tournament_end_utc",   default(DateTime));
				currentTournament.progressReported = result.GetValueOrDefault("start_stage", 1);
				// When the server omits the bracket, it is computed locally from the player's
				// highest stage.
				currentTournament.tournamentBracket = result.GetValueOrDefault("tournament_bracket",GetTournamentBracket());

				AchievementModel.instance.AddProgress(AchievementType.ParticipatedTournament, 1);
                Singleton<PrestigeModel>.instance.TournamentPrestige(result);

				if (onSuccess != null) {
					onSuccess();
				}
			}
			else {
				PanelModel.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("TOURNAMENT_NOT_AVAILABLE") + " (" + result.ErrorCode + ")");

				if (onFail != null) 
					onFail();
			}
		});
	}

    /// <summary>
    /// Local progress only ever rises and so does progressReported. Example: progress 10, reported
    /// 8, a call with 12 sets progress to 12 and sends 12, and reported becomes 12 on success. A
    /// call with 9 sends 10.
    /// </summary>
    public void UpdateProgress(int progress, bool showError = false, Action onSuccess = null, Action onFail = null) {
        
        // With no tournament, or during a prestige, the report is refused through onFail and
        // nothing is sent.
        if (currentTournament == null || PrestigeModel.instance.isPrestiging) {
            if (onFail != null) onFail();
            return;
        }

        if (currentTournament.progress < progress) {
            currentTournament.progress = progress;
        }
        if (currentTournament.progress > currentTournament.progressReported) {
            // Captured before the async call so the value credited on success is the one sent,
            // even if progress rises meanwhile.
            int reportedStage = currentTournament.progress;
            ServerAPI.TournamentSaveScore((int)currentTournament.progress, (result) => {
                if (result.IsSuccess) {
                    // A late reply for a lower stage cannot lower a higher score already confirmed
                    // by another reply.
                    if (currentTournament.progressReported < reportedStage) 
                        currentTournament.progressReported = reportedStage;

                    if (onSuccess != null) 
                        onSuccess();

                    if (onProgressReported != null) 
                        onProgressReported(reportedStage);
                }
                else {
                    if (showError) {
                        PanelModel.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("TOURNAMENT_NOT_AVAILABLE") + " (" + result.ErrorCode + ")");
                    }

                    if (onFail != null) 
                        onFail();
                }
            });
        }
        else {
            // Nothing new to report counts as success, with no server call and no
            // onProgressReported.
            if (onSuccess != null) 
                onSuccess();
        }
    }
    
	/// <summary>
	/// Only an Active tournament can be retired. The player is then blocked (Retired) until that
	/// tournament's original end time, after which the next one can be joined.
	/// </summary>
	public void RetireCurrentTournament() {
		if (tournamentStatus != TournamentStatus.Active) 
			return;

		retiredUntil     = currentTournament.endTime;
		currentTournament = null;
		RefreshTournamentStatus();
	}

	/// <summary>
	/// The raw response data goes to the caller, and nothing is cached here.
	/// </summary>
	public void GetTournamentLeaderboard(Action<Dictionary<string, object>> onSuccess = null, Action onFail = null) {
		ServerAPI.TournamentLeaderboard((result) => {
			if (result.IsSuccess) {
				if (onSuccess != null) 
					onSuccess(result.GetData());
			}
			else {
				if (onFail != null) 
					onFail();
			}
		});
	}

	/// <summary>
	/// The prize for the current rank says how many equipment slots the reward needs. That many
	/// removable backpack entries are chosen and sent to the server, and the same list is passed as
	/// the request's sender so parseServerRewards can remove them on success.
	/// </summary>
	public void CollectReward(Action onSuccess = null, Action onFail = null) {
		var blockerID = ScreenBlocker.Add(30);
		PrizeInfo prizeInfo = GetTournamentPrize(GetCurrentRank());
		int equipmentCount = (prizeInfo != null) ? prizeInfo.equipmentCount : 0;
		GHDebug.Log(equipmentCount);
		List<int> idx = Singleton<EquipmentModel>.instance.GetRemoveAbleList(equipmentCount);
		ServerAPI.TournamentClaimRewards(idx, (result) => {
			ScreenBlocker.Remove(blockerID);
			if (result.IsSuccess) {
				// Rewards are applied before the tournament is dropped, and
				// RefreshTournamentStatus then moves to Retired, Available or None.
				parseServerRewards(result,false);

				currentTournament = null;
				RefreshTournamentStatus();

				if (onSuccess != null) 
					onSuccess();
			}
			else {
				// An error code containing "404" also drops the tournament, so the Ended state
				// does not persist when the server has nothing to claim.
				if (result.ErrorCode.Contains("404")) {
					currentTournament = null;
					RefreshTournamentStatus();
				}
				
				if (onFail != null) 
					onFail();

				PanelModel.instance.CreateAlertPanel("ERROR", result.ErrorMessage);
			}
		}, idx);
	}
	#endregion
	#region TournamentRewardStuffs
	/// <summary>
	/// Rebuilds the map from scratch. A later row with the same BucketID overwrites an earlier one,
	/// and missing stage cells keep the field's default.
	/// </summary>
	public void ParseTournamentBuckets()
	{
		allTournamentBuckets.Clear();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("TournamentBucketInfo");

		for (int i = 0; i < infoDoc.GetRowCount(); i++) {
			TournamentBucketInfo bucket                             = new TournamentBucketInfo();
			if (!infoDoc.TryGetCell<int>(i, "BucketID",    out bucket.bucketID,    false)) continue;//おかしなデータは無視
			infoDoc.TryGetCell<int>(i, "StartStage",  out bucket.startStage,  false);
			infoDoc.TryGetCell<int>(i, "EndStage",    out bucket.endStage,    false);

			allTournamentBuckets[bucket.bucketID]          = bucket;
		}
	}

	public int GetTournamentBracket()
	{
		// The bracket follows the highest stage ever reached, not the current stage.
		return CalculateBucketIDFromStage(PlayerModel.instance.GetMaxStageReached());
	}

	/// <summary>
	/// Returns the first bucket in dictionary enumeration whose inclusive range holds the stage, or
	/// 1 if none does. Example: buckets 1=[1,100] and 2=[101,500]; stage 250 gives 2, and stage 0
	/// or 900 gives 1.
	/// </summary>
	public int CalculateBucketIDFromStage(int stage)
	{
		int bucketID = 1;
		foreach (var id in allTournamentBuckets.Keys) {
			TournamentBucketInfo bucket = allTournamentBuckets[id];
			if (stage >= bucket.startStage && stage <= bucket.endStage)
			{
				bucketID = id;
				break;
			}
		}
		return bucketID;
	}

	/// <summary>
	/// Grants each reward type found under "rewards" and collects one animation entry per grant.
	/// Diamonds are added only in the animation's completion callback, while all other rewards are
	/// applied at once. Does nothing when "rewards" is missing.
	/// </summary>
	public void parseServerRewards(ServerResponse result,bool isDailyReward=false)
		{
			ServerResponse response = result.GetServerResponse("rewards");
        		if (response != null) // just to prevent errors
        		{
            			List<RewardAnimationInfo> rewards = new List<RewardAnimationInfo>();

           			// Set up data
            			int diamonds = 0;
            			if (response.GetData().ContainsKey("diamonds"))
            			{
                			diamonds = response.GetValueOrDefault<int>("diamonds", 0);
                  				if (diamonds > 0)
                     				{
                    				  string rewardDesc = diamonds + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
					  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Diamond, rewardDesc, null, null, 2));
               					}
            			}
            			if (response.GetData().ContainsKey("equipment"))
            			{
                			List<ServerResponse> responseList = response.GetServerResponseList("equipment");
		                if (responseList != null)
		                {
                        		// The sender is the removal list that CollectReward passed with
                        		// the request. Those items leave the backpack before the new
                        		// equipment is added.
                        		List<int> removals = (List<int>)(result.Sender);
                        		if (removals.Count > 0)
                        		{
                            			Singleton<EquipmentModel>.instance.RemoveFromBackpack(removals);
                				}
		                        foreach (ServerResponse r in responseList)
		                        {
		                            EquipmentID id = r.GetValueOrDefault("id", EquipmentID.WeaponDefault);
		                            int         lv = r.GetValueOrDefault("level",             0);
						int			 slot = r.GetValueOrDefault("slot",		 0);
		                            Singleton<EquipmentModel>.instance.AddTournamentEquipment(id, lv,slot);
		                            EquipmentInfo info   = Singleton<EquipmentModel>.instance.GetEquipmentInfo(id);
		                            // Unknown equipment is shown as rarity 2. Rarity 2 gets the
		                            // rare label, 3 the legendary label, and any other value no
		                            // label.
		                            int           rarity = (info != null) ? (info.rarity) : (2);
		                            string        rareStr = string.Empty;
		                            if (rarity == 2)
		                            {
	                                			rareStr = "<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty) + "</color>";
		                            } 
		                            else if (rarity == 3)
		                            {
	                               				 rareStr = "<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>";
		                            }
		                            string rewardDesc = rareStr + "\n" + LocalizationModel.GetLocalizedString(GHTool.GetEnumString(id));
		                            rewards.Add(new RewardAnimationInfo(RewardAnimationType.Equipment, rewardDesc, GHTool.GetEnumString(id), null, rarity));
		                        }
		                    }
                			}

            			if (response.GetData().ContainsKey("helper_weapons"))
           			{
               		 		List<object> responseData = response.GetList("helper_weapons");
		               	if (responseData != null)
		               	{
		                    		foreach (var r in responseData)
		                    		{
		                        		HelperID helperID = HelperID.None;
		                        		// Entries that do not convert to a helper ID are skipped
		                        		// without a grant or animation entry.
		                        		if (GHTool.TryConvert(r, out helperID))
		                        		{
		                           			 Singleton<HelperModel>.instance.AddHelperWeapon(helperID);
		                            			string rewardDesc = LocalizationModel.GetLocalizedString("HELPERNAME_" + helperID);
		                            			rewards.Add(new RewardAnimationInfo(RewardAnimationType.HelperWeapon, rewardDesc, helperID.ToString(), null, 2));
		                        		}
		                    		}
		                	}
            			}

            			if (response.GetData().ContainsKey("pets"))
            			{
                			List<ServerResponse> responseList = response.GetServerResponseList("pets");
                			if (responseList != null)
		                	{
		                    		foreach (ServerResponse r in responseList)
		                    		{
		                       			PetID petID = r.GetValueOrDefault("id",   PetID.None);
		                       			int   petLv = r.GetValueOrDefault("level",         0);
		                       	        		Singleton<PetModel>.instance.AddPetLevel(petID, petLv);
		                       			string rewardDesc = LocalizationModel.GetLocalizedString("PET_NAME_" + petID);
		                        		rewardDesc = rewardDesc + " (" + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", petLv.ToString()) + ")";
					  		rewards.Add(new RewardAnimationInfo(RewardAnimationType.Pet, rewardDesc, petID.ToString(), null, 2));
		                    		}
		                	}
            			}

            			if (response.GetData().ContainsKey("monster_gold"))
            			{
                		// The reward is a count of monster base gold. Example: 5 with a base gold
                		// of 200 gives 1000, shown in short form and flown in when the animation
                		// runs.
                		double goldAmount = response.GetValueOrDefault<int>("monster_gold", 0) * 
                    		Singleton<MonsterModel>.instance.GetMonsterBaseGold();
                		string rewardDesc = GHTool.ShowDoubleInShortString(goldAmount, true) + " " + LocalizationModel.GetLocalizedString("GOLD");
                		rewards.Add(new RewardAnimationInfo(RewardAnimationType.Gold, rewardDesc, "goldReward",
		                    () =>
		                {
		                    CoinsQueue.FlyInGame(goldAmount, Vector3.zero, 10);
		                }, 2));
            			}

            			// Each perk key with a positive count adds that many credits and one
            			// animation entry; absent or zero keys are skipped.
            			if (response.ContainsKey("perks"))
            			{
                			ServerResponse perksParams = response.GetServerResponse("perks");
                			int value = perksParams.GetValueOrDefault("make_it_rain", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.MakeItRain, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_MakeItRain");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "MakeItRain",null, 2));
		                }
		                value = perksParams.GetValueOrDefault("make_it_rain_clan", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.ClanMakeItRain, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ClanMakeItRain");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "ClanMakeItRain",null, 2));
		                }
		                value = perksParams.GetValueOrDefault("doom", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.Doom, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_Doom");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "Doom",null, 2));
		                }
		                value = perksParams.GetValueOrDefault("mana_potion", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.ManaPotion, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ManaPotion");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "ManaPotion",null, 2));
		                }
		                value = perksParams.GetValueOrDefault("power_of_swipe", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.PowerOfSwipe, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_PowerOfSwipe");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "PowerOfSwipe",null, 2));
		                }
		                value = perksParams.GetValueOrDefault("double_damage", 0);
		                if (value > 0)
		                {
		                    Singleton<PerkModel>.instance.AddPerkCredit(PerkID.DoubleDamage, value);
		                    string rewardDesc = value + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_DoubleDamage");
				  rewards.Add(new RewardAnimationInfo(RewardAnimationType.Perk, rewardDesc, "DoubleDamage",null, 2));
		                }
            			}
				if (response.GetData().ContainsKey("skill_point"))
           			{
					int skillPoint = response.GetValueOrDefault<int>("skill_point", 0);
					string rewardDesc = skillPoint + " " + LocalizationModel.GetLocalizedString("SKILL_POINT");
					rewards.Add(new RewardAnimationInfo(RewardAnimationType.SkillPoint, rewardDesc, "skillPointReward",null, 2));
					Singleton<PlayerModel>.instance.AddSkillPoints(skillPoint);
           			}
            			// Diamonds are credited and logged only after the animation finishes; the
            			// flag picks whether analytics records the daily reward or the tournament
            			// as the source.
            			RewardAnimationController.instance.DoRewardAnimation(rewards, () =>
            			{
                			if (diamonds > 0)
                			{
			                Singleton<PlayerModel>.instance.AddDiamondsWithAnimation((diamonds), DiamondTransactionType.Server);
					if(isDailyReward)
					{
						Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamonds, GHTool.GetEnumString(DiamondSourceType.DailyReward), GHTool.GetEnumString(DiamondSourceType.DailyReward));
					} else {
		                    			Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamonds, GHTool.GetEnumString(DiamondSourceType.Tournament), GHTool.GetEnumString(DiamondSourceType.Tournament));
					}
                			}
            			}, 5);
		}

	}
	#endregion
	#region Tournament Status

	/// <summary>
	/// Skips the server fetch when the announced start already matches. On a failed fetch the old
	/// next tournament is kept, and the status is refreshed in every path.
	/// </summary>
	public void UpdateNextTournamentDate(DateTime nextTournamentDate) {
		if (nextTournament == null || nextTournament.startTime != nextTournamentDate) {
			ServerAPI.TournamentGetNext((result) => {
				if (result.IsSuccess) {
					nextTournament                   = new TournamentInfo();
					nextTournament.tournamentType    = result.GetValueOrDefault("tournament_type",TournamentType.None);
					nextTournament.startTime         = result.GetValueOrDefault("next_tournament", default(DateTime));
					nextTournament.endTime           = result.GetValueOrDefault("next_tournament_end", default(DateTime));
				}

				RefreshTournamentStatus();
			});
		}
		else {
			RefreshTournamentStatus();
		}
	}
	/// <summary>
	/// Public entry point to the private prize parser.
	/// </summary>
	public List<PrizeInfo> TEST_ParsePrizeInfoDoc(TournamentType tournamentType, int tournamentBracket)
	{
		return ParsePrizeInfoDoc(tournamentType,tournamentBracket);
	}

	private List<PrizeInfo> ParsePrizeInfoDoc(TournamentType _tournamentType, int tournamentBracket)
	{
		TournamentType tournamentType = TournamentType.Standard;
		string	cacheID = tournamentType+"_"+tournamentBracket;
		if(allPrizeInfos.ContainsKey(cacheID))
		{
			
			// An empty cached list means the doc had no rows for this bracket; fall back one
			// bracket at a time until bracket 1 (a bracket below 1 goes to bracket 1). If bracket 1
			// is also empty, its empty list is returned, so the recursion stops there.
			if(allPrizeInfos[cacheID].Count < 1) {
				if(tournamentBracket <= 1) {
					return tournamentBracket == 1 ? allPrizeInfos[cacheID] : ParsePrizeInfoDoc(tournamentType,1);
				} else {
					return ParsePrizeInfoDoc(tournamentType,tournamentBracket-1);
				}
			}
			return allPrizeInfos[cacheID];
		}
		// The empty list is registered before the scan, so a bracket with no matching rows stays
		// cached as empty and takes the fallback path above on later calls.
		allPrizeInfos[cacheID] = new List<PrizeInfo>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("PrizeInfoDoc");
		// Rows match by exact string: the type's enum string and the bracket's decimal text must
		// equal the cells.
		for (int i = 0; i < infoDoc.GetRowCount(); i++) {
			if(GHTool.GetEnumString(tournamentType) != infoDoc.GetCellString(i, "TournamentType")) continue;
			if(tournamentBracket.ToString() != infoDoc.GetCellString(i, "TournamentBracket")) continue;
			PrizeInfo prize = new PrizeInfo();
			prize.tournamentType       = tournamentType;
			prize.tournamentBracket    = tournamentBracket;
			int			prizeCount = 0;
			infoDoc.TryGetCell<int>(i, "StartRank",    out prize.startRank,    false);
			infoDoc.TryGetCell<int>(i, "EndRank",    out prize.endRank   ,false);


			// Each prize kind that is present fills the next free slot in prize.prizes, in this
			// order: diamonds, equipment, weapon, premium weapon, pet, perks. The Diamonds
			// variable is reused as the count for the later numeric cells.
			int Diamonds = 0;
			infoDoc.TryGetCell<int>(i, "Diamonds",    out Diamonds, false);
			if(Diamonds > 0) {
				prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=0> "+Diamonds+" " +LocalizationModel.GetLocalizedString("DIAMONDS");
				prizeCount += 1;
			}

			// The cell is wrapped in brackets to parse as a JSON list. Example: "2,2,2" gives
			// [2,2,2], so the count is 3 and the first value 2 picks the rare-equipment label,
			// producing "3 RARE_EQUIPMENT" text. A first value outside 1 to 3 leaves only the
			// sprite.
			string EquipmentInfo =  "["+infoDoc.GetCellString(i, "Equipment")+"]";
            
			List<int> EquipmentInfoList = GHTool.ParseJsonToList<int>(EquipmentInfo);
			if(EquipmentInfoList.Count > 0) {
				prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=7> ";
				// This count is what CollectReward uses to pick how many backpack items to free.
				prize.equipmentCount = EquipmentInfoList.Count;
				if(EquipmentInfoList[0] == 1) {
					prize.prizes[prizeCount]    += EquipmentInfoList.Count+" "+LocalizationModel.GetLocalizedString("EQUIPMENT");
				}
				if(EquipmentInfoList[0] == 2) {
					prize.prizes[prizeCount]    += EquipmentInfoList.Count+" "+LocalizationModel.GetLocalizedString("RARE_EQUIPMENT");
				}
				if(EquipmentInfoList[0] == 3) {
					prize.prizes[prizeCount]    += EquipmentInfoList.Count+" "+LocalizationModel.GetLocalizedString("LEGENDARY_EQUIPMENT");
				}
				prizeCount += 1;
			}

			Diamonds = 0;
			infoDoc.TryGetCell<int>(i, "Weapon",    out Diamonds, false);
			if(Diamonds > 0) {
				prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=12> "+Diamonds+" " +LocalizationModel.GetLocalizedString("WEAPON_UPGRADE");
				prizeCount += 1;
			}
			Diamonds = 0;
			infoDoc.TryGetCell<int>(i, "PremiumWeapon",    out Diamonds, false);
			if(Diamonds > 0) {
				prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=13> "+Diamonds+" " +LocalizationModel.GetLocalizedString("PREMIUM_WEAPON_UPGRADE");
				prizeCount += 1;
			}
			EquipmentInfo =  "["+infoDoc.GetCellString(i, "Pet")+"]";
			EquipmentInfoList = GHTool.ParseJsonToList<int>(EquipmentInfo);
			if(EquipmentInfoList.Count > 0) {
				// The first value decides the egg label for the whole list: 10 or more shows
				// golden eggs, otherwise plain eggs. Example: "10,10" shows 2 golden eggs.
				if(EquipmentInfoList[0] >= 10) {
					prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=4> "+EquipmentInfoList.Count+" "+LocalizationModel.GetLocalizedString("GOLDEN_EGG");
				} else {
					prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=10> "+EquipmentInfoList.Count+" "+LocalizationModel.GetLocalizedString("EGG");
				}
				prizeCount += 1;
			}
			Diamonds = 0;
			infoDoc.TryGetCell<int>(i, "Perk",    out Diamonds, false);
			if(Diamonds > 0) {
				prize.prizes[prizeCount]     =    "<sprite=\"textSprites\" index=15> "+Diamonds+" " +LocalizationModel.GetLocalizedString("PERKS");
				prizeCount += 1;
			}
			allPrizeInfos[cacheID].Add(prize);
		}
		return allPrizeInfos[cacheID];
	}

	/// <summary>
	/// Returns the first prize whose inclusive rank range holds the rank, or null. A rank of 0 (not
	/// ranked) matches only a row starting at 0 or below.
	/// </summary>
	public PrizeInfo GetTournamentPrize(int rank)
	{
		List<PrizeInfo> prizeInfos = GetAllTournamentPrizes();
		if(prizeInfos != null)
		{
			for(int i=0;i<prizeInfos.Count;i++)
			{
				PrizeInfo prizeInfo = prizeInfos[i];
				if(rank >= prizeInfo.startRank && rank<= prizeInfo.endRank)
				{
					return prizeInfo;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Before joining, the bracket comes from the player's highest stage; after joining, it is the
	/// bracket stored on the tournament. With no tournament, an empty list is returned.
	/// </summary>
	public List<PrizeInfo> GetAllTournamentPrizes() {
		TournamentInfo tournamentInfo = null; 
		int bracket = 1;
		if(tournamentStatus == TournamentStatus.Available ||  tournamentStatus== TournamentStatus.None)
		{
			tournamentInfo = TournamentModel.instance.nextTournament;
			bracket        = GetTournamentBracket();

		} else {
			tournamentInfo =  TournamentModel.instance.currentTournament;
			if (tournamentInfo != null)
				bracket    = tournamentInfo.tournamentBracket;
		}
		if (tournamentInfo != null)
		{
			return ParsePrizeInfoDoc(tournamentInfo.tournamentType,bracket); 
		}
		return new List<PrizeInfo>();
	}
	/// <summary>
	/// Forces the next prize lookup to re-read the doc with current translations.
	/// </summary>
	private void ClearPrizeInfoCache() {
		allPrizeInfos.Clear();
	}
	#endregion
}
