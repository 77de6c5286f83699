/*
 * Turns drag input into swipe attacks. Every drag event moves a particle effect to the touch point
 * and plays it; distance builds up across moves, and each time it passes the server-set threshold
 * a swipe attack fires, limited by LimitInputScript to the server's taps per second.
 */
using UnityEngine;

public class SwipingController : DraggableObject 
{
	public bool canDoSwiping = false;
	public string testString = string.Empty;
	Vector2 lastPosition = Vector2.zero;
	public ParticleSystem swipingPS;
	float totalDistance = 0; //keeps track of how far player has swiped thus far
	public LimitInputScript limitInputScript;

	void Start()
	{
		// Cooldown is the inverse of the rate; for example 10 taps per second gives 0.1 s between
		// attacks.
		limitInputScript.SetMaxInputsPerSec(ServerVarsModel.tapsPerSecond);
		limitInputScript.SetCoolDownDuration(1f/ServerVarsModel.tapsPerSecond);
	}

	public override void DragAction(TouchType touchType, Vector3 position)
	{
        // When swiping is off the base drag handling and the effect are skipped as well.
        if (!canDoSwiping) return;
		base.DragAction (touchType, position);
		if(touchType == TouchType.Began)
		{
			totalDistance = 0;
			lastPosition = position;
		}
		else
		{
			// For example moves of 0.4 against a threshold of 1 fire on the third move, at 1.2.
			totalDistance += ((Vector2)position - lastPosition).magnitude;
			if(totalDistance > ServerVarsModel.swipeAttackSpeed)
			{
				// Reset even when the limiter refuses, so a blocked swipe does not carry distance
				// over to the next one.
				totalDistance = 0;
                if (limitInputScript.InputAllowed())
                {
					limitInputScript.IncrementTapCount();
                       
					Singleton<PlayerController>.instance.DoSwipeAttack();

					// The delegate is null-checked because it has no subscribers until one is
					// added.
					if(Singleton<TouchController>.instance.SwipeAttackedDelegate != null)
					{
						Singleton<TouchController>.instance.SwipeAttackedDelegate(position);
					}
                }
			}
			lastPosition = position;
		}
		
		
		// Only the effect's depth is overridden; x and y follow the touch.
		position.z = GHConst.SWIPE_Z;
		swipingPS.transform.position = position;        
		swipingPS.Play();
	}
	public void SetCanDoSwiping(bool doSwiping)
	{
		canDoSwiping = doSwiping;
	}
}
