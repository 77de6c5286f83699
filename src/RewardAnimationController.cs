/*
 * Plays reward reveal animations on a dark overlay screen, in batches of up to five rewards per
 * screen. The public overloads turn a single reward or a list into a filtered list and start the
 * StartRewardAnimation coroutine. The coroutine waits until no screen is active, then builds the
 * screen and solos the special audio. For each batch it lays out RewardPS objects and starts one
 * animation per reward, then waits until RewardPSEndedHandler reports that the whole batch has
 * ended. State is shared between runs through rewardScreen, rewardPSList, allItemsIndex and
 * doNextAnimation, so a second request waits for the first screen to be destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RewardAnimationController : Singleton<RewardAnimationController>
{
	public GameObject HUD_GO;
	public GameObject rewardScreenPrefab; // The prefab that contains the RewardScreen prefab that holds the dark screen (we want to keep the AudioController)
	public GameObject rewardPSPrefab;
	public System.Action RewardAnimationEndedDelegate;
	
	private static readonly int MAX_NUMBER_OF_REWARDS_PER_SCREEN = 5;
	private GameObject rewardScreen;
	private RewardScreenScript rewardScreenScript;
	private List<RewardPS> rewardPSList = new List<RewardPS>();
	private int numAnimationsEnded;
	private int allItemsIndex;
	private bool doNextAnimation;
	private AudioSource bgSound;

	private void Start()
	{
		numAnimationsEnded = 0;
		allItemsIndex = 0;
		doNextAnimation = false;
	}

	public void DoRewardAnimation(RewardAnimationType rewardAnimationType, string name = null, string imageName = null, System.Action psEndedAction = null, int rewardValue = 2, System.Action entireAnimationEndedAction = null)
	{
		// Wraps the arguments in a RewardAnimationInfo, which fills in a default name and image
		// when these are not given.
		DoRewardAnimation(new RewardAnimationInfo(rewardAnimationType, name, imageName, psEndedAction, rewardValue), entireAnimationEndedAction);
	}
	
	public void DoRewardAnimation(RewardAnimationInfo rewardAnimationInfo, System.Action entireAnimationEndedAction = null)
	{
		if (rewardAnimationInfo == null)
		{
			GHDebug.LogError("RewardAnimationInfo is null");
			return;
		}
		
		List<RewardAnimationInfo> rewardAnimationInfoList = new List<RewardAnimationInfo>();
		rewardAnimationInfoList.Add(rewardAnimationInfo);

		DoRewardAnimation(rewardAnimationInfoList, entireAnimationEndedAction);
	}
	
	//-pass in the End Action for the last reward animation!
	public void DoRewardAnimation(List<RewardAnimationInfo> rewardAnimationInfoList, System.Action entireAnimationEndedAction = null, int numberOfRewardsPerScreen = 5)
	{
		if (rewardAnimationInfoList == null)
		{
			GHDebug.LogError("RewardAnimationInfoList is null");
			return;
		}
		
		if (rewardAnimationInfoList.Count == 0)
		{
			GHDebug.LogError("RewardAnimationInfoList is empty");
			return;
		}
		
		// Out-of-range sizes are rejected outright rather than clamped, so nothing plays.
		if (numberOfRewardsPerScreen < 1 || numberOfRewardsPerScreen > MAX_NUMBER_OF_REWARDS_PER_SCREEN)
		{
			GHDebug.LogError("numberOfRewardsPerScreen must be in between 1 and " + MAX_NUMBER_OF_REWARDS_PER_SCREEN + " inclusive, numberOfRewardsPerScreen was " + numberOfRewardsPerScreen);
			return;
		}

		// Skip null entries, limit the number of rewards per screen
		Singleton<RewardAnimationController>.instance.StartCoroutine(
			Singleton<RewardAnimationController>.instance.StartRewardAnimation(
				rewardAnimationInfoList.Where(info => info != null).ToList(),
				entireAnimationEndedAction,
				numberOfRewardsPerScreen
				)
			);
	}
	
	//-pass in the End Action for the last reward animation!
	// This is a coroutine
	protected IEnumerator StartRewardAnimation(List<RewardAnimationInfo> rewardAnimationInfoList, System.Action entireAnimationEndedAction = null, int numberOfRewardsPerScreen = 5)
	{
		WaitForSeconds waitTime1 = new WaitForSeconds(0.5f);
		WaitForSeconds waitTime2 = new WaitForSeconds(0.1f);

		// A non-null screen means another run is still playing; this run polls every half second
		// until that screen has been destroyed.
		while (rewardScreen != null)
			yield return waitTime1;

		rewardScreen = Instantiate(rewardScreenPrefab);
		rewardScreen.transform.SetParent(HUD_GO.transform, false);
		
		Vector3 pos = rewardScreen.transform.localPosition;
		// Places the overlay at the current panel depth, offset by PANEL_DELTA_Z.
		pos.z = PanelModel.GetCurrentPanelZ() - GHConst.PANEL_DELTA_Z; 
		rewardScreen.transform.localPosition = pos;
		rewardScreenScript = rewardScreen.GetComponent<RewardScreenScript>();
		
		//Action that fires when you click on the dark background
		rewardScreenScript.darkScreenClickedDelegate += () => { 
			// Subscribed on each new screen instance, so clicks are forwarded only while this
			// run's screen exists.
			Singleton<RewardAnimationController>.instance.StartCoroutine( DarkScreenClickedHandler());
		};
		
		Singleton<AudioController>.instance.SoloSpecialMixer(); // mute all other sounds when we do a special sound
		bgSound = Singleton<AudioController>.instance.PlaySound(SoundEnum.RewardSoundBG, AudioGroupEnum.Special);		
		bgSound.pitch = 0.87f;
		bgSound.loop = true;

		Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.Special);
		
		while (rewardAnimationInfoList.Count > allItemsIndex)
		{
			// The batch size is the smaller of what is left and the per-screen limit, for example
			// 7 rewards at 5 per screen give a batch of 5 and then a batch of 2.
			AddRewardPSGameObjects(System.Math.Min(rewardAnimationInfoList.Count - allItemsIndex , numberOfRewardsPerScreen));
			
			for (int i = 0; i < rewardPSList.Count; i++)
			{
				rewardPSList[i].gameObject.SetActive(true);
				// Every RewardPS in the batch is already in rewardPSList before the first
				// animation starts, so the end count is compared against the full batch size.
				rewardPSList[i].RewardPSEndedDelegate += RewardPSEndedHandler;

				rewardPSList[i].DoRewardPSAnimation(rewardAnimationInfoList[allItemsIndex]);
				allItemsIndex++;
				Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice2, AudioGroupEnum.Special);
				yield return waitTime2; // added actual 'bling' FX
			}
			
			// doNextAnimation is set by RewardPSEndedHandler once the whole batch has ended;
			// clearing it again makes the next batch wait for its own animations.
			while (!doNextAnimation)
				yield return waitTime2;
			
			doNextAnimation = false;
		}
		
		Destroy(rewardScreen);
		// Resetting the index lets the next run start from its first reward.
		allItemsIndex = 0;

		if (entireAnimationEndedAction != null)
			entireAnimationEndedAction();
		
		if (RewardAnimationEndedDelegate != null)
			RewardAnimationEndedDelegate();

		Singleton<AudioController>.instance.FadeOutSound(bgSound, 0.65f);

		Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.Special);
		
		Singleton<AudioController>.instance.UnSoloSpecialFade(); // unmute all other sounds when we finish the special sound
	}
	
	protected void RewardPSEndedHandler()
	{
		// Counts finished animations and, once it reaches the batch size, unsubscribes and
		// destroys the batch, resets the counter and lets the coroutine move on.
		numAnimationsEnded++;
		
		if (numAnimationsEnded == rewardPSList.Count)
		{
			numAnimationsEnded = 0;
			
			for (int i = 0; i < rewardPSList.Count; i++)
			{
				rewardPSList[i].RewardPSEndedDelegate -= RewardPSEndedHandler;
				Destroy(rewardPSList[i].gameObject);
			}
			rewardPSList.Clear();
			doNextAnimation = true;
		}
	}

	protected IEnumerator DarkScreenClickedHandler()
	{
		WaitForSeconds waitTime = new WaitForSeconds(0.1f);

		// Forwards the click to each reward in turn, 0.1 seconds apart.
		for (int i = 0; i < rewardPSList.Count; i++)
		{
			RewardPS rewardPS = rewardPSList[i].GetComponent<RewardPS>();
			rewardPS.DarkScreenClickedHandler();
			yield return waitTime;
		}
	}
	
	protected void AddRewardPSGameObjects(int count)
	{
		// The coroutine always asks for between 1 and 5 rewards, so these branches only catch
		// direct misuse.
		if (count <= 0)
		{
			GHDebug.LogError("No new items to animate");
			return;
		}
		else if (count > MAX_NUMBER_OF_REWARDS_PER_SCREEN)
		{
			GHDebug.LogError("Can only animate at most 5 new items at a time");
			return;
		}

		if (count == 1)
		{
			// Offsets are added to the prefab's own local position, not assigned. A single reward
			// sits 4 units up, three rewards form a triangle and four rewards form a two-by-two
			// grid.
			MoveGOLocalPosition(AddRewardPSToScene(), 0, 4);
		}
		else if (count == 2)
		{
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, 0);
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, 0);
		}
		else if (count == 3)
		{
			MoveGOLocalPosition(AddRewardPSToScene(), 0, 3);
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, -3);
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, -3);
		}
		else if (count == 4)
		{
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, -3);
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, -3);
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, 3);
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, 3);
		}
		else if (count == 5)
		{
			float aspect = Singleton<HUD>.instance.HUDCamera.aspect;
			// The vertical spacing shrinks on wider screens, for example aspect 1.5 gives 3.375 /
			// 1.5 = 2.25. A zero aspect uses 4.5 to avoid dividing by zero.
			float yOffset = aspect == 0 ? 4.5f : 3.375f / aspect;
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, -yOffset);
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, -yOffset);
			MoveGOLocalPosition(AddRewardPSToScene(), 0, 0);
			MoveGOLocalPosition(AddRewardPSToScene(), 2.75f, yOffset);
			MoveGOLocalPosition(AddRewardPSToScene(), -2.75f, yOffset);
		}
	}
	
	protected GameObject AddRewardPSToScene()
	{
		GameObject rewardPSGO = Instantiate(rewardPSPrefab);
		// Parented with worldPositionStays false, so the prefab keeps its local layout relative to
		// the screen; the screen must exist before this call.
		rewardPSGO.transform.SetParent(rewardScreen.transform, false);
		rewardPSList.Add(rewardPSGO.GetComponent<RewardPS>());
		return rewardPSGO;
	}
	
	protected void MoveGOLocalPosition(GameObject GO, float x, float y)
	{
		GO.transform.localPosition = new Vector3(GO.transform.localPosition.x + x, 
		                                         GO.transform.localPosition.y + y, 
		                                         GO.transform.localPosition.z);
	}
}
