using UnityEngine;
using TMPro;

/// <summary>
/// One slot of the backpack list: it shows the item it holds (icon, name, level, bonus and its
/// equipped, locked, new and feeding marks), or nothing when the slot is empty. A click opens the
/// item's panel and marks the item as seen.
/// </summary>
public class EquipmentListItemScript : MonoBehaviour
{
    public tk2dUIItem button;
    public tk2dSprite icon;
    public TextMeshPro nameText;
    public TextMeshPro levelText;
    public TextMeshPro bonusText;
    public GameObject equippedMark;
    public GameObject lockedMark;
    public GameObject newMark;
    public GameObject feedingMark;

    public EquipmentInfo equipment { get; private set; }

    protected virtual void Start()
    {
        button.OnClick += ClickHandler;
    }

    public void SetEquipment(EquipmentInfo iEquipment)
    {
        equipment = iEquipment;
        SetItemActive(equipment != null);
        if (equipment == null) return;

        icon.SetSprite(equipment.lookID.ToString());
        nameText.text = LocalizationModel.GetLocalizedString(equipment.equipmentID.ToString());
        levelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), equipment.level);
        bonusText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(equipment.GetBonusAmount(true), equipment.bonusType);
        equippedMark.SetActive(equipment.equipped);
        lockedMark.SetActive(equipment.locked);
        newMark.SetActive(equipment.isNew);
        feedingMark.SetActive(equipment.feeding);
    }

    /// <summary>
    /// Shows the slot's item parts, or hides them all for an empty slot.
    /// </summary>
    public virtual void SetItemActive(bool iShow)
    {
        button.gameObject.SetActive(iShow);
        icon.gameObject.SetActive(iShow);
        nameText.gameObject.SetActive(iShow);
        levelText.gameObject.SetActive(iShow);
        bonusText.gameObject.SetActive(iShow);
        if (!iShow)
        {
            equippedMark.SetActive(false);
            lockedMark.SetActive(false);
            newMark.SetActive(false);
            feedingMark.SetActive(false);
        }
    }

    void ClickHandler()
    {
        if (equipment == null) return;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        if (equipment.isNew)
        {
            equipment.MarkAsSeen();
            newMark.SetActive(false);
            Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabEquipment);
        }
        Singleton<PanelModel>.instance.CreateEquipmentSalvagePanel().Init(equipment);
    }
}
