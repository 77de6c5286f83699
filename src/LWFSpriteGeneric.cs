using UnityEngine;
using System;

/// <summary>
/// LWF sprite with animation string written with enums for quick usage
/// </summary>
/// <typeparam name="T">Enum type for all animation string in the LWF file</typeparam>
public class LWFSprite<T> : LWFSprite where T : IConvertible, IFormattable, IComparable
{
	public T defaultAnimation;

	new public Action<T> animationStartDelegate;
	new public Action<T> animationCompleteDelegate;
	new public Action<T> animationEventDelegate;

	public T currentAnimation
	{
		get { return currentAnimationClip != null ? GHTool.GetEnum<T>(currentAnimationClip.animInfo.animation) : default(T); }
	}

	public virtual LWFAnimationInfo GetLWFAnimationInfo(T anim)
	{
		return GetLWFAnimationInfo(GHTool.GetEnumString(anim));
	}

	/// <summary>
	/// Bridges the base string delegates to the typed ones; each call adds them again, so calling
	/// Initialize twice fires typed delegates twice.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// Converts animation string to enum for AnimationStartDelegate
		base.animationStartDelegate += (string anim) =>
		{
			if (this.animationStartDelegate != null)
				this.animationStartDelegate(GHTool.GetEnum<T>(anim));
		};

		// Converts animation string to enum for AnimationCompleteDelegate
		base.animationCompleteDelegate += (string anim) =>
		{
			if (this.animationCompleteDelegate != null)
				this.animationCompleteDelegate(GHTool.GetEnum<T>(anim));
		};

		// Converts animation string to enum for AnimationEventDelegate
		base.animationEventDelegate += (string anim) =>
		{
			if (this.animationEventDelegate != null)
				this.animationEventDelegate(GHTool.GetEnum<T>(anim));
		};

		// Play Default animation for the sprite

		if (playOnStart)
		{
			if (loopedOnStart)
			{
				PlayAnimation(defaultAnimation, LWFAnimationClipType.Loop);
			}
			else
			{
				PlayAnimation(defaultAnimation, LWFAnimationClipType.PlayOnce);
			}
		}
	}

	public bool AnimationInfoExists(T anim)
	{
		string animID = GetAnimationID();
		string animString = GHTool.GetEnumString(anim);

		return allAnimations.ContainsKey(animID) && allAnimations[animID].ContainsKey(animString);
	}

	/// <summary>
	/// Plays the animation.
	/// </summary>
	/// <param name="anim">Animation.</param>
	/// <param name="animType">Animation Type.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void PlayAnimation(T anim, LWFAnimationClipType animType, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		PlayAnimation(GHTool.GetEnumString(anim), animType, offset, onAnimStart, onAnimEnd);
	}

	/// <summary>
	/// Queues the animation.
	/// </summary>
	/// <param name="anim">Animation.</param>
	/// <param name="animType">Animation Type.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="onAnimStart">On anim start.</param>
	/// <param name="onAnimEnd">On anim end.</param>
	public virtual void QueueAnimation(T anim, LWFAnimationClipType animType, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null)
	{
		QueueAnimation(GHTool.GetEnumString(anim), animType, offset, onAnimStart, onAnimEnd);
	}

	/// <summary>
	/// Sets the default animation.
	/// </summary>
	/// <param name="anim">Animation.</param>
	public virtual void SetDefaultAnimation(T anim)
	{
		defaultAnimation = anim;
	}
}
