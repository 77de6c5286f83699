using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of look icons in the equipment look panel; it lays out iconCount icons made from
/// iconPrefab.
/// </summary>
public class EquipmentLookRowScript : MonoBehaviour
{
    public List<EquipmentLookIconScript> iconList;
    public GameObject iconPrefab;
    public int iconCount = 5;

    void Awake()
    {
        for (int i = iconList.Count; i < iconCount; i++)
        {
            GameObject icon = Instantiate(iconPrefab);
            icon.name = "icon" + i;
            icon.transform.SetParent(transform, false);
            icon.transform.localPosition = new Vector3(i, 0, 0);
            iconList.Add(icon.GetComponent<EquipmentLookIconScript>());
        }
    }
}
