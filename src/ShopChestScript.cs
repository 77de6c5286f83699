using UnityEngine;

/// <summary>
/// The chest drawn on a shop slot or chest panel that sells a chest; its sprite is named after the
/// chest's server name ("crate1" to "crate3").
/// </summary>
public class ShopChestScript : MonoBehaviour
{
    public tk2dSprite chestSprite;

    public void InitChest(string itemServerName)
    {
        chestSprite.SetSprite(itemServerName);
        chestSprite.color = Color.white;
    }

    public void Dim(Color dimColor)
    {
        chestSprite.color = dimColor;
    }
}
