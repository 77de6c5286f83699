using UnityEngine;
using System;

/// <summary>
/// Pool of dropped items that land in the game or fly to a HUD counter.
/// </summary>
public class DroppedItemQueue : RecycleQueue<DroppedItem>
{
    /// <summary>
    /// Called when an item starts its flight to the counter; isHUD is false for items dropped
    /// in the game world.
    /// </summary>
    public virtual void ItemBeginFlying(DroppedItem droppedItem, bool isHUD)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Spawns itemsToSpawn items sharing totalAmount at beginPos and flies them to endPos on the
    /// given layer.
    /// </summary>
    public static void SpawnAndFlyHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, Vector3 beginPos, Vector3 endPos, DroppedItemType itemType, int layer)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Drops itemsToSpawn items sharing totalAmount at beginPos; they later fly to endPos.
    /// </summary>
    public static void DropItemHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, Vector3 beginPos, Vector3 endPos, DroppedItemType itemType)
    {
        throw new NotImplementedException();
    }
}
