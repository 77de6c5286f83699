/// <summary>
/// Merchandise panel. Its offer belongs to a later job; for now it is a plain panel that its close
/// button closes.
/// </summary>
public class MerchPanelScript : PanelScript
{
}
