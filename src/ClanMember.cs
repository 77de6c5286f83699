/*
 * Holds one clan member's profile, read from a server data dictionary through GHTool helpers, each
 * field under a fixed string key. Both constructors first fill the equipment map with a default
 * look for five categories, so server equipment entries only replace the categories they name.
 * Members order by stageCount, highest first, through either comparison interface.
 */
using System;
using System.Collections.Generic;

public class ClanMember : IComparer<ClanMember>, IComparable<ClanMember> {
    public ClanMember() {
        lastInfoUpdatedTimestamp = DateTime.MinValue;
        // InitEquipment uses Add, which throws on a duplicate key, so it must run once per
        // instance. The field initializer has already created the dictionary before this body
        // runs.
        InitEquipment();
    }

    private void InitEquipment() {
        equipment.Add(EquipmentCategory.Aura, EquipmentID.AuraDefault);
        equipment.Add(EquipmentCategory.Hat, EquipmentID.HatDefault);
        equipment.Add(EquipmentCategory.Slash, EquipmentID.SlashDefault);
        equipment.Add(EquipmentCategory.Suit, EquipmentID.SuitDefault);
        equipment.Add(EquipmentCategory.Weapon, EquipmentID.WeaponDefault);
    }

    /// <summary>
    /// Hands the response's data to the dictionary constructor, so both paths parse the same keys.
    /// </summary>
    public ClanMember(ServerResponse response) : this(response.GetData()) {

    }

    public ClanMember(Dictionary<string, object> data) {
        playerID = GHTool.GetValueOrDefault("player_code", data, (string)null); //string
        playerName = GHTool.GetValueOrDefault("name", data, (string)null);
        highestPetID = GHTool.GetValueOrDefault("highest_pet_id", data, PetID.None);
        currentStage = GHTool.GetValueOrDefault("stage", data, 0);
        stageCount = GHTool.GetValueOrEmpty<double>("max_stage", data);
        score = GHTool.GetValueOrEmpty<float>("score", data);
        totalQuestCount = GHTool.GetValueOrDefault("total_clan_quests", data, 0);
        weeklyQuestCount = GHTool.GetValueOrDefault("weekly_dungeon_count", data, 0);
        rank = GHTool.GetValueOrEmpty<int>("rank", data);
        artifactCount = GHTool.GetValueOrEmpty<int>("artifacts", data);
        clanName = GHTool.GetValueOrDefault("clan_name", data, (string)null);
        clanIconID = GHTool.GetValueOrDefault("clan_icon", data, ClanIconID.ClanIcon1);
        clanRole = GHTool.GetValueOrDefault("role", data, ClanRole.Member);
        avatarID = GHTool.GetValueOrDefault("current_avatar", data, AvatarID.Avatar1);
        totalTournamentsCount = GHTool.GetValueOrDefault("total_tournaments", data, 0);
        highestTournamentRank = GHTool.GetValueOrDefault("highest_tournament", data, 0);
        countryCode = GHTool.GetValueOrDefault("country_code", data, (string)null); //countryCode can be empty string

        lastInfoUpdatedTimestamp = DateTime.MinValue;
        InitEquipment();

        // Entries that are not string-keyed dictionaries are skipped. Each kept entry overwrites
        // its category, so a later entry for the same category wins, and a category outside the
        // five defaults adds a new key.
        List<object> equipList = GHTool.GetValueOrEmpty<List<object>>("equipment", data);
        for(int i = 0; i < equipList.Count; i++) {
            var equip = equipList[i] as Dictionary<string, object>;
            if (equip != null) {
                EquipmentCategory cat = GHTool.GetValueOrDefault("EquipmentCategory", equip, EquipmentCategory.None);
                EquipmentID equipID = GHTool.GetValueOrDefault("LookID", equip, EquipmentID.None);
                equipment[cat] = equipID;
            }
        }
    }

    public string playerID;
    public string playerName;
    public PetID highestPetID;
    public int currentStage;
    public double stageCount;
    public float score;
    public int totalQuestCount;
    public int weeklyQuestCount;
    public int rank = 0;
    public int artifactCount;
    public string clanName;
    public ClanIconID clanIconID;
    public ClanRole clanRole;
    public AvatarID avatarID;
    /// <summary>
    /// Keyed through a comparer from GHComparers rather than the enum's default equality. It is
    /// created here so InitEquipment can fill it inside the constructors.
    /// </summary>
    public Dictionary<EquipmentCategory, EquipmentID> equipment = new Dictionary<EquipmentCategory, EquipmentID>(GHComparers.EquipmentCategoryComparer);
    public int totalTournamentsCount;
    public int highestTournamentRank;
    public string countryCode;
    public DateTime lastInfoUpdatedTimestamp;

    /// <summary>
    /// Puts higher stageCount first. The double difference is truncated toward zero, so 10.7
    /// against 10.2 gives (int)0.5 = 0, and the two compare as equal.
    /// </summary>
    public int Compare(ClanMember left, ClanMember right) {
        return (int)(right.stageCount - left.stageCount);
    }

    /// <summary>
    /// Same ordering as Compare, with this instance on the left.
    /// </summary>
    public int CompareTo(ClanMember other) {
        return (int)(other.stageCount - this.stageCount);
    }
}
