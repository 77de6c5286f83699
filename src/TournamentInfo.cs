using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

/** Represents information about a tournament created by the server and sent to us. */
public class TournamentInfo {
	/// <summary>
	/// Obscured types keep the value encrypted in memory to resist editing; they start at stage 1.
	/// </summary>
	public ObscuredInt progress = 1;			// The player's current stage in the tournament.
	public ObscuredInt progressReported = 1;	// The lastest stage reported to the server.
	public TournamentType tournamentType;		// The type of tournament.
	public string tournamentID = string.Empty;	// The ID of this tournament.
	
	public DateTime startTime = DateTime.MinValue;	// The startTime of the tournament.
	public DateTime endTime = DateTime.MinValue;	// The endTime of the tournament.
	
	// Cache for leaderboard data and timestamp of last update
	public Dictionary<string, object> cachedTournamentData;
	/// <summary>
	/// DateTime.MinValue marks a cache that has never been filled.
	/// </summary>
	public DateTime cachedTournamentDataTimestamp = DateTime.MinValue;
	
	public ObscuredInt tournamentBracket = 1;
	
	/** Return the amount of time left in this tournament. */
	public TimeSpan timeLeft {
		get {
			// Negative after the tournament ends.
			return endTime - GHTime.currentTimeUTC;
		}
	}
	
	/** Return the amount of time spend by player in this tournament. */
	public TimeSpan timeElapsed {
		get {
			return GHTime.currentTimeUTC - startTime;
		}
	}
	
	public override string ToString() {
		// Two slots are always filled with null and print as empty.
		return string.Format("[TournamentInfo: {0} / {1} / {2} / {3} / {4} / {5} / {6} / {7} / {8}]", tournamentType, tournamentID, null, progress, progressReported, startTime, endTime, null, timeLeft);
	}
}
