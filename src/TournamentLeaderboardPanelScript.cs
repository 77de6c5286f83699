/*
 * Shows the current tournament's leaderboard, status, timers and prize tiers, and destroys the
 * panel when no tournament is current. RefreshPanel localizes labels and toggles widgets by
 * TournamentStatus, then calls LoadLeaderboard. LoadLeaderboard renders cached server data through
 * LoadData, or blanks the rows, and calls SyncLeaderboard when the cache is missing, stale or
 * behind the player's progress. SyncLeaderboard stores the reply on the TournamentInfo and calls
 * RefreshPanel again, so the second pass renders from that cache. The static lastSyncedProgress is
 * shared by every instance of the panel.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;

/** Leaderboard panel specifically for displaying tournament-related information. Subclass of PanelScript*/
/** VERY similar to the Clan Leaderboard, however we are showing a different data set, and using the TimeLeft display. */
public class TournamentLeaderboardPanelScript : PanelScript {
	
	#region === UI Text ===
	
	public TextMeshPro statusText;
	public TextMeshPro timerText;
	public TextMeshPro lastUpdatedText;
	public TextMeshPro endDescription;
	public TextMeshPro rankLabel;
	public TextMeshPro nameLabel;
	public TextMeshPro stageLabel;
	
	
	#endregion // === UI Text===
	
	#region === UI Object References ===
	
	
	// The list of member positions.
	public TournamentLeaderboardPosition[] positionItems;
	// The divider shown between player positions.
	public GameObject divider;
	// The row highlight behind the local player row.
	public GameObject highlight;
	
	/// <summary>
	/// current and next show the tier for the player's rank and the tier above it, and end shows
	/// the prize for the final rank.
	/// </summary>
	public TournamentRewardItem currentRewardItem;
	public TournamentRewardItem nextRewardItem;
	public TournamentRewardItem endRewardItem;
	public TextMeshPro loadingText;
	
	/// <summary>
	/// RefreshPanel turns activePrizes on only while Active, and endPrizes on only once an ended
	/// tournament is no longer open.
	/// </summary>
	public GameObject activePrizes;
	public GameObject endPrizes;
	
	public tk2dUIItem allPrizesButton;
	public tk2dUIItem infoButton;
	public TextMeshPro allPrizesText;
	
	#endregion // === UI Object References ===
	
	// Keep track of the last synced progress, to know when to refresh the leaderboard.
	private static int lastSyncedProgress = 0;

	/** Setup initial state. */
	protected override void Awake() {
		base.Awake();
		
		// Register to listen for tournament stage transitions.
		TournamentModel.instance.onStatusUpdate += TournamentStatusUpdateHandler;
		// These handlers are removed again in OnDestroy.
		allPrizesButton.OnClick += AllPrizeButtonHandler;
		infoButton.OnClick += InfoButtonHandler;
		
		// With no current tournament there is nothing to show, so the panel removes itself before
		// doing any layout.
		if (TournamentModel.instance.currentTournament == null) {
			DestroyPanel();
		}
	}

	/** Clean up. */
	protected override void OnDestroy() {
		base.OnDestroy();
		// Stop listening for tournament stage transitions.
		TournamentModel.instance.onStatusUpdate -= TournamentStatusUpdateHandler;
		// TournamentModel.instance outlives the panel, so the handler is detached here to stop
		// status broadcasts from reaching a destroyed panel.
		allPrizesButton.OnClick -= AllPrizeButtonHandler;
		infoButton.OnClick -= InfoButtonHandler;
	}
	
	private void Start () {
		RefreshPanel();
		
		// Both timers fire at once (delay 0) and then every 1 and 60 seconds. They are found by
		// method name, so renaming UpdateTimer or UpdateLastSyncTime silently stops them.
		InvokeRepeating("UpdateTimer", 0, 1);
		InvokeRepeating("UpdateLastSyncTime", 0, 60);
	}
	
	public override void UpdateLanguage(Language language) {
		base.UpdateLanguage(language);
		// A full refresh re-localizes every label and font for the new language.
		RefreshPanel();
	}
	
	private void UpdateTimer() {
		TimeSpan timeLeft = TournamentModel.instance.GetRemainingActiveTime();
		// Zero or negative remaining time, as after the end, blanks the timer instead of showing a
		// negative span.
		if (timeLeft > TimeSpan.Zero) {
			timerText.text = LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE").ReplaceStringInString("{0}", GHTool.ShowTimeSpan(timeLeft));
		}
		else {
			timerText.text = string.Empty;
		}
	}
	
