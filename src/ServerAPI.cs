using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Calls to the game's server. Each call POSTs a JSON object to GHConst.SERVER_URL + "/" + the
/// endpoint name: the call's own arguments plus who is asking ("device_id", "ad_id", "user_id",
/// "user_token", "api_version", "app_version", "platform"). The reply (see ServerResponse) is
/// handed to the callback a frame or more later, from a coroutine on a hidden object that outlives
/// scene loads; the sender given with a call comes back as the response's Sender.
/// Dates go to and come from the server as ISO 8601 UTC text.
/// </summary>
public static class ServerAPI
{
	private class RequestRunner : MonoBehaviour
	{
	}

	private static RequestRunner runner;
	private static string advertisingID = string.Empty;
	private static string userID = string.Empty;
	private static string userToken = string.Empty;

	public static void Init(string advertisingID, string userID, string userToken)
	{
		ServerAPI.advertisingID = advertisingID ?? string.Empty;
		ServerAPI.userID = userID ?? string.Empty;
		ServerAPI.userToken = userToken ?? string.Empty;
	}

	public static void Request(string endpoint, Dictionary<string, object> args, Action<ServerResponse> callback, object sender = null)
	{
		Dictionary<string, object> body = args != null ? new Dictionary<string, object>(args) : new Dictionary<string, object>();
		body["device_id"] = GHPlugin.GetAndroidID() ?? string.Empty;
		body["ad_id"] = advertisingID;
		body["user_id"] = userID;
		body["user_token"] = userToken;
		body["api_version"] = GHConst.SERVER_API_VERSION;
		body["app_version"] = GameModel.appVersion;
		body["platform"] = GameModel.deviceType.ToString();

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		WWW www = new WWW(GHConst.SERVER_URL + "/" + endpoint, Encoding.UTF8.GetBytes(Json.Serialize(body)), headers);

		if (runner == null)
		{
			GameObject go = new GameObject("ServerAPI");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<RequestRunner>();
		}
		runner.StartCoroutine(WaitForReply(www, callback, sender));
	}

	private static IEnumerator WaitForReply(WWW www, Action<ServerResponse> callback, object sender)
	{
		while (!www.isDone)
			yield return null;
		ServerResponse response = new ServerResponse(www.error == null ? www.text : null, www.error, sender);
		www.Dispose();
		if (callback != null)
			callback(response);
	}

	private static Dictionary<string, object> Args(params object[] keysAndValues)
	{
		Dictionary<string, object> args = new Dictionary<string, object>();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			args[(string)keysAndValues[i]] = keysAndValues[i + 1];
		return args;
	}

	#region Endpoints

	/// <summary>
	/// Answers data {"server_time": date}.
	/// </summary>
	public static void ServerTime(Action<ServerResponse> callback, object sender = null)
	{
		Request("server_time", null, callback, sender);
	}

	/// <summary>
	/// Sends {"docs": {name: MD5 hex of the local text, "" when none}}; answers data
	/// {"docs": {name: CSV text}} for the docs that differ on the server.
	/// </summary>
	public static void GetInfoDocs(Dictionary<string, object> docHashes, Action<ServerResponse> callback, object sender = null)
	{
		Request("info_docs", Args("docs", docHashes), callback, sender);
	}

	public static void UploadSave(string reason, string saveData, Action<ServerResponse> callback, object sender = null)
	{
		Request("upload_save", Args("reason", reason, "save", saveData), callback, sender);
	}

	/// <summary>
	/// Signs the player in with the account service and registers the player; answers data
	/// {"player_code": the player's code}.
	/// </summary>
	public static void RegisterPlayer(Action<ServerResponse> callback, object sender = null)
	{
		Request("register_player", null, callback, sender);
	}

	/// <summary>
	/// The name other players see; answers data {"name": the name kept}.
	/// </summary>
	public static void ChangeDisplayName(string name, Action<ServerResponse> callback, object sender = null)
	{
		Request("change_display_name", Args("name", name), callback, sender);
	}

	/// <summary>
	/// The avatar other players see; answers data {"current_avatar": the avatar kept}.
	/// </summary>
	public static void ChangeAvatar(AvatarID avatarID, Action<ServerResponse> callback, object sender = null)
	{
		Request("change_avatar", Args("current_avatar", avatarID.ToString()), callback, sender);
	}

	public static void CollectDailyReward(List<int> removableEquipment, Action<ServerResponse> callback, object sender = null)
	{
		Request("collect_daily_reward", Args("removable_equipment", removableEquipment), callback, sender);
	}

	public static void CollectDailyReward(Action<ServerResponse> callback)
	{
		Request("collect_daily_reward", null, callback);
	}

	public static void DungeonContribute(int taps, bool usedDiamond, Action<ServerResponse> callback, object sender = null)
	{
		Request("dungeon_contribute", Args("taps", taps, "used_diamond", usedDiamond), callback, sender);
	}

	public static void DungeonContributions(Action<ServerResponse> callback, object sender = null)
	{
		Request("dungeon_contributions", null, callback, sender);
	}

	public static void EquipmentChangeLook(int uniqueID, string lookID, Action<ServerResponse> callback, object sender = null)
	{
		Request("equipment_change_look", Args("unique_id", uniqueID, "look_id", lookID), callback, sender);
	}

	public static void EquipmentFeed(int uniqueID, Action<ServerResponse> callback, object sender = null)
	{
		Request("equipment_feed", Args("unique_id", uniqueID), callback, sender);
	}

	public static void EquipmentList(Action<ServerResponse> callback, object sender = null)
	{
		Request("equipment_list", null, callback, sender);
	}

	public static void EquipmentLookList(Action<ServerResponse> callback, object sender = null)
	{
		Request("equipment_look_list", null, callback, sender);
	}

