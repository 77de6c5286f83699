// Stand-in for the game's server, its clans (see GameServer.cs): clans, their members with roles and their chat
// messages, kept in memory on the players (a clan lives while it has members) and answered from that state. A player's
// code is made from its device id; its name and avatar (GameServer.Account.cs), stage, pet and looks are what the
// client last sent with a create or a join. Roles, lowest first: Initiate, Member, Elder, CoLeader, Leader; a member acts only on a member of a
// lower role; promoting a CoLeader makes them Leader and the Leader a CoLeader. Reports are kept on the reported player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public static partial class GameServer
{
    public partial class Player
    {
        public string PetId = "Invalid";
        public int Stage, MaxStage;
        public JsonElement? WornLooks;
        public ClanRecord Clan;
        public readonly HashSet<string> ReportedBy = new HashSet<string>();
        public string Code { get { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(DeviceId))).Substring(0, 8); } }
    }
    public class ClanRecord
    {
        public string Code, Name, Description, Icon, Country = "", Password;
        public bool Private;
        public int StageRequirement;
        public double Score;
        public readonly List<MemberRecord> Members = new List<MemberRecord>();
        public readonly List<MessageRecord> Messages = new List<MessageRecord>();
        public MemberRecord Of(Player p) { return Members.Find(m => m.Player == p); }
    }
    public class MemberRecord { public Player Player; public int Role; }
    public class MessageRecord { public long Id; public string Type, Text, Code, Name, Avatar; public int Role; public DateTime At; }

    public static readonly string[] Roles = { "Initiate", "Member", "Elder", "CoLeader", "Leader" };
    const int Leader = 4, MaxMembers = 50;

    /// <summary>A request as the device given (a second player, for tests and runs): the reply's JSON text.</summary>
    public static string Call(string deviceId, string endpoint, string json = "{}")
    {
        var body = JsonSerializer.Deserialize<Dictionary<string, object>>(json);
        body["device_id"] = deviceId;
        return Encoding.UTF8.GetString(Handle(endpoint, JsonSerializer.SerializeToUtf8Bytes(body), null).bytes);
    }

    public static IEnumerable<ClanRecord> Clans { get { return Players.Values.Select(p => p.Clan).Where(c => c != null).Distinct(); } }

    static Player Me(Player player) { return player ?? throw new Fail("invalid_player", "No device_id"); }
    static ClanRecord MyClan(Player player) { return Me(player).Clan ?? throw new Fail("not_in_clan", "Not in a clan"); }
    static int IntOrZero(JsonElement body, string key) { return body.TryGetProperty(key, out var v) && v.TryGetInt32(out int i) ? i : 0; }
    static bool Bool(JsonElement body, string key) { return body.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.True; }
    static ClanRecord FindClan(string code) { return Clans.FirstOrDefault(c => c.Code == code) ?? throw new Fail("clan_not_found", "No clan " + code); }

    static void TakeMemberInfo(JsonElement body, Player p)
    {
        if (!body.TryGetProperty("member", out var m) || m.ValueKind != JsonValueKind.Object) throw new Fail("invalid_request", "member missing");
        p.DisplayName = Str(m, "name"); p.CurrentAvatar = Str(m, "current_avatar"); p.PetId = Str(m, "highest_pet_id") == "" ? "Invalid" : Str(m, "highest_pet_id");
        p.Stage = IntOrZero(m, "stage"); p.MaxStage = IntOrZero(m, "max_stage");
        p.WornLooks = m.TryGetProperty("equipment", out var e) ? e.Clone() : (JsonElement?)null;
    }

    static void Post(ClanRecord clan, string type, string text, MemberRecord by)
    {
        long id = clan.Messages.Count == 0 ? 1 : clan.Messages[clan.Messages.Count - 1].Id + 1;
        clan.Messages.Add(new MessageRecord { Id = id, Type = type, Text = text, Code = by.Player.Code, Name = by.Player.DisplayName, Avatar = by.Player.CurrentAvatar, Role = by.Role, At = Now });
    }

    static Dictionary<string, object> MemberData(ClanRecord clan, MemberRecord m)
    {
        var d = new Dictionary<string, object> {
            { "player_code", m.Player.Code }, { "name", m.Player.DisplayName }, { "role", Roles[m.Role] }, { "stage", m.Player.Stage },
            { "max_stage", m.Player.MaxStage }, { "current_avatar", m.Player.CurrentAvatar }, { "highest_pet_id", m.Player.PetId },
            { "rank", clan.Members.Count(o => o.Player.MaxStage > m.Player.MaxStage) + 1 }, { "clan_name", clan.Name }, { "clan_icon", clan.Icon } };
        if (m.Player.WornLooks != null) d["equipment"] = m.Player.WornLooks.Value;
        foreach (var kv in DungeonMemberData(m.Player)) d[kv.Key] = kv.Value;
        return d;
    }

    static Dictionary<string, object> ClanData(ClanRecord c)
    {
        return new Dictionary<string, object> {
            { "clan_code", c.Code }, { "name", c.Name }, { "description", c.Description }, { "clan_icon", c.Icon },
            { "leader_name", c.Members.First(m => m.Role == Leader).Player.DisplayName }, { "country_code", c.Country },
            { "private", c.Private }, { "stage_requirement", c.StageRequirement }, { "score", c.Score },
            { "members", c.Members.Select(m => (object)MemberData(c, m)).ToList() } };
    }

    static object Mine(Player player)
    {
        return new Dictionary<string, object> { { "clan", ClanData(MyClan(player)) }, { "player_code", player.Code } };
    }

    static void TakeSettings(JsonElement body, ClanRecord clan)
    {
        string name = Str(body, "name").Trim();
        if (name == "") throw new Fail("invalid_name", "A clan needs a name");
        clan.Name = name; clan.Description = Str(body, "description"); clan.Icon = Str(body, "clan_icon");
        string password = Str(body, "password");
        if (password != "" || !clan.Private) clan.Password = password; // empty: a private clan keeps its password
        clan.Private = Bool(body, "private"); clan.StageRequirement = IntOrZero(body, "stage_requirement");
    }

    static object ClanCreate(JsonElement body, Player player)
    {
        if (Me(player).Clan != null) throw new Fail("already_in_clan", "Already in a clan");
        var clan = new ClanRecord();
        TakeSettings(body, clan);
        TakeMemberInfo(body, player);
        for (int n = 0; clan.Code == null || Clans.Any(c => c.Code == clan.Code); n++)
            clan.Code = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(player.Code + clan.Name + n))).Substring(0, 6);
        var me = new MemberRecord { Player = player, Role = Leader };
        clan.Members.Add(me);
        player.Clan = clan;
        Post(clan, "Join", player.DisplayName, me);
        return Mine(player);
    }

    static object ClanEdit(JsonElement body, Player player)
    {
        var clan = MyClan(player);
        if (clan.Of(player).Role != Leader) throw new Fail("not_allowed", "Only the leader edits the clan");
        TakeSettings(body, clan);
        return Mine(player);
    }

    // Clans the player could join: not full, stage requirement met, not their own; by members, then name.
    static object ClanSearch(JsonElement body, Player player)
    {
        int stage = IntOrZero(body, "max_stage");
        var found = Clans.Where(c => c != Me(player).Clan && c.Members.Count < MaxMembers && c.StageRequirement <= stage)
            .OrderByDescending(c => c.Members.Count).ThenBy(c => c.Name, StringComparer.Ordinal);
        return new Dictionary<string, object> { { "clans", found.Select(c => (object)ClanData(c)).ToList() } };
    }

    static object ClanLeaderboard()
    {
        var top = Clans.OrderByDescending(c => c.Score).ThenByDescending(c => c.Members.Count).ThenBy(c => c.Name, StringComparer.Ordinal);
        return new Dictionary<string, object> { { "clans", top.Select(c => (object)ClanData(c)).ToList() } };
    }

    static object ClanFind(JsonElement body)
    {
        return new Dictionary<string, object> { { "clan", ClanData(FindClan(Str(body, "clan_code").Trim().ToUpperInvariant())) } };
    }

    static object ClanMembers(JsonElement body)
    {
        var clan = FindClan(Str(body, "clan_code"));
        return new Dictionary<string, object> { { "members", clan.Members.Select(m => (object)MemberData(clan, m)).ToList() } };
    }

    static object ClanJoin(JsonElement body, Player player)
    {
        if (Me(player).Clan != null) throw new Fail("already_in_clan", "Already in a clan");
        var clan = FindClan(Str(body, "clan_code"));
        if (clan.Members.Count >= MaxMembers) throw new Fail("clan_full", "The clan is full");
        if (clan.Private && Str(body, "password") != clan.Password) throw new Fail("wrong_password", "Wrong password");
        TakeMemberInfo(body, player);
        if (player.MaxStage < clan.StageRequirement) throw new Fail("stage_requirement", "Stage " + clan.StageRequirement + " needed");
        var me = new MemberRecord { Player = player, Role = 1 };
        clan.Members.Add(me);
        player.Clan = clan;
        Post(clan, "Join", player.DisplayName, me);
        return Mine(player);
    }

    // A leader leaves only as the last member, which ends the clan.
    static object ClanLeave(Player player)
    {
        var clan = MyClan(player);
        var me = clan.Of(player);
        if (me.Role == Leader && clan.Members.Count > 1) throw new Fail("leader_cannot_leave", "The leader cannot leave while others remain");
        Post(clan, "Leave", player.DisplayName, me);
        clan.Members.Remove(me);
        player.Clan = null;
        return new Dictionary<string, object>();
    }

    static object ClanMessages(JsonElement body, Player player)
    {
        long after = body.TryGetProperty("last_message_id", out var v) && v.TryGetInt64(out long l) ? l : 0;
        var list = MyClan(player).Messages.Where(m => m.Id > after).Select(m => (object)new Dictionary<string, object> {
            { "id", m.Id }, { "type", m.Type }, { "message", m.Text }, { "player_code", m.Code }, { "name", m.Name },
            { "role", Roles[m.Role] }, { "current_avatar", m.Avatar }, { "time", Iso(m.At) } }).ToList();
        return new Dictionary<string, object> { { "messages", list } };
    }

    static object ClanPostMessage(JsonElement body, Player player)
    {
        var clan = MyClan(player);
        string text = Str(body, "message");
        if (text.Trim() == "") throw new Fail("empty_message", "Empty message");
        Post(clan, "Message", text, clan.Of(player));
        return new Dictionary<string, object>();
    }

    // The asker and the member named by player_code, in the same clan, the asker of a higher role.
    static (ClanRecord, MemberRecord, MemberRecord) Manage(JsonElement body, Player player)
    {
        var clan = MyClan(player);
        var me = clan.Of(player);
        var them = clan.Members.Find(m => m.Player.Code == Str(body, "player_code")) ?? throw new Fail("not_in_clan", "No such member");
        if (me.Role <= them.Role) throw new Fail("not_allowed", "Role too low");
        return (clan, me, them);
    }

    static object ClanKick(JsonElement body, Player player)
    {
        var (clan, me, them) = Manage(body, player);
        clan.Members.Remove(them);
        them.Player.Clan = null;
        Post(clan, "Kick", them.Player.DisplayName, me);
        return new Dictionary<string, object>();
    }

    static object ClanPromote(JsonElement body, Player player)
    {
        var (clan, me, them) = Manage(body, player);
        if (++them.Role == Leader) me.Role = Leader - 1;
        Post(clan, "Promote", them.Player.DisplayName, me);
        return new Dictionary<string, object>();
    }

    static object ClanDemote(JsonElement body, Player player)
    {
        var (clan, me, them) = Manage(body, player);
        if (them.Role == 0) throw new Fail("not_allowed", "Initiates cannot be demoted");
        them.Role--;
        Post(clan, "Demote", them.Player.DisplayName, me);
        return new Dictionary<string, object>();
    }

    static object ReportCheater(JsonElement body, Player player)
    {
        var them = Players.Values.FirstOrDefault(p => p.Code == Str(body, "player_code")) ?? throw new Fail("player_not_found", "No such player");
        them.ReportedBy.Add(Me(player).Code);
        return new Dictionary<string, object>();
    }
}
