// Stand-in for the game's server (reached by ServerAPI through the WWW stand-in at GHConst.SERVER_URL): in-process,
// state in memory and in the data folder's server.json (read when registered, written after each request that changed
// it), each endpoint answered from that state and the request as
// {"success", "error_code", "error_message", "data"}. Each feature's endpoints are in a GameServer.<Feature>.cs beside this file. Server time is the machine's clock when the process started (the phone's clock is the
// machine's too, and the game checks one against the other) plus the engine's simulated clock plus an offset that a test or the host advances; info docs are the CSV files under Resources/gamedata/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static partial class GameServer
{
    public partial class Player
    {
        public string DeviceId, AdId;
        public readonly List<Save> Saves = new List<Save>();
    }
    public class Save { public string Reason, Text; public DateTime At; }

    public static readonly DateTime StartDate = DateTime.UtcNow;
    public static readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    public static readonly List<string> Requests = new List<string>();
    static TimeSpan offset;

    // What the file keeps: the players with every public field (read-only ones too) and all they lead to (an object met
    // twice is written once and referred to after), the clans' dungeons by clan code, the clock's offset.
    class State { public Dictionary<string, Player> Players = new Dictionary<string, Player>(); public Dictionary<string, DungeonRecord> Dungeons = new Dictionary<string, DungeonRecord>(); public TimeSpan Offset; }
    static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true, ReferenceHandler = ReferenceHandler.Preserve,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { t => { foreach (var p in t.Properties) if (p.Set == null && p.AttributeProvider is FieldInfo f) p.Set = f.SetValue; } } } };
    static string stateFile, stateText;

    public static DateTime Now { get { return StartDate + offset + TimeSpan.FromSeconds(Time.realtimeSinceStartup); } }
    public static void AdvanceTime(TimeSpan by) { offset += by; Keep(); }
    public static void Reset() { Players.Clear(); Requests.Clear(); offset = TimeSpan.Zero; stateFile = null; }

    // The state becomes the data folder's file (none there: an empty server).
    public static void Register(string url = "https://game-api.example")
    {
        WWW.RegisterHandler(url + "/", Handle);
        stateFile = Path.Combine(Application.persistentDataPath, "server.json");
        stateText = File.Exists(stateFile) ? File.ReadAllText(stateFile) : null;
        State state = stateText != null ? JsonSerializer.Deserialize<State>(stateText, StateJson) : new State();
        Players.Clear();
        foreach (var p in state.Players) Players[p.Key] = p.Value;
        foreach (var clan in Clans) if (state.Dungeons.TryGetValue(clan.Code, out var d)) Dungeons.AddOrUpdate(clan, d);
        offset = state.Offset;
    }

    // Writes the state when it is not what the file holds.
    static void Keep()
    {
        if (stateFile == null) return;
        var state = new State { Players = Players, Dungeons = Dungeons.Where(d => Clans.Contains(d.Key)).ToDictionary(d => d.Key.Code, d => d.Value), Offset = offset };
        string text = JsonSerializer.Serialize(state, StateJson);
        if (text != stateText) File.WriteAllText(stateFile, stateText = text);
    }

    public static Player PlayerOf(string deviceId) { return deviceId != null && Players.TryGetValue(deviceId, out var p) ? p : null; }

    class Fail : Exception { public readonly string code; public Fail(string code, string message) : base(message) { this.code = code; } }

    static WWWReply Handle(string url, byte[] postData, Dictionary<string, string> headers)
    {
        string endpoint = url.Substring(url.LastIndexOf('/') + 1);
        Requests.Add(endpoint);
        var reply = new Dictionary<string, object>();
        try
        {
            JsonElement body = JsonDocument.Parse(postData ?? Encoding.UTF8.GetBytes("{}")).RootElement;
            Player player = null;
            string deviceId = Str(body, "device_id");
            if (deviceId != "")
            {
                if (!Players.TryGetValue(deviceId, out player)) Players[deviceId] = player = new Player { DeviceId = deviceId };
                player.AdId = Str(body, "ad_id");
            }
            object data;
            switch (endpoint)
            {
                case "server_time": data = ServerTime(); break;
                case "info_docs": data = InfoDocs(body); break;
                case "upload_save": data = UploadSave(body, player); break;
                case "shop_list": data = ShopList(player); break;
                case "shop_purchase": data = ShopPurchase(body, player); break;
                case "verify_receipt_android": data = VerifyReceipt(body, player, "Google"); break;
                case "verify_receipt_amazon": data = VerifyReceipt(body, player, "Amazon"); break;
                case "register_player": data = RegisterPlayer(player); break;
                case "change_display_name": data = ChangeDisplayName(body, player); break;
                case "change_avatar": data = ChangeAvatar(body, player); break;
                case "equipment_reward": data = EquipmentReward(body, player); break;
                case "equipment_feed": data = EquipmentFeed(body, player); break;
                case "equipment_list": data = EquipmentList(player); break;
                case "equipment_look_list": data = EquipmentLookList(player); break;
                case "equipment_change_look": data = EquipmentChangeLook(body, player); break;
                case "clan_create": data = ClanCreate(body, player); break;
                case "clan_edit": data = ClanEdit(body, player); break;
                case "clan_search": data = ClanSearch(body, player); break;
                case "clan_leaderboard": data = ClanLeaderboard(); break;
                case "clan_find": data = ClanFind(body); break;
                case "clan_members": data = ClanMembers(body); break;
                case "clan_my_members": data = Mine(player); break;
                case "clan_join": data = ClanJoin(body, player); break;
                case "clan_leave": data = ClanLeave(player); break;
                case "clan_messages": data = ClanMessages(body, player); break;
                case "clan_post_message": data = ClanPostMessage(body, player); break;
                case "clan_kick": data = ClanKick(body, player); break;
                case "clan_promote": data = ClanPromote(body, player); break;
                case "clan_demote": data = ClanDemote(body, player); break;
                case "report_cheater": data = ReportCheater(body, player); break;
                case "dungeon_contributions": data = DungeonContributions(player); break;
                case "dungeon_contribute": data = DungeonContribute(body, player); break;
                case "clan_share_perk": data = ClanSharePerk(body, player); break;
                case "sync": data = Sync(player); break;
                case "tournament_next": data = TournamentNext(player); break;
                case "tournament_join": data = TournamentJoin(body, player); break;
                case "tournament_save_score": data = TournamentSaveScore(body, player); break;
                case "tournament_leaderboard": data = TournamentLeaderboard(player); break;
                case "tournament_claim_rewards": data = TournamentClaimRewards(body, player); break;
                case "fat_fairy_reward": data = FatFairyReward(player); break;
                case "collect_daily_reward": data = CollectDailyReward(body, player); break;
                default: throw new Fail("unknown_endpoint", "No endpoint " + endpoint);
            }
            reply["success"] = true; reply["error_code"] = ""; reply["error_message"] = ""; reply["data"] = data;
        }
        catch (Exception e) when (e is Fail || e is JsonException)
        {
            reply["success"] = false; reply["error_code"] = (e as Fail)?.code ?? "invalid_request"; reply["error_message"] = e.Message;
            reply["data"] = new Dictionary<string, object>();
        }
        Keep();
        return new WWWReply { bytes = JsonSerializer.SerializeToUtf8Bytes(reply) };
    }

    static string Str(JsonElement body, string key)
    {
        return body.ValueKind == JsonValueKind.Object && body.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
    }
    static string Iso(DateTime t) { return t.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture); }

    static object ServerTime()
    {
        return new Dictionary<string, object> { { "server_time", Iso(Now) } };
    }

    // The docs the client named whose text here differs from its copy (MD5 of the UTF-8 text, "" for none).
    static object InfoDocs(JsonElement body)
    {
        if (!body.TryGetProperty("docs", out var asked) || asked.ValueKind != JsonValueKind.Object) throw new Fail("invalid_request", "docs missing");
        var docs = new Dictionary<string, object>();
        string dir = Path.Combine(Engine.ResourcesPath, "gamedata");
        foreach (var doc in asked.EnumerateObject())
        {
            string[] files = Directory.Exists(dir) && doc.Name.IndexOfAny(new[] { '/', '\\', '*', '?' }) < 0 ? Directory.GetFiles(dir, doc.Name + ".*") : new string[0];
            if (files.Length == 0) continue;
            string text = File.ReadAllText(files[0]);
            string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            if (hash != (doc.Value.ValueKind == JsonValueKind.String ? doc.Value.GetString() : "")) docs[doc.Name] = text;
        }
        return new Dictionary<string, object> { { "docs", docs } };
    }

    static object UploadSave(JsonElement body, Player player)
    {
        if (player == null) throw new Fail("invalid_player", "No device_id");
        if (!body.TryGetProperty("save", out var save) || save.ValueKind != JsonValueKind.String) throw new Fail("invalid_request", "save missing");
        player.Saves.Add(new Save { Reason = Str(body, "reason"), Text = save.GetString(), At = Now });
        return new Dictionary<string, object>();
    }
}
