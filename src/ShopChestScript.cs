using UnityEngine;
using System;

/// <summary>
/// The chest drawn on a shop slot that sells a chest.
/// </summary>
public class ShopChestScript : MonoBehaviour
{
    public tk2dSprite chestSprite;

    public void InitChest(string itemServerName)
    {
        throw new NotImplementedException();
    }

    public void Dim(Color dimColor)
    {
        chestSprite.color = dimColor;
    }
}
