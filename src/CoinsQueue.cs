using UnityEngine;
using System;

/// <summary>
/// Drops and flies gold coins; the gold is added when the coins are collected.
/// </summary>
public class CoinsQueue : MonoBehaviour
{
    public static void DropInGame(double totalAmount, int itemsToSpawn)
    {
        throw new NotImplementedException();
    }

    public static void FlyInGame(double totalAmount, Vector3 beginPos, int itemsToSpawn)
    {
        throw new NotImplementedException();
    }
}
