using UnityEngine;

/// <summary>
/// Sits on a pet prefab and names the skin its LWF sprite is drawn with.
/// </summary>
public class PetCustomizationPrefab : MonoBehaviour
{
    public Texture2D petSkin;
}
