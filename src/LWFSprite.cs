using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LWF;

/// <summary>
/// Runs in the editor too, so Awake and Initialize also fire outside play mode.
/// </summary>
[ExecuteInEditMode]
public class LWFSprite : LWFObject
{
	public LWFAsset animationBytesAsset = new LWFAsset();
	public LWFAsset animationTextureAsset = new LWFAsset();
	public LWFAsset animationFlagsAsset = new LWFAsset();
	public LWFAsset trackFlagsAsset = new LWFAsset();

	public float defaultScale = 1;
	public bool playOnStart = true;
	public bool loopedOnStart = true;

	public bool useAdditionalColor = false;
	public bool trackObject = false;

	public Action<string> animationStartDelegate;
	public Action<string> animationCompleteDelegate;
	public Action<string> animationEventDelegate;

	// --------------------------------------------//
	// Static
	// --------------------------------------------//

	// animation ID : [ animation name : [ anim info ]
	protected static Dictionary<string, Dictionary<string, LWFAnimationInfo>> allAnimations = new Dictionary<string, Dictionary<string, LWFAnimationInfo>>();

	// flag ID : [ frame number : postion ]
	protected static Dictionary<string, Dictionary<int, Vector3>> allTrackedPositions = new Dictionary<string, Dictionary<int, Vector3>>();
	protected static Dictionary<string, Dictionary<int, Vector3>> allTrackedRotations = new Dictionary<string, Dictionary<int, Vector3>>();

	// --------------------------------------------//
	// Animations
	// --------------------------------------------//

	protected Queue<LWFAnimationClip> animationQueue = new Queue<LWFAnimationClip>();

	protected float playSpeed = 1;
	protected int startFrame;
	protected int endFrame;
	private double time;

	public bool isLoaded
	{
		get { return lwf != null; }
	}
	public bool isPlaying
	{
		get { return isLoaded ? lwf.rootMovie.playing : false; }
	}

	public int currentFrame
	{
		get { return isLoaded ? lwf.rootMovie.currentFrame : 1; }
	}

	public LWFAnimationClip currentAnimationClip
	{
		get;
		private set;
	}

	public float PlaySpeed
	{
		get { return playSpeed; }
	}

	// --------------------------------------------//
	// Implementation
	// --------------------------------------------//

	protected virtual void Awake()
	{
		transform.localScale = Vector3.one * defaultScale;

		Initialize();
	}

	public override void Update()
	{
		UpdateAnimation(Time.deltaTime);
	}

