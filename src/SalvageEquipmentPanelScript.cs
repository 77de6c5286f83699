/// <summary>
/// Salvage confirmation for one piece of equipment (not EquipmentSalvagePanel). Its salvage belongs
/// to the equipment job; for now it is a plain panel that its close button closes.
/// </summary>
public class SalvageEquipmentPanelScript : PanelScript
{
}
