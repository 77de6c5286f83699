using UnityEngine;

/// <summary>
/// Shows the pet in the scene: the pet's prefab (Prefabs/PetPrefabs/Pets/ID, whose
/// PetCustomizationPrefab names its skin) under this object. A player with no pet shows none.
/// </summary>
public class PetController : Singleton<PetController>
{
    private GameObject petObject;

    public void LoadPetCustomization(PetID petID)
    {
        if (petObject != null)
        {
            Destroy(petObject);
        }
        if (petID != PetID.None && petID != PetID.Invalid)
        {
            petObject = (GameObject)Instantiate(Resources.Load("Prefabs/PetPrefabs/Pets/" + petID.GetEnumString()), transform);
        }
    }
}
