/*
 * One skill icon in a helper row: Initialize binds it to a skill's info and picks its sprite, Show
 * and Hide toggle it, and Reformat draws an unlocked skill in full color or a locked one dimmed
 * with its required level.
 */
using UnityEngine;
using GameHelper;
using TMPro;

public class HelperSkillSlot : MonoBehaviour {
    public TextMeshPro lvlText;
    public tk2dSprite sprite;

    public HelperSkillInfo info {
        get;
        private set;
    }

    //-------------------------------------------------------------------
    public void Initialize(int skillId) {
        gameObject.SetActive(true);
        info = Singleton<HelperModel>.instance.GetHelperSkillInfo(skillId);
        // The sprite index is (skillID - 1) % 10, so skill 13 uses index 2, with the owner in the
        // name.
        sprite.SetSprite("HelperIconSmall" + info.owner + "_" + ((info.skillID - 1) % 10));

        if(info.isUnlocked)
            Show();
        else
            Hide();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
        Reformat();
    }

    /// <summary>
    /// Only redraws; the unlocked state itself comes from info.
    /// </summary>
    public void Unlock() {
        Reformat();
    }

    //-------------------------------------------------------------------
    private void Reformat() {
        if(info.isUnlocked) {
            lvlText.gameObject.SetActive(false);
            sprite.color = new Color(1f, 1f, 1f);
        }else {
            lvlText.gameObject.SetActive(true);
            lvlText.text = "Lvl\n" + info.requiredLevel;
            sprite.color = new Color(0.3f, 0.3f, 0.3f);
        }
    }
}