	/// <summary>
	/// Steps frames, starts the next queued clip, fires due events, then loops, ends or stops the
	/// current clip by its type.
	/// </summary>
	public void UpdateAnimation(float delta)
	{
		// Does nothing until the coroutine started by Initialize has loaded data into lwf.
		if (!callUpdate || lwf == null)
			return;

		// Step the animation frames forward
		if (isPlaying)
		{
			float time = delta * playSpeed;

			// Check if animation will go beyond the last frame
			// Clamp delta at excess
			float frame = (endFrame - currentFrame) * lwf.tick;
			if (time > frame)
			{
				UpdateLWF(frame);
			}
			else
			{
				UpdateLWF(time);
			}
		}

		// Check for action updates
		if (currentAnimationClip == null)
		{
			if (animationQueue.Count > 0)
			{
				currentAnimationClip = animationQueue.Dequeue();
			}
			if (currentAnimationClip != null)
			{
				startFrame = currentAnimationClip.animInfo.startFrame;
				endFrame = startFrame + currentAnimationClip.animInfo.frameCount - 1;

				// A negative offset counts back from the end: with startFrame 10, frameCount 20
				// and offset -1, endFrame is 29 and the clip starts on 29.
				int animFrame = currentAnimationClip.offset >= 0 ? startFrame + currentAnimationClip.offset : endFrame + currentAnimationClip.offset + 1;
				animFrame = Mathf.Clamp(animFrame, startFrame, endFrame);
				SetAnimationFrame(animFrame, true);

				if (currentAnimationClip.clipStartDelegate != null)
				{
					currentAnimationClip.clipStartDelegate();
				}
				if (animationStartDelegate != null)
				{
					animationStartDelegate(currentAnimationClip.animInfo.animation);
				}
			}
		}
		if (currentAnimationClip != null)
		{
			// Check for event calls
			while (currentAnimationClip.eventQueue != null && currentAnimationClip.eventQueue.Count > 0 && currentAnimationClip.eventQueue.Peek().eventStart <= currentFrame)
			{
				LWFEventInfo eventInfo = currentAnimationClip.eventQueue.Dequeue();
				if (animationEventDelegate != null)
				{
					animationEventDelegate(eventInfo.eventID);
				}
			}

			// Loop the Movie when the Clip type is Loop
			if (currentAnimationClip.clipType == LWFAnimationClipType.Loop)
			{
				if (currentFrame >= endFrame)
				{
					// Kept before Stop, because Stop clears currentAnimationClip and the complete
					// delegate still needs the name.
					LWFAnimationClip clip = currentAnimationClip;

					// A queued clip wins over looping: the loop ends at its last frame and the
					// next clip starts on the following update.
					if (animationQueue.Count > 0)
					{
						// Kill animation if there's a parallel anim queued
						Stop();
					}
					else
					{
						lwf.rootMovie.GotoAndPlay(startFrame);

						// Reset event queue
						if (currentAnimationClip.animInfo.eventList != null)
						{
							// The queue was drained by the last pass, so it is rebuilt for the new
							// loop; a clip built without an event list would still get one here.
							currentAnimationClip.eventQueue = new Queue<LWFEventInfo>(currentAnimationClip.animInfo.eventList);
						}
					}

					// Send Anim Complete Delegates
					if (animationCompleteDelegate != null)
					{
						animationCompleteDelegate(clip.animInfo.animation);
					}
				}
			}
			// End the current animation clip if it is complete
			else if (currentAnimationClip.clipType == LWFAnimationClipType.PlayOnce)
			{
				if (currentFrame >= endFrame)
				{
					LWFAnimationClip clip = currentAnimationClip;
					Stop();

					if (animationCompleteDelegate != null)
					{
						animationCompleteDelegate(clip.animInfo.animation);
					}
				}
			}
			// End the current animation clip if it is complete
			else if (currentAnimationClip.clipType == LWFAnimationClipType.Stop)
			{
				Stop();
			}
		}
	}

	// --------------------------------------------//
	// Generic Animations
	// --------------------------------------------//

	/**
	 * Initialize LWF
	 */
	public virtual void Initialize()
	{
		StartCoroutine("LoadLWF");

		if (playOnStart)
		{
			if (loopedOnStart)
			{
				PlayLoopedClip();
			}
			else
			{
				PlayClipOnce();
			}
		}
		else
		{
			Stop();
		}
	}

