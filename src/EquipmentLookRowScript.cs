using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of look icons in the equipment look panel.
/// </summary>
public class EquipmentLookRowScript : MonoBehaviour
{
    public List<EquipmentLookIconScript> iconList;
}
