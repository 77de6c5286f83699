// The game's enums: each with the values that the scripts name.

public enum AchievementType { BossKill, Chesterson, CollectGold, CollectRelics, CriticalCount, EquipmentCollected, FairyCount, MonsterKill, ParticipatedTournament, PrestigeCount, ReachStage, TapCount, UnlockHeroes }
/// <summary>
/// None is 0, so both default(ActiveSkillID) and GHTool.GetEnum on text that names no member give
/// None. The enums below that start with None behave the same way.
/// </summary>
public enum ActiveSkillID { None, BurstDamage, CritBoost, HandOfMidas, HelperBoost, SeventhSkill, ShadowClone, TapBoost }
public enum ArtifactID { Crown, Amulet, Sword }
public enum AudioGroupEnum { DungeonMusic, DungeonSoundEffects, Music, SoundEffects, Special }
public enum AvatarID { None, Avatar1, Avatar2, Avatar3, Avatar4, Avatar5, Avatar6 }
public enum BackgroundType { None, ArcaneFields, BushidoValley, EnchantedForest, FalloutLand, FlamingCavern, MechFactory }
/// <summary>
/// HelperInfo reads these through BonusModel.GetBonus in two ways. HelperUpgradeCost is a fraction
/// taken off the cost (1 - bonus), while AllHelperDamage, AllDamage and the Melee, Ranged and
/// SpellHelperDamage values multiply DPS. A helper of HelperType.None looks up None.
/// </summary>
public enum BonusType { None, AllDamage, AllHelperDamage, ArmorBoost, ArtifactDamage, AuraBoost, BossTimer, BurstDamageSkillAmount, BurstDamageSkillMana, ChestAmount, ChestChance, ClanQTEDamage, CritBoostSkillAmount, CritBoostSkillDuration, CritBoostSkillMana, CritChance, DoubleFairyChance, GoldAll, Goldx10Chance, HandOfMidasSkillAmount, HandOfMidasSkillDuration, HandOfMidasSkillMana, HelmetBoost, HelperBoostSkillAmount, HelperBoostSkillDuration, HelperBoostSkillMana, HelperQTECount, HelperUpgradeCost, InactiveAdvance, ManaMonsterMana, ManaPoolCap, ManaRegen, ManaTapRegen, MeleeHelperDamage, Memory, MonsterCountPerStage, MonsterHP, PetBossCount, PetDamage, PetOfflineDamage, PetQTEGold, RangedHelperDamage, ShadowCloneSkillAmount, ShadowCloneSkillDuration, ShadowCloneSkillMana, SlashBoost, SpellHelperDamage, SplashDamage, SwordBoost, TapBoostSkillAmount, TapBoostSkillDuration, TapBoostSkillMana, TapDamage, TapDamageFromHelpers }
public enum CharacterType { SwordMaster }
public enum ClanIconID { None, ClanIcon1, ClanIcon2, ClanIcon3 }
public enum ClanMessageType { Message, SystemMessage, Join, Leave, Kick, Promote, Demote, LevelUp, MakeItRain }
public enum ClanRole { Initiate, Member, Elder, CoLeader, Leader }
public enum DailyRewardPrizeType { DIAMONDS, EGG, EQUIPMENT, HELPER_WEAPON, MONSTER_GOLD, PERK, SKILL_POINT }
public enum DamageType { ActiveSkillFireGolem, ActiveSkillHeavenlyStrike, ActiveSkillShadowClone, ClanShip, Helper, Pet, Tap, TapCrit }
/// <summary>
/// ios and iOS are separate members. GHTool parses names with Enum.TryParse without ignoring case,
/// so stored text must match one spelling exactly.
/// </summary>
public enum DeviceType { android, ios, iOS }
public enum DiamondSourceType { DailyReward, IAP, SellEquipment, Tournament }
public enum DiamondTransactionType { Server, Local }
/// <summary>
/// The names are lower case, so text read through GHTool must be in this exact case after trimming.
/// </summary>
public enum DroppedItemType { diamond, equipment, gold, relic }
public enum DungeonMonsterAnimations { Idle, Hit1, Hit2, Hit3, Death }
public enum EquipmentAction { Add, Equip, Feed, Hide, Init, Lock }
/// <summary>
/// None is last (5), so default(EquipmentCategory) and a failed GHTool.GetEnum give Weapon, not
/// None.
/// </summary>
public enum EquipmentCategory { Weapon, Hat, Suit, Aura, Slash, None }
public enum EquipmentDropAnimations { Rise, Fall, Idle }
public enum EquipmentID { None, AuraDefault, HatDefault, SlashDefault, SuitDefault, WeaponDefault, WeaponBroadsword, WeaponFlameBlade, HatIronHelm, HatCrown, SuitLeather, SuitDragonMail, AuraSpark, AuraHalo, SlashArc, SlashStorm }
public enum FairyAnimations { Fly }
public enum FairyReward { None, ActiveSkillBurstDamage, ActiveSkillCritBoost, ActiveSkillHandMidas, ActiveSkillHelperBoost, ActiveSkillShadowClone, ActiveSkillTapBoost, DropCoins, FatFairyPerkClanMakeItRain, FatFairyPerkDoom, FatFairyPerkDoubleDamage, FatFairyPerkMakeItRain, FatFairyPerkPowerOfSwipe, MakeItRainFairy, VideoAdsCoins, VideoAdsDiamonds, VideoAdsManaRefill }
public enum GHFont { KoreanAdobeGothic, OpenSans, RoWArialBlack, Yuanti }
public enum GHtk2dFont { Battle, BigBoss, MiniBoss, RedOutline, StageBlue, StageGreen, StagePurple, StageRed, TitanOrange, TitanRed, TitanWhite }
public enum GlobinAnimations { Hover }
public enum GlobinState { Hovering, Dead }
/// <summary>
/// HelperInfo.ID holds one of these. None is 0 and is also what GHTool.GetEnum returns for a name
/// that matches no member.
/// </summary>
public enum HelperID { None, H01, H02, H03 }
/// <summary>
/// FundingPanelScript stores the pack chosen for a shortfall as one of these and passes it to
/// PurchaseIAP and GetFormattedPrice.
/// </summary>
public enum IAPItem { diamonds1, diamonds2, diamonds3, diamonds4, diamonds5, diamonds6, special1, special2 }
public enum LWFAnimationClipType { Loop, PlayOnce, Stop }
/// <summary>
/// English is 0, so it is what a default or unparsed Language gives.
/// </summary>
public enum Language { English, ChineseTrad, ChineseSimp, Japanese, Korean, Danish, Dutch, French, German, Italian, Norwegian, Russian, Spanish, Swedish, Turkish, Portuguese }
public enum MonsterType { Cactus }
public enum MusicEnum { ClanDungeonMusic, MainMusic }
public enum PayerStatus { Cheap, Payer, Whale }
public enum PerkID { None, ClanMakeItRain, Doom, DoubleDamage, MakeItRain, ManaPotion, PowerOfSwipe }
public enum PetAnimations { Idle }
/// <summary>
/// Invalid is -1, so default(PetID) is None, not Invalid. A number converts through Enum.ToObject
/// with no range check, so a stored 7 gives (PetID)7 rather than a failure.
/// </summary>
public enum PetID { Invalid = -1, None, Dragon, Wolf, Owl }
/// <summary>
/// All and None come last, so the default value is TopLeft.
/// </summary>
public enum PlatformPosition { TopLeft, TopRight, MiddleTopRight, MiddleBottomRight, BottomLeft, BottomRight, All, None }
public enum PlayerAnimations { idle, attack_1, attack_2, attack_3, critical_attack, idle_stand, idle_stand_loop, idle_rest_1, idle_rest_2, prestige, heavenly_strike, heavenly_strike_up, start_shadow, end_shadow, golem_player_attack, cheering }
/// <summary>
/// Unknown is last, so default(PurchaseType) is Bank. FundingPanelScript passes the type through to
/// the diamond purchase unchanged.
/// </summary>
public enum PurchaseType { Bank, BearShop, ClanDungeonRetry, Unknown }
public enum QTEType { Fairy, Globin }
public enum ResourceType { Diamond }
public enum RewardAnimationType { Diamond, Equipment, Gold, HelperWeapon, ManaPotion, Perk, Pet, Relic, SkillPoint }
public enum ShadowHeroAnimations { EnterRise, EnterFall, EnterLand, AttackLoop, ExitStart, ExitRise }
public enum ShopChestContentType { equipmentLegendary, equipmentRare, petsLvl1, petsLvl5, skillPoints, weapons }
public enum ShopItemID { None, Chests, Egg, Equipment, HelperWeapon, HelperWeaponUpgrade, Perk, Pet, Relics, SkillPoint }
public enum SkillStatus { Active, OnCooldown }
public enum SoundEnum { BladeSlice2, BladeSlice5, CrateLaunch, CymbalRoll, FairyTap, FireSwordLoop, FireSwordSwipe, LightningAttack, MagicSlice1, MagicSlice3, MonsterDeath, RewardSoundBG, Sparkle, Swing, TapButton1, Unavailable, Upgrade }
public enum StageType { Main, ClanDungeon }
public enum Tab { TabPlayer, TabHelper, TabEquipment }
public enum TalentID { None, BurstSkillBoost, CloneSkillBoost, CritSkillBoost, FireTapSkillBoost, HelperDmgSkillBoost, MidasSkillBoost, MultiMonsters }
public enum TouchType { Began, Ended, Moved }
public enum TournamentStatus { None, Available, Active, Ended, Retired }
public enum TournamentType { None, CritChance, DoubleFairy, Helper, ManaPool, ManaRegen, MeleeHelper, RangeHelper, SpellHelper, Standard, TapDamage }
public enum TutorialID { Clan, Shop }
public enum TutorialStatus { NotStarted, Completed }
/// <summary>
/// HelperInfo.GetLevelsToBuy reads this. Upgrade1 buys one level. Upgrade10 buys 10, or with round
/// upgrades on, up to the next multiple of 10 (level 23 gives 7). Upgrade100 works likewise with
/// 100. UpgradeMax buys as many as the gold covers, at least one. Evolve levels cap each amount.
/// </summary>
public enum UpgradeAmount { Upgrade1, Upgrade10, Upgrade100, UpgradeMax }