	/// <summary>
	/// Load the LWF file and associated assets into LWF layer
	/// </summary>
	protected virtual IEnumerator LoadLWF()
	{
		HashSet<string> loadingAssets = new HashSet<string>();

		// Queue loading of Animation Information
		if (!string.IsNullOrEmpty(animationFlagsAsset.assetPath))
		{
			loadingAssets.Add("AnimFlag");
			animationFlagsAsset.LoadAsset<TextAsset>((result) =>
			{
				loadingAssets.Remove("AnimFlag");

				if (result != null)
					LoadAnimationInfo(result);
				else
					Debug.LogError("Failed to load Animation Flags: " + animationFlagsAsset.assetPath);
			});
		}

		// Queue loading of Tracking Information
		if (!string.IsNullOrEmpty(trackFlagsAsset.assetPath))
		{
			loadingAssets.Add("TrackFlag");
			trackFlagsAsset.LoadAsset<TextAsset>((result) =>
			{
				loadingAssets.Remove("TrackFlag");

				if (result != null)
					LoadTrackingInfo(result);
				else
					Debug.LogError("Failed to load Track Flags: " + trackFlagsAsset.assetPath);
			});
		}

		// Queue loading of Bytes File
		TextAsset bytesFile = null;

		loadingAssets.Add("Bytes");
		animationBytesAsset.LoadAsset<TextAsset>((TextAsset result) =>
		{
			loadingAssets.Remove("Bytes");
			bytesFile = result;

			if (result == null)
				Debug.LogError("Failed to load Bytes File: " + animationBytesAsset.assetPath);
		});

		// Queue loading of Texture File
		Texture2D texture = null;

		loadingAssets.Add("Texture");
		animationTextureAsset.LoadAsset<Texture2D>((Texture2D result) =>
		{
			loadingAssets.Remove("Texture");
			texture = result;

			if (result == null)
				Debug.LogError("Failed to load Texture File: " + animationTextureAsset.assetPath);
		});

		// Waits for every callback, failed ones included; a failed bytes load stops here and
		// leaves lwf null, a failed texture load still reaches Load with a null value.
		while (loadingAssets.Count > 0)
		{
			yield return null;
		}
		if (bytesFile == null)
			yield break;

		Func<string, byte[]> m_lwfDataLoader = (filename) => { return bytesFile.bytes; };
		Func<string, Texture2D> m_textureLoader = (filename) => { return texture; };

		Load(animationBytesAsset.assetPath, animationTextureAsset.assetPath, string.Empty, 0, 0.00001f, 0, null, null, true, useAdditionalColor,
			null, null, null, m_lwfDataLoader, m_textureLoader, null, "LWF");
		// Scaled so the movie is one unit high; the transform scale from defaultScale then sets
		// its size.
		lwf.FitForHeight(1);
		// A whole-movie clip that Initialize queued before the load had no frames; it gets the
		// movie's frames now.
		if (animationQueue.Count > 0 && animationQueue.Peek().animInfo.frameCount <= 0)
			animationQueue.Peek().animInfo.frameCount = lwf.rootMovie.totalFrames;
	}

	/// <summary>
	/// Get all the animation information for a specific animation sequence
	/// Animation string is generated off the animation file name
	/// </summary>
	/// <returns>The animation info.</returns>
	/// <param name="animID">Animation ID.</param>
	public static Dictionary<string, LWFAnimationInfo> GetAnimationInfo(string animID)
	{
		if (allAnimations.ContainsKey(animID))
			return allAnimations[animID];

		return null;
	}

	/// <summary>
	/// Iterate through the Animation Data.
	/// Initialize and Stores the data in a LWFAnimationInfo for quick use in animations
	/// </summary>
	/// <param name="data">Data.</param>
	public virtual void LoadAnimationInfo(TextAsset data)
	{
		if (data == null)
		{
			Debug.LogError("Error: Failed to load animation flags. <" + GetType().ToString() + ">");
			return;
		}

		string animID = GetAnimationID();
		// Only the first sprite with a given ID parses the file; later sprites reuse the shared
		// entry, and their useAdditionalColor is not set from the file.
		if (allAnimations.ContainsKey(animID))
			return;

		allAnimations[animID] = new Dictionary<string, LWFAnimationInfo>();

		// Get all row data from TextAsset
		string rawData = data.text;
		// Rows end with '\n'; a trailing '\r' stays in the last column and is handled by ParseRow
		// or Convert.
		string[] animTimingRows = rawData.Split('\n');

		// PlayRate flag is ignored
		const string ADDITIONALCOLORS = "ADDITIONALCOLORS";
		const string EVENT = "EVENT";
		const char EVENT_SPLITTER = '|';

		foreach (string row in animTimingRows)
		{
			// Skip empty rows
			if (row.Trim() == string.Empty)
				continue;

			// Organization is 
			// 0 - Animation String
			// 1 - Frame Start - inclusive
			// 2 - Frame Count - inclusive
			string[] columns = GHTool.ParseRow(row);
			string animString = columns[0].Trim();
			// Convert.ToInt32 throws on a column that is not a number, which stops the parse and
			// leaves this ID only partly filled.
			int animStart = Convert.ToInt32(columns[1]);
			int animCount = Convert.ToInt32(columns[2]);

			if (animString == ADDITIONALCOLORS)
			{
				useAdditionalColor = true;
				continue;
			}

			LWFEventInfo eventInfo = null;

			// Check if flag is event
			if (animString.StartsWith(EVENT))
			{
				// Split animString either into EventID or ''
				string[] splitter = animString.Split(EVENT_SPLITTER);
				animString = splitter[1];
				eventInfo = new LWFEventInfo(splitter[2], animStart);
			}

			// Check that the animation name hasn't been recorded
			if (!allAnimations[animID].ContainsKey(animString))
			{
				allAnimations[animID][animString] = new LWFAnimationInfo();
			}

			LWFAnimationInfo animInfo = allAnimations[animID][animString];

			// Different processing between event calls and normal animations
			if (eventInfo != null)
			{
				if (animInfo.eventList == null)
					animInfo.eventList = new List<LWFEventInfo>();

				animInfo.eventList.Add(eventInfo);
			}
			else
			{
				// A later row with the same name overwrites the frame range, but events from
				// earlier rows are kept.
				animInfo.startFrame = animStart;
				animInfo.frameCount = animCount;
				animInfo.animation = animString;
			}
		}

		// Reorder event lists by chronological order
		foreach (string animKey in allAnimations[animID].Keys)
		{
			if (allAnimations[animID][animKey].eventList != null)
			{
				allAnimations[animID][animKey].eventList = allAnimations[animID][animKey].eventList.OrderBy(o => o.eventStart).ToList<LWFEventInfo>();
			}
		}
	}

