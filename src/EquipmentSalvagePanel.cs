/// <summary>
/// Equipment salvage panel. Its salvage list belongs to the equipment job; for now it is a plain
/// panel that its close button closes.
/// </summary>
public class EquipmentSalvagePanel : PanelScript
{
}
