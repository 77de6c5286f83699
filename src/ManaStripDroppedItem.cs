using UnityEngine;
using System;

/// <summary>
/// A strip of mana flying to the mana bar, carrying its share of the mana.
/// </summary>
public class ManaStripDroppedItem : MonoBehaviour
{
    float amount;

    public void Init(float amount)
    {
        this.amount = amount;
    }

    public void Fly(Vector3 startPosition, Vector3 endPosition)
    {
        throw new NotImplementedException();
    }
}
