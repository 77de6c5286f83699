using UnityEngine;
using LWF.CombinedMeshRenderer;

/// <summary>
/// The pet shown on a clan member's info panel, drawn with that pet's skin.
/// </summary>
public class ClanMemberInfoPetLWF : MonoBehaviour
{
    public LWFSprite<PetAnimations> petLwfSprite;

    /// <summary>
    /// The skin goes on the sprite's combined mesh material, as the clan ship changes its sheet.
    /// </summary>
    public void PetInitSkin(Texture2D petSkin)
    {
        petLwfSprite.UseCombinedMeshRenderer();
        CombinedMeshComponent lwfRender = petLwfSprite.GetComponentInChildren<CombinedMeshComponent>();
        lwfRender.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", petSkin);
    }
}
