/*
 * Holds a sword sprite and picks its sprite by enum name, doing nothing when no sprite is
 * assigned.
 */
using UnityEngine;

public class SwordEffectsScript : MonoBehaviour
{

    public enum SwordType
    {
        None = -1,
        Big = 0

    };

    public enum EffectType
    {
        None = -1,
        Fire = 0

    };

    public tk2dSprite swordSprite;
    public GameObject[] effectsArray;

    void Start()
    {
    }

    public void SelectSword(SwordType type)
    {
        if (swordSprite != null)
        {
            // The sprite name is the enum name plus "Sword", so Big selects "BigSword" and new
            // values need matching sprite names.
            swordSprite.SetSprite(type.ToString() + "Sword");
        }
    }

    public void SelectEffect(EffectType type)
    {
    }
}
