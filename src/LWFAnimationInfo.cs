using System.Collections.Generic;

/// <summary>
/// A named frame range of an LWF movie, with the events that fall in it (sorted by frame).
/// </summary>
public class LWFAnimationInfo
{
    public string animation;
    public int startFrame;
    public int frameCount;
    public List<LWFEventInfo> eventList;

    public LWFAnimationInfo()
    {
    }

    public LWFAnimationInfo(int startFrame, int frameCount)
    {
        this.startFrame = startFrame;
        this.frameCount = frameCount;
    }
}
