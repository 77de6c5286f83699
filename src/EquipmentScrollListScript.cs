using UnityEngine;
using System;

/// <summary>
/// The backpack scroll list of the equipment tab.
/// </summary>
public class EquipmentScrollListScript : MonoBehaviour
{
    /// <summary>
    /// Starts (isFeeding true) or ends the feed animation of an item.
    /// </summary>
    public void FeedAnim(EquipmentInfo equipment, bool isFeeding)
    {
        throw new NotImplementedException();
    }
}