	private void UpdateLastSyncTime() {
		string lastUpdatedString = string.Empty;
		TournamentInfo currentTournament = TournamentModel.instance.currentTournament;
		DateTime lastUpdated = currentTournament != null ? currentTournament.cachedTournamentDataTimestamp : DateTime.MinValue;
		// DateTime.MinValue means the leaderboard was never synced (or the tournament is gone), so
		// nothing is shown.
		if (lastUpdated > DateTime.MinValue && TournamentModel.instance.tournamentStatus == TournamentStatus.Active) {
			lastUpdatedString = LocalizationModel.GetLocalizedString("LAST_UPDATED") + " ";
			TimeSpan lastSync = GHTime.currentTimeUTC - lastUpdated;
			// For example, 30 seconds shows "< 1" minutes and 45 minutes shows 45. At 100 minutes,
			// TotalHours is about 1.67 and rounds to 2 hours. At 59.6 minutes the minute branch
			// still runs and rounds to 60.
			if (lastSync.TotalMinutes < 1) {
				lastUpdatedString += "< 1 " + LocalizationModel.GetLocalizedString("MINS_AGO");
			}
			else if (lastSync.TotalHours < 1) {
				lastUpdatedString += Mathf.RoundToInt((float)lastSync.TotalMinutes) + " " + LocalizationModel.GetLocalizedString("MINS_AGO");
			}
			else {
				lastUpdatedString += Mathf.RoundToInt((float)lastSync.TotalHours) + " " + LocalizationModel.GetLocalizedString("HRS_AGO");
			}
		}
		
		lastUpdatedText.text = lastUpdatedString;
	}
	
	
	private void InfoButtonHandler() {
		AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		
		// Opens an alert with the localized tournament help text.
		PanelModel.instance.CreateAlertPanel("HELP", "TOURNAMENT_HELP");
	}
	
	private void AllPrizeButtonHandler() {
		AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		
		// The panel hides itself while the all-rewards panel is up, and the callback passed to it
		// reactivates this panel.
		gameObject.SetActive(false);
		PanelModel.instance.CreateTournamentAllRewardsPanel(
			delegate(PanelScript ps) {
				gameObject.SetActive(true);
			}
		);
	}
	
	#region === TournamentModel Callbacks ===
	
	/** Listens for the TournamentModel to broadcast a change of the tournament status. */
	private void TournamentStatusUpdateHandler(TournamentStatus newStatus) {
		// Any status change rebuilds the panel, which switches between the active and ended
		// layouts.
		RefreshPanel();
	}
	
	#endregion // === TournamentModel Callbacks ===
	
