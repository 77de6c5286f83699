using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Pool of dropped items that land in the game or fly to a HUD counter. An item's moves run on
/// the item itself, so landing it early (RecycleAll) ends them.
/// </summary>
public class DroppedItemQueue : RecycleQueue<DroppedItem>
{
    // Seconds an item falls, lies on the ground, and flies to its counter.
    const float DROP_TIME = 0.4f;
    const float REST_TIME = 1.2f;
    const float FLY_TIME = 0.6f;
    // How far from where they drop the items scatter.
    const float DROP_SPREAD = 2f;

    /// <summary>
    /// Called when an item starts its flight to the counter; isHUD is false for items dropped
    /// in the game world. The item lands (is recycled) at its target.
    /// </summary>
    public virtual void ItemBeginFlying(DroppedItem droppedItem, bool isHUD)
    {
        droppedItem.StartCoroutine(FlyAndLand(droppedItem));
    }

    /// <summary>
    /// Spawns itemsToSpawn items sharing totalAmount at beginPos and flies them to endPos on the
    /// given layer.
    /// </summary>
    public static void SpawnAndFlyHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, Vector3 beginPos, Vector3 endPos, DroppedItemType itemType, int layer)
    {
        for (int i = 0; i < itemsToSpawn; i++)
        {
            DroppedItem item = Spawn(queue, totalAmount / itemsToSpawn, beginPos, endPos, itemType);
            item.gameObject.layer = layer;
            queue.ItemBeginFlying(item, true);
        }
    }

    /// <summary>
    /// Drops itemsToSpawn items sharing totalAmount at beginPos; they scatter to the ground, lie
    /// there a moment, then fly to endPos.
    /// </summary>
    public static void DropItemHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, Vector3 beginPos, Vector3 endPos, DroppedItemType itemType)
    {
        float groundY = Singleton<BackgroundModel>.instance.GetGroundPos().y;
        for (int i = 0; i < itemsToSpawn; i++)
        {
            DroppedItem item = Spawn(queue, totalAmount / itemsToSpawn, beginPos, endPos, itemType);
            Vector3 landing = new Vector3(beginPos.x + UnityEngine.Random.Range(-DROP_SPREAD, DROP_SPREAD), groundY, beginPos.z);
            item.StartCoroutine(DropAndRest(queue, item, landing));
        }
    }

    static DroppedItem Spawn(DroppedItemQueue queue, double value, Vector3 beginPos, Vector3 endPos, DroppedItemType itemType)
    {
        DroppedItem item = queue.GetRecycled();
        item.value = value;
        item.itemType = itemType;
        item.target = endPos;
        item.transform.position = beginPos;
        return item;
    }

    static IEnumerator DropAndRest(DroppedItemQueue queue, DroppedItem item, Vector3 landing)
    {
        yield return MoveTo(item.transform, landing, DROP_TIME);
        yield return new WaitForSeconds(REST_TIME);
        queue.ItemBeginFlying(item, false);
    }

    static IEnumerator FlyAndLand(DroppedItem item)
    {
        yield return MoveTo(item.transform, item.target, FLY_TIME);
        item.Recycle();
    }

    static IEnumerator MoveTo(Transform moved, Vector3 to, float seconds)
    {
        Vector3 from = moved.position;
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            moved.position = Vector3.Lerp(from, to, t / seconds);
            yield return null;
        }
        moved.position = to;
    }
}
