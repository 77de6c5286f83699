/*
 * Binds the LWF sprite base to the fairy animation set, adding nothing.
 */
using UnityEngine;

public class FairyLWFSprite : LWFSprite<FairyAnimations>
{
}
