/// <summary>
/// A pooled resource pickup (relic, equipment, ...) that a DroppedItemQueue drops or flies to
/// its HUD counter; value is the amount it carries.
/// </summary>
public class DroppedItem : Recyclable
{
    public double value;
}