	#region === UI Methods ===
	private void RefreshPanel() {
		// Update panel contents.
		TournamentInfo currentTournament = TournamentModel.instance.currentTournament;
		if (currentTournament == null) {
			DestroyPanel();
			return;
		}
		
		Language language = LocalizationModel.currentLanguage;
		LocalizationModel.instance.SetFontAndText(title, language, "TOURNAMENT");
		LocalizationModel.instance.SetFontAndText(rankLabel, language, "RANK");
		LocalizationModel.instance.SetFontAndText(nameLabel, language, "NAME");
		LocalizationModel.instance.SetFontAndText(stageLabel, language, "STAGE");
		LocalizationModel.instance.SetFontAndText(loadingText, language, "TOURNAMENT_WAIT_RESULT");
		
		LocalizationModel.instance.SetFontAndText(yesButtonText, language, "COLLECT_PRIZE");
		LocalizationModel.instance.SetFontAndText(noButtonText, language, "RETIRE");
		LocalizationModel.instance.SetFontAndText(allPrizesText, language, "VIEW_ALL_PRIZES");
		
		LocalizationModel.instance.SetFont(timerText, language);
		LocalizationModel.instance.SetFont(lastUpdatedText, language);
		LocalizationModel.instance.SetFont(endDescription, language);
		
		// The rules block has a heading in orange, bold and larger size, followed by the rules
		// text in white at a smaller size, using TextMeshPro rich-text tags.
		LocalizationModel.instance.SetFontAndText(description, language, "<#ffa030><size=4.0><b>" + LocalizationModel.GetLocalizedString("TOURNAMENT_RULES") + "</b>\n<size=3.2><#FFFFFF>" + TournamentModel.instance.GetTournamentRules());
			
		TournamentStatus tournamentStatus = TournamentModel.instance.tournamentStatus;
		// An Active tournament shows the rules, the current and next prizes, and the retire
		// button. A status that is neither Active nor Ended leaves the widgets as they are.
		if (tournamentStatus == TournamentStatus.Active) {
			LocalizationModel.instance.SetFontAndText(statusText, language, "TOURNAMENT_ACTIVE");
			
			description.gameObject.SetActive(true);
			endDescription.gameObject.SetActive(false);
			
			activePrizes.SetActive(true);
			endPrizes.SetActive(false);
			
			yesButton.gameObject.SetActive(false);
			noButton.gameObject.SetActive(true);
			
			loadingText.gameObject.SetActive(false);
		}
		else if (tournamentStatus == TournamentStatus.Ended) {
			LocalizationModel.instance.SetFontAndText(statusText, language, "TOURNAMENT_ENDED");
			
			// An ended tournament is treated as still open unless the cached data says otherwise.
			// Only the waiting text shows then, and LoadLeaderboard keeps polling for the results.
			bool tournamentOpen = GHTool.GetValueOrDefault<bool>("tournament_open", currentTournament.cachedTournamentData, true);
			if (tournamentOpen) {
				description.gameObject.SetActive(true);
				endDescription.gameObject.SetActive(false);
			
				activePrizes.SetActive(false);
				endPrizes.SetActive(false);
				
				yesButton.gameObject.SetActive(false);
				noButton.gameObject.SetActive(false);
				
				loadingText.gameObject.SetActive(true);
			}
			else {
				try {
				
					// Indexing "player_self" throws if the key is absent. The catch below reports
					// it, and the end layout is still shown. A missing rank reads as 0.
					int playerRank = GHTool.GetValueOrDefault<int>("rank", currentTournament.cachedTournamentData["player_self"] as Dictionary<string, object>, 0);
					
					string rankDescription = LocalizationModel.GetLocalizedString("TOURNAMENT_RESULT_DESC");
					rankDescription = rankDescription.ReplaceStringInString("{0}", "<#54B2E4>" + playerRank + "</color>");
					LocalizationModel.instance.SetFontAndText(endDescription, LocalizationModel.currentLanguage, rankDescription);
					
					string rankName = LocalizationModel.GetLocalizedString("PRIZE_END_RANK").ReplaceStringInString("{0}", playerRank.ToString());
					// With no prize tier for the rank, all end reward texts are blanked.
					PrizeInfo prize = TournamentModel.instance.GetTournamentPrize(playerRank);
					if (prize != null) {
						endRewardItem.SetTexts("REWARD", rankName, prize.prizes[0], prize.prizes[1], prize.prizes[2]);
					}
					else {
						endRewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					}
				}
				catch (Exception e) {
					PanelModel.instance.CreateAlertPanel("ERROR", e.StackTrace);
				}
				
				description.gameObject.SetActive(false);
				endDescription.gameObject.SetActive(true);
				
				activePrizes.SetActive(false);
				endPrizes.SetActive(true);
				
				// Once results are in, the only action offered is collecting the prize. Retiring
				// is hidden.
				yesButton.gameObject.SetActive(true);
				noButton.gameObject.SetActive(false);
				
				loadingText.gameObject.SetActive(false);
			}
		}
			
		// LoadLeaderboard runs after every layout pass, whatever the status.
		LoadLeaderboard();
	}
	
	
	/** Clear the current UI and then refresh the tournament values. */
	private void LoadLeaderboard() {
		TournamentInfo currentTournament = TournamentModel.instance.currentTournament;
		if (currentTournament == null) {
			// Tournament we loaded is not valid, close this panel.
			DestroyPanel();
			return;
		}
		
		// If player's data is downloaded before, load from memory so it's faster.
		if (currentTournament.cachedTournamentData != null) {
			// Cached data renders at once. Without it, the rows and prizes are blanked until
			// SyncLeaderboard's reply triggers another refresh.
			LoadData(currentTournament.cachedTournamentData);
		}
		else {
			ClearLeaderboard();
			RefreshPrizes();
		}
		
		bool tournamentOpen = GHTool.GetValueOrDefault<bool>("tournament_open", currentTournament.cachedTournamentData, true);
		// The cache is considered stale after 30 seconds in test mode, or 5 minutes otherwise.
		TimeSpan refreshInterval = GameModel.isTestMode ? TimeSpan.FromSeconds(30) : TimeSpan.FromMinutes(5);
		
		// Dropping any pending scheduled call keeps repeated refreshes from stacking several
		// polling timers.
		CancelInvoke("LoadLeaderboard");
		// Tournament ended, but we haven't gotten the prizes. Keep refreshing until the prize is updated.
		if (tournamentOpen && TournamentModel.instance.tournamentStatus == TournamentStatus.Ended) {
			// While an ended tournament is still open, the staleness window shrinks to one minute,
			// and LoadLeaderboard re-schedules itself every 30 seconds until the results arrive.
			refreshInterval = TimeSpan.FromMinutes(1);
			Invoke("LoadLeaderboard", 30);
		}
		
		// A sync happens when there is no cache, or when the tournament is open and either the
		// cache is older than refreshInterval or the player's stage changed since the last sync.
		// For example, at 4 minutes old with progress unchanged, nothing is fetched, but moving
		// from stage 12 to 13 forces a fetch. A closed tournament with cached data is never
		// fetched again here.
		if (currentTournament.cachedTournamentData == null
			|| (tournamentOpen && (GHTime.currentTimeUTC - currentTournament.cachedTournamentDataTimestamp >= refreshInterval || lastSyncedProgress != currentTournament.progress))) {
			SyncLeaderboard();
		}
	}
	
