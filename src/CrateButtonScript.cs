using UnityEngine;
using System;

/// <summary>
/// A make-it-rain crate dropped by the clan ship; tapping it opens it.
/// </summary>
public class CrateButtonScript : MonoBehaviour
{
    Crate crateInfo; // who sent the crate, set when it is dropped

    public Crate GetCrateInfo()
    {
        return crateInfo;
    }

    public void HandleButtonClick()
    {
        throw new NotImplementedException();
    }
}