	public static void EquipmentReward(int maxStage, List<int> removableEquipment, Action<ServerResponse> callback, object sender = null)
	{
		Request("equipment_reward", Args("max_stage", maxStage, "removable_equipment", removableEquipment), callback, sender);
	}

	public static void GetFatFairyReward(Action<ServerResponse> callback, object sender = null)
	{
		Request("fat_fairy_reward", null, callback, sender);
	}

	public static void ReportCheater(string playerCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("report_cheater", Args("player_code", playerCode), callback, sender);
	}

	public static void ShopGetList(Action<ServerResponse> callback, object sender = null)
	{
		Request("shop_list", null, callback, sender);
	}

	public static void ShopPurchaseItem(string itemID, int diamondCost, List<int> removableEquipment, Action<ServerResponse> callback, object sender = null)
	{
		Request("shop_purchase", Args("item", itemID, "cost", diamondCost, "removable_equipment", removableEquipment), callback, sender);
	}

	/// <summary>
	/// The server's values of what the IServerSave models keep, for their SyncToServer (see
	/// ServerSave.Sync); answers data {"next_tournament": the start of the next tournament the
	/// player can join}.
	/// </summary>
	public static void Sync(Action<ServerResponse> callback, object sender = null)
	{
		Request("sync", null, callback, sender);
	}

	public static void TournamentClaimRewards(List<int> removableEquipment, Action<ServerResponse> callback, object sender = null)
	{
		Request("tournament_claim_rewards", Args("removable_equipment", removableEquipment), callback, sender);
	}

	public static void TournamentGetNext(Action<ServerResponse> callback, object sender = null)
	{
		Request("tournament_next", null, callback, sender);
	}

	public static void TournamentJoin(int stage, Action<ServerResponse> callback, object sender = null)
	{
		Request("tournament_join", Args("stage", stage), callback, sender);
	}

	public static void TournamentLeaderboard(Action<ServerResponse> callback, object sender = null)
	{
		Request("tournament_leaderboard", null, callback, sender);
	}

	public static void TournamentSaveScore(int stage, Action<ServerResponse> callback, object sender = null)
	{
		Request("tournament_save_score", Args("stage", stage), callback, sender);
	}

	public static void VerifyReceiptAmazon(string receipt, string productID, string storeUserID, string payload, Action<ServerResponse> callback, object sender = null)
	{
		Request("verify_receipt_amazon", Args("receipt", receipt, "product_id", productID, "store_user_id", storeUserID, "payload", payload), callback, sender);
	}

	public static void VerifyReceiptAndroid(string receipt, string productID, string storeUserID, string payload, Action<ServerResponse> callback, object sender = null)
	{
		Request("verify_receipt_android", Args("receipt", receipt, "product_id", productID, "store_user_id", storeUserID, "payload", payload), callback, sender);
	}

	/// <summary>
	/// Clan replies carry clans as {"clan_code", "name", "description", "leader_name", "country_code",
	/// "clan_icon", "private", "stage_requirement", "score", "members": [member]}, members as ClanMember
	/// reads them, messages as {"id", "type", "message", "player_code", "name", "role",
	/// "current_avatar", "time"}. Create, join and my-members answer {"clan", "player_code": the
	/// asker's}; search and leaderboard {"clans"}; find {"clan"}; members {"members"}; messages
	/// {"messages"} after the id given. "member" is what the player shows the clan: {"name", "stage",
	/// "max_stage", "current_avatar", "highest_pet_id", "equipment"}.
	/// </summary>
	public static void ClanCreate(string name, string description, ClanIconID icon, bool isPrivate, string password, int stageRequirement, Dictionary<string, object> member, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_create", Args("name", name, "description", description, "clan_icon", icon.ToString(), "private", isPrivate, "password", password, "stage_requirement", stageRequirement, "member", member), callback, sender);
	}

	public static void ClanEdit(string name, string description, ClanIconID icon, bool isPrivate, string password, int stageRequirement, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_edit", Args("name", name, "description", description, "clan_icon", icon.ToString(), "private", isPrivate, "password", password, "stage_requirement", stageRequirement), callback, sender);
	}

	public static void ClanSearch(int maxStage, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_search", Args("max_stage", maxStage), callback, sender);
	}

	public static void ClanLeaderboard(Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_leaderboard", null, callback, sender);
	}

	public static void ClanFind(string clanCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_find", Args("clan_code", clanCode), callback, sender);
	}

	public static void ClanGetMembersByCode(string clanCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_members", Args("clan_code", clanCode), callback, sender);
	}

	public static void ClanGetMyMembers(Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_my_members", null, callback, sender);
	}

	public static void ClanGetNewMessages(long lastMessageID, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_messages", Args("last_message_id", lastMessageID), callback, sender);
	}

	public static void ClanPostMessage(string message, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_post_message", Args("message", message), callback, sender);
	}

	/// <summary>
	/// The clan's chat tells of the perk shared, as a MakeItRain message naming it.
	/// </summary>
	public static void ClanSharePerk(string perkID, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_share_perk", Args("perk_id", perkID), callback, sender);
	}

	public static void ClanJoin(string clanCode, string password, Dictionary<string, object> member, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_join", Args("clan_code", clanCode, "password", password, "member", member), callback, sender);
	}

	public static void ClanLeave(Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_leave", null, callback, sender);
	}

	public static void ClanKickMember(string playerCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_kick", Args("player_code", playerCode), callback, sender);
	}

	public static void ClanPromoteMember(string playerCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_promote", Args("player_code", playerCode), callback, sender);
	}

	public static void ClanDemoteMember(string playerCode, Action<ServerResponse> callback, object sender = null)
	{
		Request("clan_demote", Args("player_code", playerCode), callback, sender);
	}

	#endregion
}