	/** Attempt to parse the received data from the server and update our arrays. */
	private void LoadData(Dictionary<string, object> data)
	{
		try {
			// Load leaderboard values.
			Dictionary<string, object> playerAbove = data["player_above"] as Dictionary<string, object>;
			Dictionary<string, object> playerBelow = data["player_below"] as Dictionary<string, object>;
			Dictionary<string, object> self = data["player_self"] as Dictionary<string, object>;
			List<object> topPlayers = data["top_players"] as List<object>;
			
			// The nine rows map one to one onto positionItems slots 0 to 8.
			List<Dictionary<string, object>> fullData = new List<Dictionary<string, object>>(9);
			string playerCode = GHTool.GetValueOrDefault<string>("player_code", self, "none");
			// A missing own rank reads as 0, which is <= every listed rank, so the player is then
			// placed first.
			int rank = GHTool.GetValueOrDefault<int>("rank", self, 0);
			int rankMembersIndex = -1;
			
			// The local player is inserted before the first top player whose rank is >= their own.
			// Entries with the same player_code are skipped so the player appears once. For
			// example, with ranks 1 to 10 listed and own rank 3, self lands at index 2, and the
			// listed rank-3 copy of self is dropped.
			for (int i = 0; i < topPlayers.Count; ++i) {
				Dictionary<string, object> member = topPlayers[i] as Dictionary<string, object>;
				if (member != null) {
					// Get the position where the local player insert into the array
					if (rankMembersIndex < 0 && rank <= GHTool.GetValueOrDefault<int>("rank", member, 0)) {
						rankMembersIndex = fullData.Count;
						fullData.Add(self);
					}
					// Duplicate player.
					if (playerCode != GHTool.GetValueOrDefault<string>("player_code", member, null)) {
						fullData.Add(member);
					}
				}	
			}
			// Local player not among the shown top players, show the players around the local player.
			if (rankMembersIndex < 0 || rankMembersIndex > 8) {
				List<Dictionary<string, object>> newData = new List<Dictionary<string, object>>();
				for (int i = 0; i < 5; ++i) {
					if (i < fullData.Count) {
						newData.Add(fullData[i]);
					}
					else {
						newData.Add(null);
					}
				}
				
				newData.Add(null);
				newData.Add(playerAbove);
				newData.Add(self);
				newData.Add(playerBelow);
				
				fullData = newData;
				rankMembersIndex = 7;
				
				// Show divider.
				divider.SetActive(true);
			}
			else {
				// Hide divider.
				divider.SetActive(false);
			}
			
			// Rows beyond the list or holding null are cleared. Entries beyond nine are not shown.
			for (int i = 0; i < 9; ++i) {
				if (i < fullData.Count && fullData[i] != null) {
					positionItems[i].Init(new ClanMember(fullData[i]));
				}
				else {
					positionItems[i].Clear();
				}
			}
			
			// Only the y coordinate changes, moving the highlight onto the local player's row.
			Vector3 pos = highlight.transform.position;
			pos.y = positionItems[rankMembersIndex].transform.position.y;
			highlight.transform.position = pos;
			
			// Show prize reward.
			RefreshPrizes(rank);
			
		}
		catch (Exception e) {
			// Any parse failure shows the stack trace in an alert. Rows set before the failure
			// stay as they are.
			PanelModel.instance.CreateAlertPanel("ERROR", e.StackTrace);
		}
	}
	

