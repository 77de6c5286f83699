/*
 * Runs the daily-reward panel: it sets up the slots, highlights the next day to collect, describes
 * its reward, counts down to the next UTC midnight and sends the collect request. The next day is
 * always dailyRewardDayNumberLastCollected modulo NUMBER_OF_DAYS plus one, so after the last day
 * of the cycle it wraps to day 1. resetCollected maps the model's state onto the collect button.
 * The server callback writes the new progress into DailyRewardModel, refreshes the slots and runs
 * the action passed to Init when rewards arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;

public class DailyRewardPanelScript : PanelScript
{
	/// <summary>
	/// Returned by ScreenBlocker.Add and removed in DailyRewardCallback once the server answers.
	/// </summary>
	private int screenBlockerId;

	public int numDailySlots = 14;

	private List<DailyRewardSlot> slots = new List<DailyRewardSlot>();


	public tk2dSprite banner;
	public TextMeshPro bannerDescription;
	public GameObject dailyRewardSlotPrefab;
	public GameObject[] DailyRewardSlots;
	private GameObject[] dailyRewardSlots;

	private Vector3 spawnPosition;
	public tk2dSprite descriptionIcon;
	public TextMeshPro descriptionTitleDayNumber;
	public TextMeshPro descriptionText;
	public tk2dUIItem collectButton;
	public tk2dSprite collectButtonSprite;
	public TextMeshPro collectButtonText;
	private Vector3 collectPosition;
	public tk2dSprite slotBorder;
	public TextMeshPro timerText;
	protected DailyRewardSlot selectedSlot;

	/// <summary>
	/// Next UTC midnight, the target of the countdown.
	/// </summary>
	private DateTime tomorrow;
	private TimeSpan timer;

	/// <summary>
	/// Replaced by a localized template in Start; its {0} receives the coloured time.
	/// </summary>
	private string timerPrefix = "{0}";

	/// <summary>
	/// Set through Init and may be null.
	/// </summary>
	private Action onCollectAction;

	public void Start()
	{
		Singleton<LocalizationModel>.instance.SetFont(bannerDescription);
		Singleton<LocalizationModel>.instance.SetFont(descriptionTitleDayNumber);
		Singleton<LocalizationModel>.instance.SetFont(descriptionText);
		Singleton<LocalizationModel>.instance.SetFont(collectButtonText);
		Singleton<LocalizationModel>.instance.SetFont(timerText);

		timerPrefix = LocalizationModel.GetLocalizedString("DAILY_REWARD_NEXT_REWARD");

		bannerDescription.text = LocalizationModel.GetLocalizedString("DAILY_REWARD_DESC");

		collectButton.OnClick += CollectButtonHandler;

		// At 22:30 UTC, tomorrow is 00:00 of the next day and timer is 1:30:00.
		tomorrow = GHTime.currentTimeUTC.AddDays(1.0).Date;
		timer =  tomorrow - GHTime.currentTimeUTC;

		resetCollected();

		title.text = LocalizationModel.GetLocalizedString("DAILY_REWARDS");

		// After more than 7 collected days, the second banner is shown.
		if( Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected > 7)
		{
			banner.SetSprite("Daily-Reward-Banner-2");			
		}

		for ( int i = 0; i<DailyRewardSlots.Length; i++ )
		{
			DailyRewardSlot slot = DailyRewardSlots[i].GetComponent<DailyRewardSlot>();
			slot.setDailyRewardsPanel(GetComponent<DailyRewardPanelScript>());
			// Day numbers are 1-based, so element i shows day i+1.
			slot.LoadInfo(i+1);
			slot.setDailyRewardsPanel(this);

			// Selects index lastCollected % NUMBER_OF_DAYS, which shows the next day: 3 collected
			// selects index 3 (day 4), 14 collected selects index 0 (day 1).
			if(i == (Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected%Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS))
			{
				setSelectedSlot(slot);
			}

			slots.Add(slot);
		}
	}

	public void Init( Action onCollectAction = null )
	{
		this.onCollectAction = onCollectAction;
	}

	public void resetCollected()
	{
		switch ( Singleton<DailyRewardModel>.instance.GetCollected() )
		{
			case DailyRewardState.COLLECTED_TODAY:
				// Already collected today: disabled and drawn at half alpha.
				collectButton.enabled = false;
				collectButtonSprite.color = collectButtonSprite.color.getColorWithAlpha( 0.5f );
				collectButtonText.color = collectButtonText.color.getColorWithAlpha( 0.5f );

				break;

			case DailyRewardState.CAN_COLLECT_TODAY:
				collectButton.enabled = true;
				collectButtonSprite.color = collectButtonSprite.color.getColorWithAlpha( 1f );
				collectButtonText.color = collectButtonText.color.getColorWithAlpha( 1f );

				break;

			case DailyRewardState.MISSED_COLLECT_RESET:
				// A missed day sets the counter back to 0, so selection goes to day 1; the
				// button's look is left unchanged.
				Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected = 0;

				break;

			case DailyRewardState.ERROR:
				break;
		}
	}


	public void ResetSlotData()
	{
		foreach ( DailyRewardSlot slot in slots )
		{
			slot.SetPanelStatus();
			// Same next-day rule as Start, compared with the slot's 1-based dayNumber.
			if(slot.dayNumber == (Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected%Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS)+1)
			{
				setSelectedSlot( slot );
			}
		}
	}

	void Update()
	{
		timer =  tomorrow - GHTime.currentTimeUTC;
		// Midnight passed while the panel stayed open: set a new target, re-evaluate state and
		// slots, and alert the player.
		if ( timer.Ticks < 0 )
		{
			// if you've been logged out - the game doesn't update - this is a fail safe
			tomorrow = GHTime.currentTimeUTC.AddDays(1.0).Date;
			resetCollected();
			ResetSlotData();
			Singleton<PanelModel>.instance.CreateAlertPanel( LocalizationModel.GetLocalizedString("DAILY_REWARD_EXPIRED_TITLE"), 
				LocalizationModel.GetLocalizedString("DAILY_REWARD_EXPIRED") );
		}

		// Hours, minutes and seconds are padded to two digits, e.g. 01:05:09; the span is under a
		// day, so Hours is the full hour count.
		timerText.text = timerPrefix.Format( "<#A5F430FF>" + "{0:D2}:{1:D2}:{2:D2}".Format(timer.Hours, timer.Minutes, timer.Seconds) + "</color>");

	}

	public void CollectButtonHandler()
	{
		// Collects only when the highlighted slot is the next day and nothing was collected today;
		// otherwise the tap just re-highlights the next-day slot.
		if(selectedSlot.dayNumber == (Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected%Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS)+1 && Singleton<DailyRewardModel>.instance.GetCollected() != DailyRewardState.COLLECTED_TODAY)
		{
			Singleton<AudioController>.instance.PlaySound( SoundEnum.TapButton1, AudioGroupEnum.SoundEffects );
			//Talk to the server to say you have collected
			screenBlockerId = ScreenBlocker.Add(0f);

			if(selectedSlot.info.type == DailyRewardPrizeType.EQUIPMENT)
			{
				// For equipment rewards, the result of GetRemoveAbleList(1) is passed in both
				// argument positions.
				ServerAPI.CollectDailyReward( Singleton<EquipmentModel>.instance.GetRemoveAbleList( 1 ), DailyRewardCallback, Singleton<EquipmentModel>.instance.GetRemoveAbleList( 1 ) );
			}
			else
			{
				ServerAPI.CollectDailyReward (DailyRewardCallback);
			}
		}
		else
		{
			Singleton<AudioController>.instance.PlaySound( SoundEnum.TapButton1, AudioGroupEnum.SoundEffects );
			foreach ( DailyRewardSlot slot in slots )
			{
				if(slot.dayNumber == (Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected%Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS)+1)
				{
					setSelectedSlot( slot );
				}
			}
		}

		// Runs right after the request is sent, before the server answers, so it shows the state
		// from before collection.
		resetCollected();
	}

	public void setSelectedSlot(DailyRewardSlot slot)
	{
		selectedSlot = slot;
		slotBorder.transform.position = slot.transform.position;
		slotBorder.transform.SetParent(slot.transform);
		SetDisplayRewardInfo(slot);
	}


	void DailyRewardCallback(ServerResponse result)
	{
		ScreenBlocker.Remove(screenBlockerId);

		if(result.IsSuccess)
		{
			collectPosition = selectedSlot.rewardImage.transform.position;

			// Progress comes from the server reply; a missing num_days becomes 0, which selects
			// day 1 again.
			Singleton<DailyRewardModel>.instance.dailyRewardDateLastCollected = result.GetValueOrEmpty<System.DateTime>("last_collected");
			Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected = result.GetValueOrDefault<int>("num_days", 0);
			resetCollected();
			ResetSlotData();

			if(result.GetValueOrDefault<bool>("did_collect", false))
			{
				// onCollectAction runs only when did_collect is true and the reply holds rewards.
				if(result.GetData().ContainsKey("rewards"))
				{
					GHDebug.Log("Reward Prizes", null);
					Singleton<TournamentModel>.instance.parseServerRewards(result, true);

					if ( onCollectAction != null )
					{
						onCollectAction();
					}
				}
			}
			else
			{
				GHDebug.Log("Could not collect", null);
			}
		}
		else if ( result.ErrorCode == "Unknown" )
		{
			GHDebug.Log("Could not connect to Internet", null);
		}
		else if ( result.ErrorCode == "404" )
		{
			GHDebug.Log( "Server Call not found on Server", null );
		}
	}

	void SetDisplayRewardInfo(DailyRewardSlot slot)
	{
		Singleton<LocalizationModel>.instance.SetFontAndText(descriptionTitleDayNumber, LocalizationModel.currentLanguage, string.Format(LocalizationModel.GetLocalizedString("DAILY_REWARD_DAY"), slot.info.dayNumber));

		// The body reads selectedSlot; setSelectedSlot assigns it before calling here, so it is
		// the same slot.
		switch ( slot.info.type )
		{
			case DailyRewardPrizeType.MONSTER_GOLD:
				descriptionIcon.SetSprite("Coin-Reward-Large");
				// Gold shown equals the amount multiplied by the current monster base gold,
				// formatted as a short number.
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_MonsterGold"), GHTool.ShowDoubleInShortString( selectedSlot.info.amount * Singleton<MonsterModel>.instance.GetMonsterBaseGold(), true ));
				break;

			case DailyRewardPrizeType.DIAMONDS:
				// 20 or fewer diamonds use the small icon; 21 or more use the medium one.
				if ( selectedSlot.info.amount <= 20 )
				{
					descriptionIcon.SetSprite("Diamonds-Small");
				}
				else
				{
					descriptionIcon.SetSprite("Diamonds-Medium");
				}
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_Diamonds"), selectedSlot.info.amount );
				break;

			case DailyRewardPrizeType.EQUIPMENT:
				descriptionIcon.SetSprite("Equipment");
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_Equipment"), selectedSlot.info.amount );
				break;

			case DailyRewardPrizeType.EGG:
				descriptionIcon.SetSprite("Egg");
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_Egg"), selectedSlot.info.amount );
				break;

			case DailyRewardPrizeType.PERK:
				descriptionIcon.SetSprite("Generic-Perk-Large");
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_Perk"), selectedSlot.info.amount );
				break;

			case DailyRewardPrizeType.HELPER_WEAPON:
				descriptionIcon.SetSprite("Helper-Weapon");
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_HelperWeapon"), selectedSlot.info.amount );
				break;

			case DailyRewardPrizeType.SKILL_POINT:
				descriptionIcon.SetSprite("Skill-Point");
				descriptionText.text = string.Format( LocalizationModel.GetLocalizedString("DAILY_REWARD_SkillPoint"), selectedSlot.info.amount );
				break;
		}

		// The font is set again after the text changes.
		Singleton<LocalizationModel>.instance.SetFont(descriptionText, LocalizationModel.currentLanguage);
	}
}
