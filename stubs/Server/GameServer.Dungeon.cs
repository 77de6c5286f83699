// Stand-in for the game's server, its clan dungeon (see GameServer.cs; clans in GameServer.Clans.cs). Each clan
// fights one dungeon monster at a time; its level is the clan's score (monsters beaten) plus one, its hit points
// that level's HP in the DungeonMonsterSetUp doc. A fight is open for clanDungeonActiveMinutes (ServerVarsInfo);
// one whose time runs out opens again at once with full hit points. A contribution is one player's fight: the
// player's taps at max(score, 50) each plus the whole damage of the two dungeon helpers (max(score, 50) x
// clanDungoenHeroTaps x clanDungoenPlayTime each), as the client's fight counts it, up to the hit points left; it
// is kept per member. A free contribution waits clanDungoenBetweenFreePlayTime minutes after the player's last free
// one; a retry costs clanDungeonDiamondCost diamonds. When the monster dies the clan's score goes up, the chat tells
// of the level reached, and the next level opens clanDungeonRestMinutes later. A member's score is the highest
// stage they showed the clan; the helpers are the two other members of the highest score. A member may share a
// perk: the chat tells the clan of it (a MakeItRain message naming the perk).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

public static partial class GameServer
{
    public partial class Player
    {
        public DateTime LastFreeDungeon = DateTime.MinValue;
        public readonly List<DateTime> DungeonFights = new List<DateTime>();
    }
    // Beaten: the monster died; Start is then when the next level opens.
    public class DungeonRecord
    {
        public DateTime Start, End;
        public double HP, Goal;
        public bool Beaten;
        public readonly Dictionary<string, double> Contributions = new Dictionary<string, double>();   // by device id
    }

    static readonly ConditionalWeakTable<ClanRecord, DungeonRecord> Dungeons = new ConditionalWeakTable<ClanRecord, DungeonRecord>();
    const double MinDamagePerHit = 50;

    public static DungeonRecord DungeonOf(ClanRecord clan)
    {
        DungeonRecord d = Dungeons.GetValue(clan, c => NewFight(c, Now));
        while (d.Beaten ? Now >= d.Start : Now >= d.End)
        {
            d = NewFight(clan, d.Beaten ? d.Start : d.End);
            Dungeons.AddOrUpdate(clan, d);
        }
        return d;
    }

    static DungeonRecord NewFight(ClanRecord clan, DateTime start)
    {
        double hp = MonsterHP((int)clan.Score + 1);
        return new DungeonRecord { Start = start, End = start.AddMinutes(DungeonVar("clanDungeonActiveMinutes")), HP = hp, Goal = hp };
    }

    // The HP of the level's row of DungeonMonsterSetUp; past the last row, the last.
    static double MonsterHP(int level)
    {
        var rows = ShopDoc("DungeonMonsterSetUp").OrderBy(r => int.Parse(r["Level"])).ToList();
        if (rows.Count == 0) throw new Fail("no_doc", "DungeonMonsterSetUp has no rows");
        return double.Parse((rows.LastOrDefault(r => int.Parse(r["Level"]) <= level) ?? rows[0])["HP"], System.Globalization.CultureInfo.InvariantCulture);
    }

    static double DungeonVar(string key)
    {
        var row = ShopDoc("ServerVarsInfo").Find(r => r["ServerVarsKey"] == key);
        return row != null && double.TryParse(row["Google"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v)
            ? v : throw new Fail("no_server_var", "ServerVarsInfo has no " + key);
    }

    static double Power(Player p) { return Math.Max(p.MaxStage, MinDamagePerHit); }

    static List<Player> Helpers(ClanRecord clan, Player player)
    {
        return clan.Members.Select(m => m.Player).Where(p => p != player).OrderByDescending(p => p.MaxStage).Take(2).ToList();
    }

    // What the clan's member list shows of the dungeon: the member's score and the fights they joined.
    static Dictionary<string, object> DungeonMemberData(Player p)
    {
        return new Dictionary<string, object> { { "score", p.MaxStage }, { "total_clan_quests", p.DungeonFights.Count },
            { "weekly_dungeon_count", p.DungeonFights.Count(t => t > Now.AddDays(-7)) } };
    }

    static object DungeonContributions(Player player)
    {
        ClanRecord clan = MyClan(player);
        DungeonRecord d = DungeonOf(clan);
        List<string> helpers = Helpers(clan, player).Select(p => p.Code).ToList();
        while (helpers.Count < 2) helpers.Add("");
        var data = new Dictionary<string, object> {
            { "active", !d.Beaten }, { "start_time", Iso(d.Start) }, { "end_time", Iso(d.End) },
            { "dungeon_diamond_cost", (int)DungeonVar("clanDungeonDiamondCost") }, { "clan_level", (int)clan.Score + 1 },
            { "clan_goal", (int)d.Goal }, { "current_hp", (int)Math.Ceiling(d.HP) }, { "dungeon_helpers", helpers },
            { "contributions", d.Contributions.OrderByDescending(c => c.Value).Select(c => (object)new Dictionary<string, object> {
                { "player_code", Players[c.Key].Code }, { "name", Players[c.Key].DisplayName }, { "contribution", (int)c.Value } }).ToList() } };
        if (player.LastFreeDungeon != DateTime.MinValue) data["last_time_contributed"] = Iso(player.LastFreeDungeon);
        return data;
    }

    static object DungeonContribute(JsonElement body, Player player)
    {
        ClanRecord clan = MyClan(player);
        DungeonRecord d = DungeonOf(clan);
        if (d.Beaten) throw new Fail("dungeon_inactive", "The clan's monster is beaten; the next opens at " + Iso(d.Start));
        bool paid = Bool(body, "used_diamond");
        if (!paid && player.LastFreeDungeon.AddMinutes(DungeonVar("clanDungoenBetweenFreePlayTime")) > Now)
            throw new Fail("free_play_not_ready", "The next free attack is at " + Iso(player.LastFreeDungeon.AddMinutes(DungeonVar("clanDungoenBetweenFreePlayTime"))));
        if (paid) player.DiamondsSpent += (int)DungeonVar("clanDungeonDiamondCost");
        else player.LastFreeDungeon = Now;

        double heroes = Helpers(clan, player).Sum(p => Power(p) * DungeonVar("clanDungoenHeroTaps") * DungeonVar("clanDungoenPlayTime"));
        double damage = Math.Min(d.HP, Math.Max(0, IntOrZero(body, "taps")) * Power(player) + heroes);
        d.HP -= damage;
        d.Contributions[player.DeviceId] = (d.Contributions.TryGetValue(player.DeviceId, out double had) ? had : 0) + damage;
        player.DungeonFights.Add(Now);
        if (d.HP <= 0)
        {
            d.Beaten = true;
            d.Start = Now.AddMinutes(DungeonVar("clanDungeonRestMinutes"));
            clan.Score++;
            Post(clan, "LevelUp", ((int)clan.Score + 1).ToString(), clan.Of(player));
        }
        return new Dictionary<string, object>();
    }

    static object ClanSharePerk(JsonElement body, Player player)
    {
        ClanRecord clan = MyClan(player);
        string perk = Str(body, "perk_id");
        if (perk == "") throw new Fail("invalid_request", "perk_id missing");
        Post(clan, "MakeItRain", perk, clan.Of(player));
        return new Dictionary<string, object>();
    }
}
