using UnityEngine;
using System;

/// <summary>
/// An item of the equipment list.
/// </summary>
public class EquipmentListItemScript : MonoBehaviour
{
    protected virtual void Start()
    {
    }

    public virtual void SetItemActive(bool iShow)
    {
        throw new NotImplementedException();
    }
}
