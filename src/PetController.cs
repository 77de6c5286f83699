using System;
using UnityEngine;

/// <summary>
/// Shows the pet in the scene.
/// </summary>
public class PetController : Singleton<PetController>
{
    public void LoadPetCustomization(PetID petID)
    {
        throw new NotImplementedException();
    }
}
