/// <summary>
/// Alert whose description scrolls; it behaves as an alert.
/// </summary>
public class ScrollTextPanelScript : AlertPanelScript
{
}
