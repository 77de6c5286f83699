/*
 * Shared constants for the game: server and asset bundle locations, resource folders and file
 * extensions, the names of the server info documents, depth values for ordering scene objects,
 * layer numbers, screen and stage counts, layout and prefab paths, and rich text sprite tags for
 * inline icons. Every member is static, so it is read through the class name and no instance is
 * needed.
 */
using UnityEngine;

public class GHConst
{
    // Server Setup
    public const string SERVER_API_VERSION = "1.0";
    public const string SERVER_URL = "https://game-api.example";

    // Asset Bundles
    public const string ASSET_BUNDLE_PATH = "AssetBundles";
    public const string ASSET_BUNDLE_ROOT_URL = "https://assets.example/assetbundles/";
    public const float ASSET_BUNDLE_ALIVE_TIME = 10f;  

    // PATHS
    public const string RESOURCE_PATH = "gamedata/";
    public const string BOSS_INFO_DOC_PATH = "Documents/";

    /// <summary>
    /// Being static readonly only stops the field from being given a new array; any code can still
    /// overwrite single entries, and every reader of the list would then see the change.
    /// </summary>
    public static readonly string[] SERVER_INFO_FILES =
        new string[] {
        "AchievementInfo",
        "ActiveSkillInfo",
        "ArtifactInfo",
        "AvatarInfo",
        "BackgroundCycleInfo",
        "BackgroundInfo",
        "DailyRewardsInfo",
        "DungeonMonsterBrakeInfo",
        "DungeonMonsterReference",
        "DungeonMonsterSetUp",
        "EquipmentInfo",
        "HelperImprovementsInfo",
        "HelperInfo",
        "HelperSkillInfo",
        "LocalizationUpdateInfo",
        "PerkInfo",
        "PetInfo",
        "PlayerImprovementsInfo",
        "PrizeInfoDoc",
        "QTEInfo",
        "ServerVarsInfo",
        "SkillTreeInfo",
        "ShopDisplayInfo",
        "SupportInfo",
        "TournamentBucketInfo"
    };

    // Z-SORTING
    public const float STAGE_GROUND_Y_PERCENTAGE = 0.4619f;
    /// <summary>
    /// Depths step from 10 down to -28 through this block, for example MONSTER_Z at 3 lies between
    /// BACKGROUND_Z at 10 and HELPER_Z at -2. PET_Z at -11 is below PLAYER_Z at -10 although listed
    /// first, and PLAYER_Z and DOOM_FRONT_Z share -10, so depth alone does not order those two.
    /// </summary>
    public const float BACKGROUND_Z = 10f;
    public const float DOOM_BACK_Z = 18.5f;
    public const float MONSTER_Z = 3f;
    public const float HELPER_Z = -2f;
    public const float CLAN_SHIP_Z = -4f;
    public const float FAIRY_Z = -5f;
    public const float PET_Z = -11f;
    public const float PLAYER_Z = -10f;
    public const float DOOM_FRONT_Z = -10f;
    public const float GOBLIN_Z = -12f;
    public const float CLAN_SHIP_CRATE_Z = -15f;
    public const float COIN_DROP_Z = -16f;
    public const float EQUIPMENT_DROP_Z = -17f;
    public const float GROUND_Z = -20f;
    public const float COIN_FLY_Z = -21f;
    public const float TAP_PS_Z = -22f;
    public const float CLAN_DUNGEON_Z = -25f;
    public const float COIN_HUD_Z = -26f;
    public const float COIN_TEXT_Z = -27f;
    public const float MONSTER_DAMAGE_TEXT_Z = -28f;
    /// <summary>
    /// Neither off-screen position is readonly, so an assignment anywhere changes it for all users;
    /// POS_OFF_SCREEN is (-1000, 0, 0), while POSITION_OFF_SCREEN below sets all three axes to
    /// 1000.
    /// </summary>
    public static Vector3 POS_OFF_SCREEN = Vector3.left * 1000f;
    public static Vector3 POSITION_OFF_SCREEN = new Vector3(1000, 1000, 1000);
    public const float PANEL_BASE_Z = -30f;
    public const float DIAMOND_COUNTER = -51f;
    public const float SWIPE_Z = -85f;
    public const float PANEL_DELTA_Z = 5f;
    public const int NOTIFICATION_COUNT = 3;
    public const float NOTIFICATION_Z = -55f;
    /// <summary>
    /// Unity layer indices; layer 0 is Unity's built-in Default layer.
    /// </summary>
    public const int LAYER_DEFAULT = 0;
    public const int LAYER_HUD = 8;
    public const string RESOURCES = "Resources/";
    public const string EXT_PNG = ".png";
    public const string EXT_BYTES = ".bytes";
    public const string EXT_TXT = ".txt";
    /// <summary>
    /// At 100 pixels per unit, a 1080-pixel span covers 1080 / 100 = 10.8 world units.
    /// </summary>
    public const int SCREEN_TARGET_PIXELS = 1080;
    public const int PIXELS_PER_UNIT = 100;
    public const int STAGES_PER_WORLD = 5;
    public const int TUTORIAL_PET_STAGE = 8;
    public const int EQUIPMENT_EQUIPPED_COUNT = 5;
    public const string HELPER_LAYOUT = "Documents/HelperLayout";
    public const string PLAYER_LAYOUT = "Documents/PlayerLayout";
    public const string MONSTER_LAYOUT = "Documents/DungeonMonsterLayout";
    public const string HELPERS_PNGS = "HelpersPNGs/";
    public const string PLAYER_PNGS = "PlayerPNGs/";
    public const string AURA_PREFAB = "Prefabs/AuraPrefabs/";
    /// <summary>
    /// Read as a squared distance, as the name says, 2 matches a plain distance of about 1.41 units
    /// and can be compared with a sqrMagnitude without taking a square root.
    /// </summary>
    public const float SWIPE_COLLECT_SQR_DIST = 2f;

