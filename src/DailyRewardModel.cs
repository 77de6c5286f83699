/*
 * Holds daily-reward progress, namely the date and day count of the last collection, plus the
 * reward table per day, and derives today's collection state from them. Awake builds the table
 * from the DailyRewardsInfo sheet. The progress fields are saved locally and can be overwritten
 * from server data, but are never written to it. GetCollected compares calendar dates in UTC, and
 * the button and panel choose what to show from its result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum DailyRewardState
{
	ERROR, 
	CAN_COLLECT_TODAY, 
	COLLECTED_TODAY, 
	MISSED_COLLECT_RESET
}

public struct DailyRewardInfo
{
	public DailyRewardPrizeType type;
	public int amount;
	public int dayNumber;

	public override string ToString() { return "Day Number: " + dayNumber + " | Type: " + type + " | Amount: " + amount ; }
}

public class DailyRewardModel : Singleton<DailyRewardModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
	[HideInInspector]
	public int NUMBER_OF_DAYS;
	/// <summary>
	/// DateTime.MinValue when nothing is saved.
	/// </summary>
	public System.DateTime 	dailyRewardDateLastCollected;
	public int dailyRewardDayNumberLastCollected;

	public Dictionary<int, DailyRewardInfo> allDailyRewardInfo;

	void Awake()
	{
		GetInfo();
		// Assigned after GetInfo, replacing any value set on the field.
		NUMBER_OF_DAYS = 14;
	}

	#region SAVE AND LOAD

	public void SaveToSaveDict( SaveDict<ISavableGlobal> writeToThis )
	{
		writeToThis[ "dailyRewardDayNumberLastCollected" ] = dailyRewardDayNumberLastCollected;
		writeToThis[ "dailyRewardDateLastCollected" ] = dailyRewardDateLastCollected;
	}

	public void LoadFromSaveDict( SaveDict<ISavableGlobal> readFromThis )
	{
		dailyRewardDayNumberLastCollected = readFromThis.GetValueOrDefault<int>( "dailyRewardDayNumberLastCollected", 0 );
		// A fresh save gives 0 and MinValue, which GetCollected reports as MISSED_COLLECT_RESET.
		dailyRewardDateLastCollected = readFromThis.GetValueOrDefault<DateTime>( "dailyRewardDateLastCollected", DateTime.MinValue );
	}

	public void SaveToServer( Dictionary<string, object> saveDict )
	{
		//NOTE: There is no reason to save this to the server
	}

	public void LoadFromServer( Dictionary<string, object> saveDict )
	{
		// The current field values are passed as the fallback argument.
		dailyRewardDayNumberLastCollected = GHTool.GetValueOrDefault<int>( "reward_num_days", saveDict, dailyRewardDayNumberLastCollected );
        dailyRewardDateLastCollected = GHTool.GetValueOrDefault<DateTime>( "reward_last_collect", saveDict, dailyRewardDateLastCollected );
	}

	public void SyncToServer( Dictionary<string, object> saveDict )
	{
		//NOTE: This is only set by the server. And should NOT be synced.
	}

	#endregion

	public void GetInfo()
	{
		// Rebuilt from scratch on each call.
		allDailyRewardInfo = new Dictionary<int, DailyRewardInfo> ();
		InfoDoc doc = InfoDocs.GetInfoDoc ( "DailyRewardsInfo");
		if (doc != null) {
			for (int i = 0; i < doc.GetRowCount (); i++) {
				int day = -1;
				// Rows without a readable Day, or with Day -1, are skipped; a repeated Day makes
				// Dictionary.Add throw ArgumentException.
				if (doc.TryGetCell<int> (i, "Day", out  day , false )) {
					if (day == -1) {
						//Nothing here
						continue;
					}

					DailyRewardPrizeType rewardType;
					// These results are unchecked, so a row with Day but no RewardType or Count
					// still gets an entry with whatever the out values hold.
					doc.TryGetCell<DailyRewardPrizeType> (i, "RewardType", out  rewardType , false );
					int amount;
					doc.TryGetCell<int> (i, "Count", out amount , false );

					DailyRewardInfo info = new DailyRewardInfo ();
					info.dayNumber = day;
					info.type = rewardType;
					info.amount = amount;

					allDailyRewardInfo.Add(day, info);
				}
			}
		}
	}

	public DailyRewardState GetCollected()
	{
		// Only date parts are compared: last collected on the 5th and now the 5th gives
		// COLLECTED_TODAY, the 6th CAN_COLLECT_TODAY, the 8th MISSED_COLLECT_RESET; ERROR remains
		// only when the stored date is after today.
		if ( Singleton<DailyRewardModel>.instance.dailyRewardDateLastCollected.Date == GHTime.currentTimeUTC.Date )
		{
			return DailyRewardState.COLLECTED_TODAY;	
		}
		else if ( Singleton<DailyRewardModel>.instance.dailyRewardDateLastCollected.Date.AddDays( 1 ) == GHTime.currentTimeUTC.Date)
		{
			return DailyRewardState.CAN_COLLECT_TODAY;

		} else if ( Singleton<DailyRewardModel>.instance.dailyRewardDateLastCollected.Date.AddDays( 1 ) < GHTime.currentTimeUTC.Date)
		{
			return DailyRewardState.MISSED_COLLECT_RESET;
		}

		return DailyRewardState.ERROR;
	}
}
