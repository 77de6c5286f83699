/// <summary>
/// Salvage confirmation for one piece of equipment (not EquipmentSalvagePanel): it names the item
/// and the diamonds it gives; Yes feeds the item (EquipmentController.FeedEquipment), and either
/// answer closes the panel.
/// </summary>
public class SalvageEquipmentPanelScript : PanelScript
{
    EquipmentInfo equipment;

    public void Init(EquipmentInfo iEquipment)
    {
        equipment = iEquipment;
        SetTitle("SALVAGE_EQUIPMENT");
        SetDescription(GHTool.Format(LocalizationModel.GetLocalizedString("SALVAGE_EQUIPMENT_DESC"),
            LocalizationModel.GetLocalizedString(equipment.equipmentID.ToString()),
            equipment.GetDiamondsForFeeding() + " <sprite=\"textSprites\" index=0>"));
    }

    protected override void YesButtonHandler()
    {
        base.YesButtonHandler();
        Singleton<EquipmentController>.instance.FeedEquipment(equipment);
        DestroyPanel();
    }

    protected override void NoButtonHandler()
    {
        base.NoButtonHandler();
        DestroyPanel();
    }
}