    /// <summary>
    /// Each tag below is joined from TEXT_SPRITE_TAG at compile time, since all parts are
    /// constants; TEXT_SPRITE_DIAMOND, for example, becomes &lt;sprite="textSprites" index=0&gt;, a
    /// rich text tag that picks sprite 0 from the sprite asset of that name.
    /// </summary>
    public const string TEXT_SPRITE_TAG = "textSprites";
    public const string TEXT_SPRITE_DIAMOND = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=0>";
    public const string TEXT_SPRITE_CHEST = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=1>";
    public const string TEXT_SPRITE_POTION = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=2>";
    public const string TEXT_SPRITE_RELIC = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=3>";
    public const string TEXT_SPRITE_GOLD_EGG = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=4>";
    public const string TEXT_SPRITE_MONSTER = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=5>";
    public const string TEXT_SPRITE_CROWN = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=6>";
    public const string TEXT_SPRITE_EQUIPMENT = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=7>";
    public const string TEXT_SPRITE_PET = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=8>";
    public const string TEXT_SPRITE_COIN = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=9>";
    public const string TEXT_SPRITE_EGG = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=10>";
    public const string TEXT_SPRITE_WEAPON = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=11>";
    public const string TEXT_SPRITE_HELPER_WEAPON1 = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=12>";
    public const string TEXT_SPRITE_HELPER_WEAPON2 = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=13>";
    public const string TEXT_SPRITE_HELPER_MANA = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=14>";
    public const string TEXT_SPRITE_PERK = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=15>";
    public const string TEXT_SPRITE_MELEE = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=16>";
    public const string TEXT_SPRITE_ARROW = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=17>";
    public const string TEXT_SPRITE_RANGED = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=18>";
    public const string TEXT_SPRITE_SPELL = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=19>";
    /// <summary>
    /// Rank indices are not in rank order: RANK3 uses 20, below RANK1 at 21 and RANK2 at 22.
    /// </summary>
    public const string TEXT_SPRITE_RANK1 = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=21>";
    public const string TEXT_SPRITE_RANK2 = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=22>";
    public const string TEXT_SPRITE_RANK3 = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=20>";
    public const string TEXT_SPRITE_WARNING = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=23>";
    public const string TEXT_SPRITE_SKILL_POINT = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=24>";
    public const string TEXT_SPRITE_TITAN_POINT = "<sprite=\"" + TEXT_SPRITE_TAG + "\" index=25>";
}
