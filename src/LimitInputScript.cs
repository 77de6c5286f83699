/*
 * Rate-limits taps. IncrementTapCount counts a tap only while InputAllowed holds, and starts a
 * cooldown. Update clears the count every second and ends the cooldown when its timer expires.
 */
using UnityEngine;

public class LimitInputScript : MonoBehaviour
{
	public float maxInputsPerSecond
	{
		get;
		private set;
	}

	public float coolDownDuration
	{
		get;
		private set;
	}

	public TouchEventDelegate limitedTouchEvent;

	private int currentTapsPerSecond;

	private float maxInputsPerSecTimer;
	private float coolDownTimer;

	private bool isInCoolDown;

	void Awake()
	{
		maxInputsPerSecond = 20;
		coolDownDuration = 0.01f;
	}

	void Update()
	{
		maxInputsPerSecTimer -= Time.deltaTime;
		coolDownTimer -= Time.deltaTime;

		if (maxInputsPerSecTimer < 0)
		{
			maxInputsPerSecTimer = 1;
			currentTapsPerSecond = 0;
		}

		if (coolDownTimer < 0)
		{
			// The timer restarts only on expiry, not when a tap is counted, so a tap's cooldown
			// lasts anywhere from zero to coolDownDuration.
			coolDownTimer = coolDownDuration;
			isInCoolDown = false;
		}
	}

	public void SetMaxInputsPerSec(int maxInputs)
	{
		maxInputsPerSecond = maxInputs;
	}

	public void SetCoolDownDuration(float duration)
	{
		coolDownDuration = duration;
	}

	public bool InputAllowed()
	{
		return !isInCoolDown && currentTapsPerSecond < maxInputsPerSecond;
	}

	public void IncrementTapCount()
	{
		if (InputAllowed())
		{
			isInCoolDown = true;
			currentTapsPerSecond++;
		}
	}
}