	/** Get the leaderboard from the server and refresh display. */
	private void SyncLeaderboard() {
		// The reply arrives later, so the panel may be gone by then.
		TournamentModel.instance.GetTournamentLeaderboard(delegate(Dictionary<string, object> result) {
			TournamentInfo currentTournament = TournamentModel.instance.currentTournament;
			if (currentTournament != null) {
				currentTournament.cachedTournamentData = result;
				currentTournament.cachedTournamentDataTimestamp = GHTime.currentTimeUTC;
				// Recording the progress at sync time lets LoadLeaderboard detect a stage change
				// and fetch again.
				lastSyncedProgress = (int)currentTournament.progress;
			}
			// A panel closed before the reply keeps the data cached for the next one and is not refreshed.
			if (this == null)
				return;
			
			// Refresh the panel. These will all be bypassed since we just set the cached data.
			RefreshPanel();
			// Refreshes the "last updated" label immediately instead of waiting up to 60 seconds
			// for its timer.
			UpdateLastSyncTime();
		});
	}

	/** Set all the positionItems to unset values. */
	private void ClearLeaderboard()
	{
		// Every one of the nine rows is reset.
		for (int i = 0; i < 9; ++i) {
			positionItems[i].Clear();
		}
	}
	
	private void RefreshPrizes(int rank = 0) {
		// A rank of 0 or below means there is no ranking data, so both prize displays are blanked.
		if (rank <= 0) {
			currentRewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			nextRewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			return;
		}
	
		// The first tier whose inclusive range holds the rank wins, and the tier just before it in
		// the list is shown as the next prize. The list is therefore read as best ranks first. For
		// example, with tiers [1-1], [2-3] and [4-10], rank 5 gives current 4-10 and next 2-3.
		// Rank 1 gives no next prize.
		List<PrizeInfo> prizes = TournamentModel.instance.GetAllTournamentPrizes();
		if (prizes != null) {
			PrizeInfo currentPrize = null;
			PrizeInfo nextPrize = null;
			
			for (int i = 0; i < prizes.Count; ++i) {
				PrizeInfo prize = prizes[i];
				if (rank >= prize.startRank && rank <= prize.endRank) {
					currentPrize = prize;
					
					if (i > 0) {
						nextPrize = prizes[i-1];
					}
					break;
				}
			}
			
			if (currentPrize != null) {
				string rankName = string.Empty;
				// A single-rank tier reads "RANK 1", and a range reads "RANK 4 - 10".
				if (currentPrize.startRank == currentPrize.endRank) {
					rankName = LocalizationModel.GetLocalizedString("RANK") + " " + currentPrize.startRank;
				}
				else {
					rankName = LocalizationModel.GetLocalizedString("RANK") + " " + currentPrize.startRank + " - " + currentPrize.endRank;
				}
				currentRewardItem.SetTexts("CURRENT_PRIZE", rankName, currentPrize.prizes[0], currentPrize.prizes[1], currentPrize.prizes[2]);
			}
			else {
				// A rank outside every tier blanks the current prize, and the next prize stays
				// blank too.
				currentRewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			
			if (nextPrize != null) {
				string rankName = string.Empty;
				if (nextPrize.startRank == nextPrize.endRank) {
					rankName = LocalizationModel.GetLocalizedString("RANK") + " " + nextPrize.startRank;
				}
				else {
					rankName = LocalizationModel.GetLocalizedString("RANK") + " " + nextPrize.startRank + " - " + nextPrize.endRank;
				}
				
				nextRewardItem.SetTexts("NEXT_PRIZE", rankName, nextPrize.prizes[0], nextPrize.prizes[1], nextPrize.prizes[2]);
			}
			else {
				nextRewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
	}
	
	protected override void YesButtonHandler() {
		base.YesButtonHandler();
		
		// The panel closes only when CollectReward invokes its callback.
		TournamentModel.instance.CollectReward(delegate() {
			DestroyPanel();	
		});
	}
	
	protected override void NoButtonHandler() {
		base.NoButtonHandler();
		
		// Retiring happens only if the confirmation callback runs, and the panel then closes.
		PanelModel.instance.CreateConfirmationPanel("TOURNAMENT", "RETIRE_WARNING", delegate(PanelScript ps) {
			TournamentModel.instance.RetireCurrentTournament();
			DestroyPanel();
		});
	}
	
	#endregion // === UI Methods ==
}
