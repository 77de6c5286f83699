/*
 * Spawns the on-screen fairies, picks what each one gives and shows the reward banners. A fairy
 * QTE from QTEController, once the stage progress reaches the server threshold, spawns one fairy
 * plus a chain of bonus fairies. Each spawn is parented to the HUD, kept in fairyScripts and
 * removed by a FlyAway coroutine after its lifetime. GenerateReward takes a FairyScript and
 * chooses between a server-granted fat fairy, a video-ad fairy and an ordinary reward.
 * ShowRewardBar adds a banner under the layout group, and the fat fairy cooldown and the video
 * option persist through the global save dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FairyController : Singleton<FairyController>, ISavable<ISavableGlobal>, ISavableGlobal
{
	/// <summary>
	/// Raised at the end of GenerateReward with the controller-wide isVideo flag, not a value
	/// stored per fairy.
	/// </summary>
	public Action<bool> FairyEnteredDelegate;

	public GameObject fairyPrefab;

	public GameObject fairyRewardBarPrefab;

	public GameObject fairyRewardBarLayoutGroup;

	/// <summary>
	/// Live fairies in spawn order; its count sets each new fairy's depth offset, and FlyAway or
	/// FlyAwayAllFaires removes the entries.
	/// </summary>
	private List<FairyScript> fairyScripts = new List<FairyScript>();

	/// <summary>
	/// Visible world width of the main camera, computed once in Awake.
	/// </summary>
	public float FairyWidth
	{
		get;
		private set;
	}

	/// <summary>
	/// GenerateReward sets this to true when it picks a video fairy and will not pick another video
	/// fairy while it stays true; Awake starts it false, and outside Awake this class only ever
	/// sets it to true.
	/// </summary>
	public bool isVideo
	{
		get;
		set;
	}

	public bool optionFairyVideoOn
	{
		get;
		set;
	}

	/// <summary>
	/// Time of the last fat fairy reward, taken from the server response; GenerateReward offers
	/// another fat fairy only once fatFairyRewardTime minutes have passed since this time.
	/// </summary>
	private DateTime fatFairyLastCollectedTime;

	/// <summary>
	/// Writes the cooldown timestamp and the video option under the same keys that LoadFromSaveDict
	/// reads.
	/// </summary>
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		saveDict["fatFairyTimeStamp"] = this.fatFairyLastCollectedTime;
		saveDict["optionFairyVideoOn"] = this.optionFairyVideoOn;
	}

	/// <summary>
	/// Missing keys fall back to defaults: the cooldown starts now, so a fresh save waits a full
	/// fatFairyRewardTime before its first fat fairy, and the video option starts on.
	/// </summary>
	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		if (saveDict.ContainsKey("fatFairyTimeStamp"))
		{
			this.fatFairyLastCollectedTime = (DateTime)saveDict["fatFairyTimeStamp"];
		}
		else
		{
			this.fatFairyLastCollectedTime = GHTime.currentTimeUTC;
		}
		if (saveDict.ContainsKey("optionFairyVideoOn"))
		{
			this.optionFairyVideoOn = (bool)saveDict["optionFairyVideoOn"];
		}
		else
		{
			this.optionFairyVideoOn = true;
		}
	}

	/// <summary>
	/// Subscribes to the QTE and prestige events, so both singletons must exist before this Awake
	/// runs; OnDestroy removes the same handlers.
	/// </summary>
	private void Awake()
	{
		this.isVideo = false;
		Singleton<QTEController>.instance.OnQTEReady += this.OnQTEReady;
		Singleton<PrestigeModel>.instance.prestigeDelegate += this.PrestigeHandler;
		// Orthographic size is half the visible height, so size times aspect times 2 is the
		// visible width; for example, size 5 and aspect 0.5625 give 5.625.
		this.FairyWidth = Singleton<MainCamera>.instance.camera.orthographicSize * Singleton<MainCamera>.instance.camera.aspect * 2f;
	}

	private void OnDestroy()
	{
		Singleton<QTEController>.instance.OnQTEReady -= this.OnQTEReady;
		Singleton<PrestigeModel>.instance.prestigeDelegate -= this.PrestigeHandler;
	}

	private void OnQTEReady(QTEType type)
	{
		// Only fairy QTEs spawn anything, and only once ReachStage progress is at least
		// fairyStartStage.
		if (type == QTEType.Fairy && Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage).progress >= ServerVarsModel.fairyStartStage)
		{
			Singleton<FairyController>.instance.SpawnFairy();
			double bonus = Singleton<BonusModel>.instance.GetBonus(BonusType.DoubleFairyChance);
			// Bonus chain: each pass spawns one more fairy with probability bonus, delayed 0.5 s
			// more than the last, then halves bonus; the first failed roll sets i to 10, which
			// ends the loop. With a bonus of 0.4, a first roll under 0.4 spawns a fairy at 0.5 s,
			// then a roll under 0.2 spawns one at 1.0 s, and so on, up to five extras.
			for (int i = 0; i < 5; i++)
			{
				float roll = UnityEngine.Random.value;
				if (roll < bonus)
				{
					base.Invoke("SpawnFairy", 0.5f * (i + 1));
					bonus /= 2.0;
				}
				else
				{
					i = 10;
				}
			}
		}
	}

	/// <summary>
	/// Runs the same chain as OnQTEReady but skips the QTE type and stage checks; in test mode
	/// bonus starts at 1.0, so the first extra fairy is near certain before bonus halves.
	/// </summary>
	public void TestOnQTEReady()
	{
		Singleton<FairyController>.instance.SpawnFairy();
		double bonus = Singleton<BonusModel>.instance.GetBonus(BonusType.DoubleFairyChance);
		if (GameModel.isTestMode)
		{
			bonus = 1.0;
		}
		for (int i = 0; i < 5; i++)
		{
			float roll = UnityEngine.Random.value;
			if (roll < bonus)
			{
				base.Invoke("SpawnFairy", 0.5f * (i + 1));
				bonus /= 2.0;
			}
			else
			{
				i = 10;
			}
		}
	}

	/// <summary>
	/// Default spawn with no preset reward and a 150 second lifetime.
	/// </summary>
	public void SpawnFairy()
	{
		this.SpawnFairy(FairyReward.None, 150f);
	}

	public void SpawnFairy(FairyReward reward, float time)
	{
		GameObject fairyObject = UnityEngine.Object.Instantiate<GameObject>(this.fairyPrefab);
		float side = 1f;
		if (UnityEngine.Random.value < 0.5f)
		{
			side = -1f;
		}
		// Each live fairy lowers the new one's z by 0.1; with three in the list, z becomes -5.3,
		// so overlapping fairies get distinct depths.
		float zOffset = this.fairyScripts.Count * -0.1f;
		fairyObject.transform.SetParent(Singleton<HUD>.instance.transform);
		// Enters from x = +6 or -6, picked at random by side.
		fairyObject.transform.localPosition = new Vector3(6f * side, 7.5f, -5f + zOffset);
		FairyScript fairyScript = fairyObject.GetComponent<FairyScript>();
		fairyScript.InitAndFlyInFairy(reward);
		this.fairyScripts.Add(fairyScript);
		// The lifetime timer runs whether or not the fairy is caught, and FlyAway removes the list
		// entry either way.
		base.StartCoroutine(this.FlyAway(fairyScript, time));
	}

	/// <summary>
	/// Spreads makeItRainFairyCount spawns evenly over 3 seconds; a count of 6 gives delays of 0,
	/// 0.5 and so on up to 2.5 s. One banner for the whole make-it-rain amount is shown at once.
	/// </summary>
	public void SpawnMakeItRainFaries()
	{
		float delay = 0f;
		float interval = 3f / ServerVarsModel.makeItRainFairyCount;
		for (int i = 0; i < ServerVarsModel.makeItRainFairyCount; i++)
		{
			base.Invoke("SpawnMakeItRainFairy", delay);
			delay += interval;
		}
		Singleton<FairyController>.instance.ShowRewardBar(FairyReward.MakeItRainFairy, Singleton<PerkModel>.instance.GetTotalMakeItRainAmount());
	}

	private void SpawnMakeItRainFairy()
	{
		this.SpawnFairy(FairyReward.MakeItRainFairy, 10f);
	}

	/// <summary>
	/// Walks backward so that RemoveAt does not shift entries not yet visited; prestige calls this.
	/// </summary>
	public void FlyAwayAllFaires()
	{
		for (int i = this.fairyScripts.Count - 1; i >= 0; i--)
		{
			this.fairyScripts[i].FlyOffScreenAndDestroy();
			this.fairyScripts.RemoveAt(i);
		}
	}

	/// <summary>
	/// Banner text and icon scale depend on the reward: amount rewards put the short-formatted
	/// amount in place of {0}, fat fairy perks wrap a highlight in a color tag, and skill rewards
	/// show a live countdown. The icon sprite name is the enum name.
	/// </summary>
	public void ShowRewardBar(FairyReward fairyReward, double amount)
	{
		GameObject rewardBarObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<FairyController>.instance.fairyRewardBarPrefab);
		FairyRewardBarScript rewardBar = rewardBarObject.GetComponent<FairyRewardBarScript>();
		rewardBarObject.transform.SetParent(this.fairyRewardBarLayoutGroup.transform);
		rewardBarObject.transform.localPosition = new Vector3(0f, -1.24f, 0f);
		// Fixed banner life in seconds for every branch that removes the bar on a timer.
		float barLifetime = 5f;
		string spriteName = fairyReward.ToString();
		rewardBar.iconSprite.SetSprite(spriteName);
		float iconScale = 1f;
		Singleton<LocalizationModel>.instance.SetFont(rewardBar.rewardText);
		if (fairyReward == FairyReward.DropCoins)
		{
			string text = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
			text = GHTool.ReplaceStringInString(text, "{0}", GHTool.ShowDoubleInShortString(amount, true));
			rewardBar.rewardText.text = text;
			base.StartCoroutine(this.RemoveFairyBar(rewardBarObject, barLifetime));
		}
		else if (fairyReward == FairyReward.VideoAdsCoins || fairyReward == FairyReward.MakeItRainFairy || fairyReward == FairyReward.VideoAdsDiamonds)
		{
			iconScale = 0.3f;
			string text = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
			text = GHTool.ReplaceStringInString(text, "{0}", GHTool.ShowDoubleInShortString(amount, true));
			rewardBar.rewardText.text = text;
			base.StartCoroutine(this.RemoveFairyBar(rewardBarObject, barLifetime));
		}
		else if (fairyReward == FairyReward.FatFairyPerkClanMakeItRain || fairyReward == FairyReward.FatFairyPerkDoom || fairyReward == FairyReward.FatFairyPerkPowerOfSwipe || fairyReward == FairyReward.FatFairyPerkDoubleDamage || fairyReward == FairyReward.FatFairyPerkMakeItRain)
		{
			iconScale = 0.5f;
			// The two format arguments open and close the highlight; the switch below replaces
			// this text for each of the five perks, using the tag color of that perk's group.
			string text = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), string.Empty, string.Empty);
			switch (fairyReward)
			{
			case FairyReward.FatFairyPerkClanMakeItRain:
			case FairyReward.FatFairyPerkMakeItRain:
				text = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #ffd930>", "</color>");
				break;
			case FairyReward.FatFairyPerkDoom:
				text = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #acff30>", "</color>");
				break;
			case FairyReward.FatFairyPerkPowerOfSwipe:
			case FairyReward.FatFairyPerkDoubleDamage:
				text = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #ff9130>", "</color>");
				break;
			}
			rewardBar.rewardText.text = text;
			base.StartCoroutine(this.RemoveFairyBar(rewardBarObject, barLifetime));
		}
		else if (fairyReward == FairyReward.ActiveSkillBurstDamage)
		{
			iconScale = 0.3f;
			rewardBar.rewardText.text = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_BurstDamage");
			base.StartCoroutine(this.RemoveFairyBar(rewardBarObject, barLifetime));
		}
		else if (fairyReward == FairyReward.VideoAdsManaRefill)
		{
			iconScale = 0.3f;
			string text = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
			rewardBar.rewardText.text = text;
			base.StartCoroutine(this.RemoveFairyBar(rewardBarObject, barLifetime));
		}
		else
		{
			// Maps the remaining skill rewards to their skill; only a mapped skill starts the
			// countdown coroutine, which is also what removes the bar.
			ActiveSkillID activeSkillID = ActiveSkillID.None;
			if (fairyReward == FairyReward.ActiveSkillCritBoost)
			{
				activeSkillID = ActiveSkillID.CritBoost;
			}
			else if (fairyReward == FairyReward.ActiveSkillHelperBoost)
			{
				activeSkillID = ActiveSkillID.HelperBoost;
			}
			else if (fairyReward == FairyReward.ActiveSkillShadowClone)
			{
				activeSkillID = ActiveSkillID.ShadowClone;
			}
			else if (fairyReward == FairyReward.ActiveSkillTapBoost)
			{
				activeSkillID = ActiveSkillID.TapBoost;
			}
			else if (fairyReward == FairyReward.ActiveSkillHandMidas)
			{
				activeSkillID = ActiveSkillID.HandOfMidas;
			}
			if (activeSkillID != ActiveSkillID.None)
			{
				base.StartCoroutine(this.UpdateRewardTextTimer(rewardBar, activeSkillID, fairyReward));
			}
			iconScale = 0.3f;
		}
		rewardBar.iconSprite.scale = new Vector3(iconScale, iconScale, 1f);
	}

	private IEnumerator RemoveFairyBar(GameObject fairyRewardBarGO, float time)
	{
		yield return new WaitForSeconds(time);
		UnityEngine.Object.Destroy(fairyRewardBarGO.gameObject);
		yield break;
	}

	/// <summary>
	/// Polls the skill every 0.1 s and shows the whole seconds left, so an activeTimer of 7.8 shows
	/// 7. Once the timer reaches zero, or when there is no skill info, it waits 0.3 s and destroys
	/// the bar.
	/// </summary>
	private IEnumerator UpdateRewardTextTimer(FairyRewardBarScript fairyRewardBarScript, ActiveSkillID activeSkillID, FairyReward fairyReward)
	{
		ActiveSkillInfo skillInfo = Singleton<ActiveSkillModel>.instance.GetSkillInfo(activeSkillID);
		string rewardString = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
		string rewardStringTime = rewardString;
		WaitForSeconds timeLoop = new WaitForSeconds(0.1f);
		if (skillInfo != null)
		{
			while (skillInfo.activeTimer > 0f)
			{
				rewardStringTime = GHTool.ReplaceStringInString(rewardString, "{0}", (int)skillInfo.activeTimer + string.Empty);
				fairyRewardBarScript.rewardText.text = rewardStringTime;
				yield return timeLoop;
			}
		}
		yield return new WaitForSeconds(0.3f);
		UnityEngine.Object.Destroy(fairyRewardBarScript.gameObject);
		yield break;
	}

	/// <summary>
	/// One roll serves both the fat check and the video check: a roll under fairyFatChance gives a
	/// fat fairy only once the cooldown has passed, and otherwise the same roll can still pass the
	/// fairyAdChance test. Returns true on every path.
	/// </summary>
	public bool GenerateReward(FairyScript fairyScript)
	{
		float roll = UnityEngine.Random.value;
		if (roll < ServerVarsModel.fairyFatChance && (GHTime.currentTimeUTC - this.fatFairyLastCollectedTime).TotalMinutes >= ServerVarsModel.fatFairyRewardTime)
		{
			Singleton<AnalyticsModel>.instance.LogFatFairyShown();
			fairyScript.isFat = true;
			// The reward is filled in asynchronously when the server answers; until then
			// fairyScript keeps whatever reward it had, and a failed call leaves that reward
			// unchanged.
			ServerAPI.GetFatFairyReward(delegate(ServerResponse response)
			{
				GHDebug.LogError("FAIRY: " + response.ToString());
				if (response.IsSuccess)
				{
					fairyScript.fatFairyResponse = response;
					string rewardName = response.GetString("reward", string.Empty);
					if (rewardName == "doom")
					{
						fairyScript.fairyReward = FairyReward.FatFairyPerkDoom;
					}
					else if (rewardName == "make_it_rain_clan")
					{
						fairyScript.fairyReward = FairyReward.FatFairyPerkClanMakeItRain;
					}
					else if (rewardName == "make_it_rain")
					{
						fairyScript.fairyReward = FairyReward.FatFairyPerkMakeItRain;
					}
					else if (rewardName == "power_of_swipe")
					{
						fairyScript.fairyReward = FairyReward.FatFairyPerkPowerOfSwipe;
					}
					else if (rewardName == "double_damage")
					{
						fairyScript.fairyReward = FairyReward.FatFairyPerkDoubleDamage;
					}
					else
					{
						fairyScript.fairyReward = FairyReward.None;
						GHDebug.LogError("No Reward for FAT FAIRY");
					}
					// The cooldown restarts from the server's timestamp, or from now when the
					// response lacks one.
					this.fatFairyLastCollectedTime = response.GetValueOrDefault("fat_fairy_last_reward", GHTime.currentTimeUTC);
					GHDebug.LogError("fat time: " + this.fatFairyLastCollectedTime);
				}
				else
				{
					GHDebug.LogError("Get Fat Fairy call failed");
				}
			}, null);
		}
		else if (this.optionFairyVideoOn && roll < ServerVarsModel.fairyAdChance && !Singleton<FairyController>.instance.isVideo && Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage).progress >= ServerVarsModel.videoFairyStartStage)
		{
			this.isVideo = true;
			float videoRoll = UnityEngine.Random.value;
			// Coins take whatever the other three video chances leave. With mana 0.2, diamonds 0.1
			// and Midas 0.1, a roll under 0.6 gives coins, under 0.7 diamonds, and under 0.8 Midas
			// unless it is already active. The rest go to mana refill, or to diamonds when mana is
			// not low.
			float coinsChance = 1f - ServerVarsModel.adsManaRefillChance - ServerVarsModel.adsDiamondsChance - ServerVarsModel.adsHandMidasChance;
			// Once the fairy diamond cap is reached, diamonds are left out and coins, Midas and
			// mana refill split the roll into thirds.
			if (Singleton<PlayerModel>.instance.diamondReceivedFairy < Singleton<PlayerModel>.instance.diamondMaxFairy)
			{
				if (videoRoll < coinsChance)
				{
					fairyScript.fairyReward = FairyReward.VideoAdsCoins;
				}
				else if (videoRoll < coinsChance + ServerVarsModel.adsDiamondsChance)
				{
					fairyScript.fairyReward = FairyReward.VideoAdsDiamonds;
				}
				else if (videoRoll < coinsChance + ServerVarsModel.adsDiamondsChance + ServerVarsModel.adsHandMidasChance && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HandOfMidas))
				{
					fairyScript.fairyReward = FairyReward.ActiveSkillHandMidas;
				}
				else if (Singleton<PlayerModel>.instance.currentManaCap > 0f && Singleton<PlayerModel>.instance.currentMana / Singleton<PlayerModel>.instance.currentManaCap < ServerVarsModel.adsManaRefillPercentRequired)
				{
					fairyScript.fairyReward = FairyReward.VideoAdsManaRefill;
				}
				else
				{
					fairyScript.fairyReward = FairyReward.VideoAdsDiamonds;
				}
			}
			else if (videoRoll < 0.33f)
			{
				fairyScript.fairyReward = FairyReward.VideoAdsCoins;
			}
			else if (videoRoll < 0.66f)
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillHandMidas;
			}
			else
			{
				fairyScript.fairyReward = FairyReward.VideoAdsManaRefill;
			}
		}
		else
		{
			Singleton<AnalyticsModel>.instance.LogFairyShown();
			float rewardRoll = UnityEngine.Random.value;
			// Whatever drop coins leaves is cut into five equal slices, so a 0.5 coin chance gives
			// slices of 0.1. Because each bound is cumulative, a roll whose skill is already
			// active falls through to the next skill whose bound it is under, and finally to burst
			// damage or coins.
			float sliceChance = (1f - ServerVarsModel.fairyDropCoinsChance) / 5f;
			if (rewardRoll < ServerVarsModel.fairyDropCoinsChance)
			{
				fairyScript.fairyReward = FairyReward.DropCoins;
			}
			else if (rewardRoll < ServerVarsModel.fairyDropCoinsChance + sliceChance && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.CritBoost))
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillCritBoost;
			}
			else if (rewardRoll < ServerVarsModel.fairyDropCoinsChance + sliceChance * 2f && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HelperBoost))
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillHelperBoost;
			}
			else if (rewardRoll < ServerVarsModel.fairyDropCoinsChance + sliceChance * 3f && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost))
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillTapBoost;
			}
			else if (rewardRoll < ServerVarsModel.fairyDropCoinsChance + sliceChance * 4f && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.ShadowClone))
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillShadowClone;
			}
			else if (!Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.BurstDamage))
			{
				fairyScript.fairyReward = FairyReward.ActiveSkillBurstDamage;
			}
			else
			{
				fairyScript.fairyReward = FairyReward.DropCoins;
			}
		}
		if (this.FairyEnteredDelegate != null)
		{
			this.FairyEnteredDelegate(this.isVideo);
		}
		return true;
	}

	public double GetFairyGoldAmount()
	{
		// Gold worth fairyCoinChestersonCount times the monster model's Chesterson gold.
		return Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.fairyCoinChestersonCount;
	}

	public double GetFairyAdsGoldAmount()
	{
		// A tenth of the total make-it-rain amount, so 1,000,000 gives 100,000; FairyPanelScript
		// shows this amount for a coin video.
		return Singleton<PerkModel>.instance.GetTotalMakeItRainAmount() * 0.1;
	}

	/// <summary>
	/// Lifetime timer started by SpawnFairy.
	/// </summary>
	private IEnumerator FlyAway(FairyScript fairyScript, float time)
	{
		yield return new WaitForSeconds(time);
		// Skips the fairy if it was already destroyed, for example by FlyAwayAllFaires or when it
		// was caught; a caught one still leaves the list.
		if (fairyScript != null)
		{
			fairyScript.FlyOffScreenAndDestroy();
		}
		this.fairyScripts.Remove(fairyScript);
		yield break;
	}

	/// <summary>
	/// Prestige sends every live fairy away.
	/// </summary>
	private void PrestigeHandler()
	{
		this.FlyAwayAllFaires();
	}
}
