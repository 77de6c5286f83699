using UnityEngine;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// The backpack list of the equipment tab: one slot per backpack place (the last one the final
/// item with the auto-feed help), filled in backpack order, and the backpack counter. It follows
/// every backpack change, and counts each new item on the tab's badge.
/// </summary>
public class EquipmentScrollListScript : MonoBehaviour
{
    public GameObject listItemPrefab;
    public GameObject finalItemPrefab;
    public Transform content;
    public TextMeshPro countText;

    List<EquipmentListItemScript> listItems = new List<EquipmentListItemScript>();

    void Awake()
    {
        Singleton<EquipmentModel>.instance.UpdatedBackpack += BackpackChangedHandler;
    }

    void OnDestroy()
    {
        Singleton<EquipmentModel>.instance.UpdatedBackpack -= BackpackChangedHandler;
    }

    void Start()
    {
        for (int i = 0; i < ServerVarsModel.maxEquipmentSlots; i++)
        {
            GameObject item = Instantiate(i == ServerVarsModel.maxEquipmentSlots - 1 ? finalItemPrefab : listItemPrefab);
            item.name = "item" + i;
            item.transform.SetParent(content, false);
            listItems.Add(item.GetComponent<EquipmentListItemScript>());
        }
        Refresh();
    }

    void BackpackChangedHandler(EquipmentAction iAction, EquipmentInfo iEquipment)
    {
        if (iAction == EquipmentAction.Add && iEquipment.isNew)
        {
            Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabEquipment);
        }
        Refresh();
    }

    void Refresh()
    {
        List<EquipmentInfo> backpack = Singleton<EquipmentModel>.instance.GetBackpackEquipment();
        for (int i = 0; i < listItems.Count; i++)
        {
            listItems[i].SetEquipment(i < backpack.Count ? backpack[i] : null);
        }
        countText.text = backpack.Count + "/" + ServerVarsModel.maxEquipmentSlots;
    }

    /// <summary>
    /// Starts (isFeeding true) or ends the feed animation of an item.
    /// </summary>
    public void FeedAnim(EquipmentInfo equipment, bool isFeeding)
    {
        foreach (EquipmentListItemScript listItem in listItems)
        {
            if (listItem.equipment == equipment)
            {
                listItem.feedingMark.SetActive(isFeeding);
            }
        }
    }
}
