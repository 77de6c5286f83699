using UnityEngine;

/// <summary>
/// A pooled resource pickup (coin, relic, equipment, ...) that a DroppedItemQueue drops or flies to
/// its HUD counter; value is the amount it carries, target where it flies.
/// </summary>
public class DroppedItem : Recyclable
{
    public double value;
    public DroppedItemType itemType;
    public Vector3 target;
}
