/// <summary>
/// One EVENT row of an animation flags file: the event name and the frame it fires on.
/// </summary>
public class LWFEventInfo
{
    public string eventID;
    public int eventStart;

    public LWFEventInfo(string eventID, int eventStart)
    {
        this.eventID = eventID;
        this.eventStart = eventStart;
    }
}
