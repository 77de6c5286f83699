using UnityEngine;
using System;

/// <summary>
/// A mana potion flying from where it dropped to its menu tab.
/// </summary>
public class ManaBottleDroppedItem : MonoBehaviour
{
    public void Fly(Vector3 startPosition, Vector3 endPosition)
    {
        throw new NotImplementedException();
    }
}
