using UnityEngine;

/// <summary>
/// One look in the equipment look panel; tapping it makes it the equipped look.
/// </summary>
public class EquipmentLookIconScript : MonoBehaviour
{
    public tk2dUIItem button;
    public tk2dSprite icon;
    public GameObject current;        // marks the look in use
    public GameObject itemLookMarker; // marks the equipped item's own look

    EquipmentID lookID;
    EquipmentInfoPanel panel;

    public void Initialize(EquipmentID lookID, EquipmentInfoPanel panel, bool isItemLook, bool isCurrent)
    {
        this.lookID = lookID;
        this.panel = panel;
        icon.SetSprite(lookID.ToString());
        itemLookMarker.SetActive(isItemLook);
        current.SetActive(isCurrent);
        button.OnClick += ClickHandler;
    }

    void ClickHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        panel.UpdateLookPanel(lookID, this);
    }
}
