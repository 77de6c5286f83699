/*
 * Drives one globin after it spawns. It drifts across the screen at a speed that covers one full
 * width in 25 seconds, bobs on a sine wave, blinks on a loop and counts taps under a cooldown.
 * Enough taps destroy it and drop coins. The hover, attacked and fly coroutines are started and
 * stopped by name, so those strings must match the method names.
 */
using UnityEngine;
using System.Collections;
using KingdomTapTapTitans.Debug;

public class GlobinScript : MonoBehaviour {

    #region Enums

    #endregion
    #region Variables

    public GlobinLWFSprite globinLWFSprite;
	public tk2dSprite globinSprite;
	public TouchableButton globinButton;

	public GameObject attackPSPrefab;

    private GlobinState globinState;

	private int tapCount;
	private int TAPS_TO_KILL = 30;

	private float tapCooldown = 0;															// timer for cooldown between taps
	private float tapCooldownTime = 0.1f;													// the cooldown time
	private float FLY_DURATION = 25;														// number of seconds to cross screen
	
	private float screenWidth;																// width of screen in Unity units
	private float flyDirection = 1;															// 1 = right, -1 = left
	private float hoverHeight;																// spawn height the hover bobs about
	private float unitMovePerSecond;														// number of Unity units to move per second

    #endregion

    #region MonoBehaviour Methods

    void Awake() {
        screenWidth = MainCamera.Instance.camera.orthographicSize * MainCamera.Instance.camera.aspect * 2; // actual width of screen -- sizeY * aspect gets half of the width, so * 2 for full
		// For example, a half-height of 9.6 and an aspect of 0.5625 give a width of 10.8 and a
		// speed of 0.432 units per second.
		unitMovePerSecond = screenWidth / FLY_DURATION; 
    }

    void Update() {
        // tap cooldown
        if (tapCooldown > 0) {
            // The cooldown counts down by frame time and is clamped at zero, so the click check
            // can simply test for <= 0.
            tapCooldown -= Time.deltaTime;
            if (tapCooldown < 0) {
                tapCooldown = 0;
            }
        }

        // Only x accumulates from frame to frame. The y position is rebuilt each frame as the
        // spawn height plus sin(Time.time), a bob of up to one unit either way, and z is kept.
        if (globinState == GlobinState.Hovering) {
            // globin flying
            Vector3 position = Vector3.zero;

            // linear increase
            float xPosition = unitMovePerSecond * Time.deltaTime;

            // create vector
            position = new Vector3(xPosition * flyDirection, hoverHeight + Mathf.Sin(Time.time), 0);

            // apply
            transform.localPosition = new Vector3(transform.localPosition.x + position.x, position.y, transform.localPosition.z);
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// The spawn height becomes the centre of the bob, and a globin spawned right of centre flies
    /// left. The tap cooldown is one over the server's taps-per-second value.
    /// </summary>
    public void InitAndFlyInGlobin(float time) {
		hoverHeight = transform.localPosition.y;
		flyDirection = 1;
		if(transform.position.x > 0) {
			flyDirection = -1;
		}
		PlayHoverAnimation();
		globinButton.OnClick += GlobinClickHandler;
        
		globinState = GlobinState.Hovering;

		tapCooldownTime = 1 / ServerVarsModel.tapsPerSecond;

		StartCoroutine("FlyInGoblin");
	}

	private void GlobinClickHandler() {
		// Taps during the cooldown are dropped entirely and are not counted.
		if(tapCooldown <= 0) {
			tapCooldown = tapCooldownTime;
			
			tapCount++;
			
			// The count is checked with > after it is incremented, so the 31st accepted tap kills
			// the globin; earlier taps play the hit animation.
			if(tapCount > TAPS_TO_KILL) {
				// kill globin
				KillGlobin();

				// add reward
				CoinsQueue.DropInGame(500,60);

			} else {
				// play attacked animation
				PlayAttackedAnimation();
			}
		}
    }

    // animation methods
    private void PlayHoverAnimation() {
		// Stopping before starting keeps only one running copy of each animation coroutine.
		StopCoroutine("PlayHoverAnimationHelper");
		StartCoroutine("PlayHoverAnimationHelper");
    }

    private void PlayAttackedAnimation() {
		StopCoroutine("PlayAttackedAnimationHelper");
		StartCoroutine("PlayAttackedAnimationHelper");
    }

    public void KillGlobin() {
		// Setting Dead first ends the movement branch in Update and the blink loop.
		globinState = GlobinState.Dead;
		StopCoroutine("PlayHoverAnimationHelper");
        StopCoroutine("FlyInGoblin");
        GameObject.Destroy(gameObject);
		globinButton.OnClick -= GlobinClickHandler;

    }

	private IEnumerator FlyInGoblin() {
		yield return new WaitForSeconds(25);
	}

	private IEnumerator PlayAttackedAnimationHelper() {
		// Shows the hit frame and spawns a particle effect at the globin's position. After 0.1 s
		// it restarts the hover loop, which restores the normal sprite.
		globinSprite.SetSprite("GlobinSprite2");
		
		GameObject ps = Instantiate(attackPSPrefab);
		ps.transform.position = new Vector3(transform.position.x, transform.position.y, -12.1f);
		
		yield return new WaitForSeconds(0.1f);
		
		PlayHoverAnimation();
	}

	private IEnumerator PlayHoverAnimationHelper() {
		// The waits are built once and reused. Each cycle holds the open frame for 4 s, then
		// blinks three times using 0.05 s frames.
		WaitForSeconds blinkFrame = new WaitForSeconds(0.05f);
		WaitForSeconds blinkInterval = new WaitForSeconds(4f);
		while (this.globinState == GlobinState.Hovering) {
			globinSprite.SetSprite("GlobinSprite1");
			yield return blinkInterval;
			globinSprite.SetSprite("GlobinSprite0");
			yield return blinkFrame;
			globinSprite.SetSprite("GlobinSprite1");
			yield return blinkFrame;
			globinSprite.SetSprite("GlobinSprite0");
			yield return blinkFrame;
			globinSprite.SetSprite("GlobinSprite1");
			yield return blinkFrame;
			globinSprite.SetSprite("GlobinSprite0");
			yield return blinkFrame;
			globinSprite.SetSprite("GlobinSprite1");
		}
	}


	#endregion
}

public class GlobinLWFSprite : LWFSprite<GlobinAnimations> {
	#region Variables

	#endregion
}
