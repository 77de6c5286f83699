using UnityEngine;
using System;

/// <summary>
/// The pet shown on a clan member's info panel, drawn with that pet's skin.
/// </summary>
public class ClanMemberInfoPetLWF : MonoBehaviour
{
    public LWFSprite<PetAnimations> petLwfSprite;

    public void PetInitSkin(Texture2D petSkin)
    {
        throw new NotImplementedException();
    }
}
