using UnityEngine;
using System;

/// <summary>
/// Floating damage numbers that rise and fade at a world position.
/// </summary>
public class FadingTextQueue : MonoBehaviour
{
    public static void ShowText(double amount, Vector3 position, GHtk2dFont font)
    {
        throw new NotImplementedException();
    }
}