	/// <summary>
	/// Iterate through the Tracking Data.
	/// Stores the tracked position and rotation per frame for quick look up
	/// </summary>
	/// <param name="data">Data.</param>
	public void LoadTrackingInfo(TextAsset data)
	{
		if (data == null)
		{
			Debug.LogError("Error: Failed to load track flags. <" + GetType().ToString() + ">");
			return;
		}

		string trackID = GetTrackID();
		// Like the animation data, the first sprite with this ID fills the shared tables and later
		// ones skip parsing.
		if (allTrackedPositions.ContainsKey(trackID) || allTrackedRotations.ContainsKey(trackID))
			return;

		allTrackedPositions[trackID] = new Dictionary<int, Vector3>();
		allTrackedRotations[trackID] = new Dictionary<int, Vector3>();

		// Get all row data from TextAsset
		string rawData = data.text;
		string[] trackTimingRows = rawData.Split('\n');

		foreach (string row in trackTimingRows)
		{
			// Skip empty rows
			if (row.Trim() == string.Empty)
				continue;

			// Organization is 
			// 0 - Frame
			// 1 - PositionX
			// 2 - PositionY
			// 3 - Rotation Z

			string[] columns = GHTool.ParseRow(row);
			int trackFrame = Convert.ToInt32(columns[0]);

			float x = (float)Convert.ToDouble(columns[1]);
			float y = (float)Convert.ToDouble(columns[2]);
			float r = (float)Convert.ToDouble(columns[3]);

			allTrackedPositions[trackID][trackFrame] = new Vector3(x, y);
			// The rotation column is in radians and is stored as degrees around Z for
			// localEulerAngles.
			allTrackedRotations[trackID][trackFrame] = Vector3.forward * r * Mathf.Rad2Deg;
		}
	}

