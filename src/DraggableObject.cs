using UnityEngine;

/// <summary>
/// A touchable object that also receives every touch it was hit by as a drag step.
/// </summary>
public class DraggableObject : TouchableObject
{
    public override void TouchAction(int touchIndex, TouchType touchType, Vector3 position)
    {
        base.TouchAction(touchIndex, touchType, position);
        DragAction(touchType, position);
    }

    public virtual void DragAction(TouchType touchType, Vector3 position)
    {
    }
}
