/*
 * Builds the stats panel's scrolling list in one pass: a thin spacer, a "current stats" header
 * with fourteen rows from the live models, then a "career stats" header with fourteen rows of
 * lifetime totals. Each row is a prefab instance parented to scrollListParent, so the list shows
 * rows in the order they are instantiated. The statsListObjects array is reused as a handle for
 * each block and is replaced before the second block, so only the career rows stay referenced
 * afterward.
 */
using UnityEngine;
using System;

public class StatsPanelScript : PanelScript 
{
	public Canvas canvas;
	public Transform scrollListParent;
	private GameObject[] statsListObjects;

	public GameObject TitleListItemPrefab;
	public GameObject ContentListItemPrefab;

	public void InitPanel ()
	{
		// Both blocks have fourteen rows, so indexes 0 to 13 are valid in each array.
		int numStatsFromPlayerModels = 14;
		int numCareerStat = 14;
		statsListObjects = new GameObject[numStatsFromPlayerModels];
		// The canvas must render with the HUD camera to appear with the rest of the HUD.
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		title.text = LocalizationModel.GetLocalizedString("STATS");
		description.text = LocalizationModel.GetLocalizedString("STATS_DESCRIPTION");

		// Spacer object
		GameObject nullObject = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
		nullObject.GetComponent<StatsListItemScript>().Init(string.Empty, string.Empty);
		nullObject.GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = 0.1f;
		nullObject.GetComponent<UnityEngine.UI.LayoutElement>().minHeight = 0.1f;
		
		// Title
		GameObject titleListObject = Instantiate(TitleListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
		titleListObject.GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CURRENT_STATS"));

		// Content
		for (int i = 0; i < numStatsFromPlayerModels; ++i)
		{
			// All rows are created before any is filled, so their order in the list follows the
			// index rather than the order of the Init calls.
			statsListObjects[i] = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
		}

		statsListObjects[0].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_HELPER_LEVEL") + ":", Singleton<HelperModel>.instance.GetTotalHelperLevels());
		// Chance is a fraction scaled to a percent; for example 0.05 gives "5%".
		statsListObjects[1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CRITICAL_TAP_CHANCE") + ":", (Singleton<PlayerModel>.instance.critChance*100).ToString() + "%");
		statsListObjects[2].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MIN_CRITICAL_TAP_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.critMinMult, true));
		statsListObjects[3].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MAX_CRITICAL_TAP_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.critMaxMult, true));
		// Bonuses are stored as multipliers and shown as the added percent; for example 1.25
		// becomes 25%.
		statsListObjects[4].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("ALL_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.AllDamage) - 1) * 100, true) + "%");
        statsListObjects[5].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.AllHelperDamage) - 1) * 100, true) + "%");
        statsListObjects[6].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MELEE_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.MeleeHelperDamage) - 1) * 100, true) + "%");
        statsListObjects[7].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("RANGE_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.RangedHelperDamage) - 1) * 100, true) + "%");
        statsListObjects[8].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MAGIC_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.SpellHelperDamage) - 1) * 100, true) + "%");
		// Gold shows the raw multiplier, and the row is hidden when it is 1 or less, so a neutral
		// bonus takes no space.
		statsListObjects[9].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("GOLD_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<BonusModel>.instance.GetBonus(BonusType.GoldAll), true));
		if (Singleton<BonusModel>.instance.GetBonus(BonusType.GoldAll) <= 1)
		{
			statsListObjects[9].SetActive(false);
		}
		// The same row shows pet DPS with auto attack on, otherwise damage per pet hit.
		if (Singleton<PetModel>.instance.IsAutoAttackOn())
		{
			statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PET_DPS") + ":", GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDPS, true));
		}
		else
		{
			statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PET_DAMAGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDamage, true));
		}

		String prestigeTime = "N/A";
		TimeSpan elapsed = GHTime.currentTimeUTC - Singleton<PrestigeModel>.instance.lastPrestigeTime;
		// Any elapsed time of 1000 days or more is shown as "N/A" instead of a span.
		if (elapsed.TotalDays < 1000)
		{
			prestigeTime = GHTool.ShowTimeSpan(elapsed);
		}		
		statsListObjects[11].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TIME_SINCE_LAST_PRESTIGE") + ":", prestigeTime);
		statsListObjects[12].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("STATS_CLAN_SHIP_DAMAGE") + ":", GHTool.ShowDoubleInShortString(Singleton<ClanModel>.instance.GetClanShipAttackDamage(), true));
		// numCareerStat-1 is 13 here, the last slot of this 14-row array, because both counts are
		// 14; changing either count means checking this index.
		statsListObjects[numCareerStat-1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(Singleton<ClanModel>.instance.DAMAGE_STRING, BonusType.None) - 1) * 100, true) + "%");

		// Title
		titleListObject = Instantiate(TitleListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
		titleListObject.GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CAREER_STATS"));
		
		// Content
		statsListObjects = new GameObject[numCareerStat];
		for (int i = 0; i < numCareerStat; ++i)
		{
			statsListObjects[i] = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
		}

		AchievementModel model = Singleton<AchievementModel>.instance;
		statsListObjects[0].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("REACHED_STAGE") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.ReachStage).progress, true));
		statsListObjects[1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("GOLD_EARNED") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.CollectGold).progress, true));
		statsListObjects[2].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TAPS") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.TapCount).progress, true));
		statsListObjects[3].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MONSTER_KILLS") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.MonsterKill).progress, true));
		statsListObjects[4].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("BOSS_KILLS") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.BossKill).progress, true));
		statsListObjects[5].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CRITICAL_HITS") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.CriticalCount).progress, true));
		statsListObjects[6].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CHESTERSON_KILLS") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.Chesterson).progress, true));
		// Uses the int overload, so the prestige count is printed in full.
		statsListObjects[7].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PRESTIGES") + ":", Singleton<PrestigeModel>.instance.GetPrestigeCount());
		statsListObjects[8].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_GOLD_LOST_FROM_PRESTIGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.goldLostToPrestige, true));
		statsListObjects[9].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_DPS_LOST_FROM_PRESTIGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.dpsLostToPrestige, true));
		// Converts seconds to whole days by truncation; for example 200000 s is about 2.31 days
		// and shows as 2.
		statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("DAYS_SINCE_INSTALL") + ":", (int)TimeSpan.FromSeconds(GHTime.totalGameTime).TotalDays);
		statsListObjects[11].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PLAY_TIME") + ":", GHTool.ShowTimeSpan(TimeSpan.FromSeconds(GHTime.totalActiveGameTime)));
		statsListObjects[12].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("RELICS_EARNED") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.CollectRelics).progress, true));
		// The last career row is reached through the same count-based index as the last current
		// row.
		statsListObjects[numCareerStat-1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("FAIRIES_TAPPED") + ":", GHTool.ShowDoubleInShortString(model.GetAchievmentInfo(AchievementType.FairyCount).progress, true));

	}
}
