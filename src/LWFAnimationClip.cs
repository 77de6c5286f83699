using System;
using System.Collections.Generic;

/// <summary>
/// One queued play of an animation: its frame range, how it ends, the frame offset to start at,
/// the start/end callbacks and the events still to fire in this pass.
/// </summary>
public class LWFAnimationClip
{
    public LWFAnimationInfo animInfo;
    public LWFAnimationClipType clipType;
    public int offset;
    public Action clipStartDelegate;
    public Action clipEndDelegate;
    public Queue<LWFEventInfo> eventQueue;

    public LWFAnimationClip(LWFAnimationInfo animInfo, LWFAnimationClipType clipType, int offset = 0, Action clipStartDelegate = null, Action clipEndDelegate = null, List<LWFEventInfo> eventList = null)
    {
        this.animInfo = animInfo;
        this.clipType = clipType;
        this.offset = offset;
        this.clipStartDelegate = clipStartDelegate;
        this.clipEndDelegate = clipEndDelegate;
        if (eventList != null)
            eventQueue = new Queue<LWFEventInfo>(eventList);
    }
}