	/// <summary>
	/// Plays a completely xplayed animation sequence.
	/// </summary>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void PlayClipOnce(int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		// Frame 1 is the first LWF frame; before loading, totalFrames is 0 and the clip gets the
		// movie's frames when LoadLWF ends.
		int totalFrames = lwf != null ? lwf.rootMovie.totalFrames : 0;
		PlayClipOnce(1, totalFrames, offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayClipOnce(int startFrame, int clipLength, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		PlayClipOnce(new LWFAnimationInfo(startFrame, clipLength), offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayClipOnce(LWFAnimationInfo animInfo, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		LWFAnimationClip clip = new LWFAnimationClip(animInfo, LWFAnimationClipType.PlayOnce, offset, onAnimStart, onAnimEnd);
		PlayClip(clip);
	}

	/// <summary>
	/// Plays a block of the animation clip repeatedly.
	/// </summary>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void PlayLoopedClip(int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		int totalFrames = lwf != null ? lwf.rootMovie.totalFrames : 0;
		PlayLoopedClip(1, totalFrames, offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayLoopedClip(int startFrame, int clipLength, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		PlayLoopedClip(new LWFAnimationInfo(startFrame, clipLength), offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayLoopedClip(LWFAnimationInfo animInfo, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		LWFAnimationClip clip = new LWFAnimationClip(animInfo, LWFAnimationClipType.Loop, offset, onAnimStart, onAnimEnd);
		PlayClip(clip);
	}

	/// <summary>
	/// Play the given animation clip.
	/// Empties the playback queue before playing the clip.
	/// </summary>
	/// <param name="animClip">ANIM clip.</param>
	public virtual void PlayClip(LWFAnimationClip animClip)
	{
		PlayClips(animClip);
	}

	/// <summary>
	/// Play the given animation clips in sequence.
	/// Empties the playback queue before playing the clips.
	/// </summary>
	/// <param name="animations">Animations.</param>
	public virtual void PlayClips(params LWFAnimationClip[] animations)
	{
		ClearQueue();
		currentAnimationClip = null;
		QueueClips(animations);
		// Starts the new clip now rather than on the next frame; delta time is added again, so
		// playback also steps forward.
		Update();
	}

	/// <summary>
	/// Queue the given animation clip at the end of the playback queue.
	/// </summary>
	/// <param name="animClip">ANIM clip.</param>
	public virtual void QueueClip(LWFAnimationClip animClip)
	{
		animationQueue.Enqueue(animClip);
	}

	/// <summary>
	/// Queue the given animation clips at the end of the playback queue.
	/// </summary>
	/// <param name="animations">Animations.</param>
	public virtual void QueueClips(params LWFAnimationClip[] animations)
	{
		for (int i = 0; i < animations.Length; i++)
		{
			QueueClip(animations[i]);
		}
	}

	/// <summary>
	/// Play the given animation clip.
	/// Empties the playback queue before playing the clip.
	/// </summary>
	/// <param name="anim">Animation.</param>
	/// <param name="animType">Animation Type.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void PlayAnimation(string anim, LWFAnimationClipType animType, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		LWFAnimationInfo animInfo = GetLWFAnimationInfo(anim);
		if (animInfo != null)
		{
			LWFAnimationClip clip = new LWFAnimationClip(animInfo, animType, offset, onAnimStart, onAnimEnd, animInfo.eventList);
			PlayClip(clip);
		}
	}

	/// <summary>
	/// Queue the given animation clip at the end of the playback queue.
	/// </summary>
	/// <param name="anim">Animation.</param>
	/// <param name="animType">Animation Type.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void QueueAnimation(string anim, LWFAnimationClipType animType, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		LWFAnimationInfo animInfo = GetLWFAnimationInfo(anim);
		if (animInfo != null)
		{
			LWFAnimationClip clip = new LWFAnimationClip(animInfo, animType, offset, onAnimStart, onAnimEnd, animInfo.eventList);
			QueueClip(clip);
		}
	}

	/// <summary>
	/// Gets the animation info given the animation string
	/// </summary>
	/// <returns>The LWF animation info.</returns>
	/// <param name="anim">Animation ID.</param>
	public virtual LWFAnimationInfo GetLWFAnimationInfo(string anim)
	{
		LWFAnimationInfo animInfo = null;
		string animID = GetAnimationID();
		if (allAnimations.ContainsKey(animID))
		{
			allAnimations[animID].TryGetValue(anim, out animInfo);
		}
		// Logs and returns null when the name or the whole ID is unknown; PlayAnimation and
		// QueueAnimation then do nothing.
		if (animInfo == null)
		{
			Debug.LogError("<" + anim + "> animation info does not exist");
		}
		return animInfo;
	}

	/// <summary>
	/// Gets the animation ID.
	/// Uses the type name if the Animation Flags is not specified
	/// </summary>
	/// <returns>The animation ID.</returns>
	public virtual string GetAnimationID()
	{
		if (animationFlagsAsset.assetPath.Length > 0)
			return animationFlagsAsset.assetPath;

		// substitute for ID
		return GetType().ToString();
	}

	/// <summary>
	/// Gets the track ID.
	/// Uses the type name if the Track Flags is not specified
	/// </summary>
	/// <returns>The track ID.</returns>
	public virtual string GetTrackID()
	{
		if (trackFlagsAsset.assetPath.Length > 0)
			return trackFlagsAsset.assetPath;

		// substitute for ID
		return GetType().ToString();
	}

	/// <summary>
	/// Sets the animation speed.
	/// </summary>
	/// <param name="speed">Speed.</param>
	public virtual void SetAnimationSpeed(float speed = 1)
	{
		playSpeed = speed;
	}

	/// <summary>
	/// Skips to the specified animation frame.
	/// </summary>
	/// <param name="frame">Frame.</param>
	/// <param name="play">If set to <c>true</c> play.</param>
	public virtual void SetAnimationFrame(int frame, bool play)
	{
		if (lwf != null)
		{
			if (play)
			{
				lwf.rootMovie.GotoAndPlay(frame);
			}
			else
			{
				lwf.rootMovie.GotoAndStop(frame);
			}

			UpdateLWF();
		}
	}

	/// <summary>
	/// Resume playback.
	/// </summary>
	public virtual void Play()
	{
		if (lwf != null)
		{
			lwf.rootMovie.Play();
		}
	}

	/// <summary>
	/// Pause playback.
	/// </summary>
	public override void Pause()
	{
		if (lwf != null)
		{
			lwf.rootMovie.Stop();
		}
	}

	/// <summary>
	/// Stop LWF playback.
	/// </summary>
	public virtual void Stop()
	{
		if (lwf != null)
		{
			lwf.rootMovie.Stop();
		}

		LWFAnimationClip animClip = currentAnimationClip;
		currentAnimationClip = null;

		if (animClip != null && animClip.clipEndDelegate != null)
			animClip.clipEndDelegate();
	}

	public virtual void ClearQueue()
	{
		animationQueue.Clear();
	}

	// --------------------------------------------//
	// LWF Utils
	// --------------------------------------------//

	/// <summary>
	/// Completely unloads this sprite.
	/// </summary>
	public void Unload()
	{
		lwfDestroyCallbacks.Clear();
		lwfLoadCallbacks = new List<Action<LWFObject>>();
		lwfDestroyCallbacks = new List<Action<LWFObject>>();

		LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadLWFData(animationBytesAsset.assetPath);
		lwf = null;
	}

	// --------------------------------------------//
	// Tracking Utils
	// --------------------------------------------//

	/// <summary>
	/// Main funciton to retrieve the object's current tracked position
	/// Position exists for efficient key-value look up
	/// </summary>
	/// <returns>The tracked item position.</returns>
	public Vector3 GetTrackedItemPosition()
	{
		if (trackObject)
		{
			Vector3 trackedPosition;
			// The indexer throws if tracking data for this ID was never loaded; a frame without a
			// row gives Vector3.zero.
			allTrackedPositions[GetTrackID()].TryGetValue(currentFrame, out trackedPosition);
			return trackedPosition;
		}

		return Vector3.zero;
	}

	/// <summary>
	/// Main function to retrieve the object's current tracked rotation
	/// Rotation exists for efficient key-value look up
	/// </summary>
	/// <returns>The tracke item rotation.</returns>
	public Vector3 GetTrackeItemRotation()
	{
		if (trackObject)
		{
			Vector3 trackedRotation;
			allTrackedRotations[GetTrackID()].TryGetValue(currentFrame, out trackedRotation);
			return trackedRotation;
		}

		return Vector3.zero;
	}
}
