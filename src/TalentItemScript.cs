/*
 * Shows one node of a talent tree: its level text, upgrade marker, highlight border and the branch
 * lines that lead from it. Outside code calls Init, Unlock, SetPrereqLocked, Highlight and
 * CanUpgrade to push state in, and the node keeps isUnlocked and prereqUnlocked to choose border
 * colours later. Most of these calls return at once while the object is inactive, so state pushed
 * while it is hidden is lost. Two coroutines, a looping pulse and a one-shot flash, share
 * upgradeEffectImage and replace each other through StopAllCoroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class TalentItemScript : MonoBehaviour {
    public TalentID skillTreeID;

    public Color originalBorderColor;
    public Color lockedBorderColor;
    public Color lockedMainIconColor;
    public GameObject highlightItem;
    tk2dSprite borderImage;    
    public TextMeshPro levelText;
    public GameObject[] unlockBranches;
    //beside main icon
    public GameObject upgradeIcon;
    public GameObject mainIcon;
    public string localizationTextHeader;
    public tk2dSprite upgradeEffectImage;
    private bool isUnlocked;
    private bool prereqUnlocked;

    private bool isTweening;


    /// <summary>
    /// Any reference left unset in the inspector is looked up by a fixed child name, so the prefab
    /// has to keep those child names. The border starts in its locked colour.
    /// </summary>
    void Awake() {
        if (highlightItem == null) {
            highlightItem = transform.FindChild("HighlightBorder").gameObject;
        }

        borderImage = highlightItem.GetComponent<tk2dSprite>();
        borderImage.color = lockedBorderColor;
        
        if (upgradeIcon == null) {
            upgradeIcon = transform.FindChild("UpgradeIcon").gameObject;
        }

        if (mainIcon == null) {
            mainIcon = transform.FindChild("SkillIcon").gameObject;
        }
        if (levelText == null) {
            levelText = transform.FindChild("LevelText").GetComponent<TextMeshPro>();
        }

        if(upgradeEffectImage == null) {
            upgradeEffectImage = transform.FindChild("UpgradeEffectImage").GetComponent<tk2dSprite>();
        }
    }

    public void Init(int level, bool isUnlocked) {

        SetLevelText( level.ToString() );
        IsUnlockBranches(isUnlocked);
    }

	public void SetLevelText( string level) {
		if( levelText != null ) {
			levelText.text = level.ToString();
		}
	}

    /// <summary>
    /// Gives every branch the unlocked or the locked border colour. Each entry must have a
    /// tk2dSprite.
    /// </summary>
    public void IsUnlockBranches(bool isUnlocked) {
        for (int i = 0; i < unlockBranches.Length; i++) {
            if (isUnlocked) {
                unlockBranches[i].GetComponent<tk2dSprite>().color = originalBorderColor;
            }
            else {
                unlockBranches[i].GetComponent<tk2dSprite>().color = lockedBorderColor;
            }
        }
    }


    /// <summary>
    /// The marker shows only when both the prerequisite is unlocked and canUpgrade is true.
    /// SetActive is called only when the wanted state differs from the current one.
    /// </summary>
    public void CanUpgrade(bool canUpgrade)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        // if gameobject disabled when getting canUpgrade, data stored would actually 1 level lower
        if( !upgradeIcon.gameObject.activeSelf ) {
            upgradeIcon.transform.localPosition = new Vector3( 0.6f, 0.5f, -0.2f);
        }
        if( upgradeIcon.activeInHierarchy != (prereqUnlocked && canUpgrade) )
        upgradeIcon.gameObject.SetActive(prereqUnlocked && canUpgrade);
    }
    

    public void Highlight(bool isHighlight) {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        // While highlighted the border is white. On un-highlight, a node whose prerequisite is
        // still locked returns to its own unlocked or locked colour, while the other case re-runs
        // the prerequisite check, which also tests the stage requirement.
        if (isHighlight) {
            highlightItem.SetActive(true);
            borderImage.color = Color.white;
        }
        else {
            //if prereq is locked, it is still locked and always locked on itself
            //  therefore should remain grayscale
            if (!prereqUnlocked) {
                if (isUnlocked) {
                    borderImage.color = originalBorderColor;
                }
                else {
                    borderImage.color = lockedBorderColor;
                }
            }

            //if pre-req is unlocked this is harcoded to unlock
            //  therefore should set the total borders
            else {
                SetPrereqLocked(prereqUnlocked);
            }
        }
    }


    public void Unlock(bool isUnlock) {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        // isUnlocked is stored here and read later by Highlight to pick the border colour.
        isUnlocked = isUnlock;
        if (levelText == null) {
            Debug.LogError(gameObject.name);
        }
        levelText.gameObject.SetActive(isUnlock);
        IsUnlockBranches(isUnlock);

        if (!isUnlock) {
            mainIcon.GetComponent<tk2dSprite>().color = lockedMainIconColor;
        }
        else {
            mainIcon.GetComponent<tk2dSprite>().color = Color.white;
        }
    }

    /// <summary>
    /// A true argument means the prerequisite is unlocked. The border takes its normal colour only
    /// when that is true and the stage requirement for skillTreeID is also met.
    /// </summary>
    public void SetPrereqLocked(bool isUnlocked) {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        prereqUnlocked = isUnlocked;
        if (prereqUnlocked && SkillTreeModel.instance.GetStageReqMet(skillTreeID) ) {
            borderImage.color = originalBorderColor;
        }
        else {
            borderImage.color = lockedBorderColor;
        }
    }


    public void StopTweenUpgrade() {
        StopAllCoroutines();
        isTweening = false;
        upgradeEffectImage.color = Color.clear;
    }

    /// <summary>
    /// The isTweening flag keeps repeated calls from restarting the pulse part way through. Only
    /// StopTweenUpgrade and BlinkUpgrade clear it.
    /// </summary>
    public void TweenUpgrade() {
        if( !isTweening ) {
            isTweening = true;
            StopAllCoroutines();
            StartCoroutine( TweenUpgradeIcon() );
        }        
    }

    /// <summary>
    /// Loops with no end, fading alpha from 0.1 up to 0.6 over 1.5 seconds and back down over 2.5
    /// seconds, until the coroutine is stopped or the object is disabled.
    /// </summary>
    IEnumerator TweenUpgradeIcon() {
        Color whiteWithAlpha = new Color( 1f, 1f, 1f, 0.6f );
        Color whiteNoAlpha = new Color( 1f, 1f, 1f, 0.1f );
        upgradeEffectImage.color = whiteNoAlpha;
        upgradeEffectImage.gameObject.SetActive( true );
        yield return new WaitForEndOfFrame();
        float colorFadeInTime = 1.5f;
        float colorFadeOutTime = 2.5f;
        float timer = 0f;

        while(true) {
            while( timer < colorFadeInTime ) {
                upgradeEffectImage.color = Color.Lerp( whiteNoAlpha, whiteWithAlpha, timer/colorFadeInTime );
                yield return null;
                timer += Time.deltaTime;
            }
                timer = 0f;
            while( timer < colorFadeOutTime ) {
                upgradeEffectImage.color = Color.Lerp( whiteWithAlpha, whiteNoAlpha, timer/colorFadeOutTime );
                yield return null;
                timer += Time.deltaTime;
            }
                timer = 0f;
            upgradeEffectImage.color = whiteNoAlpha;

        }
        
    }

    /// <summary>
    /// Clears the pulse flag, spawns the particle prefab as a child of this node and swaps the
    /// pulse for a one-shot flash.
    /// </summary>
    public void BlinkUpgrade() {
        isTweening = false;
        Instantiate( SkillTreeModel.instance.skillTreePS, transform, false );
        StopAllCoroutines();
        StartCoroutine( BlinkBackground() );
    }

    /// <summary>
    /// Fades from 0.7 alpha to 0 over 0.25 seconds, then hides the effect image.
    /// </summary>
    IEnumerator BlinkBackground() {
        Color whiteWithWeakAlpha = new Color( 1f, 1f, 1f, 0.3f );
        Color whiteWithAlpha = new Color( 1f, 1f, 1f, 0.7f );
        Color whiteNoAlpha = new Color( 1f, 1f, 1f, 0f );
        upgradeEffectImage.color = whiteWithAlpha;
        upgradeEffectImage.gameObject.SetActive( true );
        yield return new WaitForEndOfFrame();
        float colorFadeTime = 0.25f;
        float timer = 0f;
        while( timer < colorFadeTime ) {
            upgradeEffectImage.color = Color.Lerp( whiteWithAlpha, whiteNoAlpha, timer/colorFadeTime );
            yield return null;
            timer += Time.deltaTime;
        }
        upgradeEffectImage.color = Color.clear;
        upgradeEffectImage.gameObject.SetActive( false );
    }

}
