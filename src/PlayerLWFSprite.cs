using System.Collections.Generic;

/// <summary>
/// The hero's LWF sprite; it also wears the equipment looks (hat, suit, weapon) it is given.
/// </summary>
public class PlayerLWFSprite : LWFSprite<PlayerAnimations>
{
    // The look worn per equipment category.
    Dictionary<EquipmentCategory, EquipmentID> equipmentLooks = new Dictionary<EquipmentCategory, EquipmentID>();

    public void PlayAnimation(PlayerAnimations anim)
    {
        PlayAnimation(anim, LWFAnimationClipType.PlayOnce);
    }

    public void SetEquipment(EquipmentInfo equipment)
    {
        SetEquipment(equipment.category, equipment.lookID);
    }

    public void SetEquipment(EquipmentCategory category, EquipmentID lookID)
    {
        equipmentLooks[category] = lookID;
    }

    public void SetDefaultEquipment(EquipmentCategory category)
    {
        SetEquipment(category, EquipmentInfoPanel.GetDefaultLook(category));
    }
}
