/*
 * Shows or hides the daily-reward button by polling DailyRewardModel every 15 seconds, and opens
 * the reward panel when the button is tapped. Polling starts only when StartDailyRewardTimer is
 * called and either test mode is on or the player has prestiged or reached the unlock stage.
 */
using UnityEngine;

public class DailyRewardButton : MonoBehaviour
{	
	public tk2dUIItem dailyRewardButton;
	/// <summary>
	/// Ensures a single polling loop; nothing here sets it back to false.
	/// </summary>
	private bool startedDailyRewardTimer;

	// Use this for initialization
	void Awake()
	{
		startedDailyRewardTimer = false;

		dailyRewardButton.OnClick += DailyRewardButtonClickHandler;
	}

	public void StartDailyRewardTimer()
	{
		if ( !startedDailyRewardTimer )
		{
			if ( GameModel.isTestMode )
			{
				startedDailyRewardTimer = true;
				// A zero delay checks at once, then every 15 seconds.
				InvokeRepeating( "CheckDailyRewardsAvailable", 0f, 15f );
			}
			else
			{
				if ( Singleton<AchievementModel>.instance.GetAchievmentInfo( AchievementType.PrestigeCount ).progress > 0 ||
					 Singleton<AchievementModel>.instance.GetAchievmentInfo( AchievementType.ReachStage ).progress >= ServerVarsModel.unlockStageDailyRewards )
				{
					startedDailyRewardTimer = true;
					InvokeRepeating( "CheckDailyRewardsAvailable", 0f, 15f );
				}
			}
		}
	}

	void CheckDailyRewardsAvailable()
	{
		// Collectable states slide the button in; collected-today or error slide it out.
		switch ( Singleton<DailyRewardModel>.instance.GetCollected() )
		{
			case DailyRewardState.CAN_COLLECT_TODAY:
			case DailyRewardState.MISSED_COLLECT_RESET:
				MoveDailyRewardButton( true );
				break;

			case DailyRewardState.COLLECTED_TODAY:
			case DailyRewardState.ERROR:
				MoveDailyRewardButton( false );
				break;
		}
	}

	void DailyRewardButtonClickHandler()
	{
		Singleton<AudioController>.instance.PlaySound( SoundEnum.TapButton1, AudioGroupEnum.SoundEffects );
		// The panel receives a callback that slides the button out.
		Singleton<PanelModel>.instance.CreateDailyRewardPanel(() => { MoveDailyRewardButton( false ); });
	}

	void MoveDailyRewardButton( bool moveIn )
	{
		// Checked before moving, so the sound plays only when the position really changes and the
		// game is loaded.
		bool moves = dailyRewardButton.GetComponent<UILocationInfo>().isIn != moveIn;
		GHTool.MoveUI( dailyRewardButton.gameObject, moveIn );
		if (moves && GameController.isGameLoaded)
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}
}
