/*
 * A touchable that raises OnClick when a touch of the chosen phase, by default Ended, lies inside
 * its collider's x/y extent.
 */
using UnityEngine;

public class TouchableButton : TouchableObject
{
    public System.Action OnClick;
    protected Collider collider;
    public TouchType triggerType = TouchType.Ended;

    void Awake()
    {
        collider = GetComponent<Collider>();
        if (collider == null)
        {
            Debug.LogError("TouchableButton <" + gameObject.name + "> requires a collider");
        }
    }

    public override void TouchAction(int touchIndex, TouchType touchType, Vector3 position)
    {
        base.TouchAction(touchIndex, touchType, position);

        if ((OnClick != null) && (touchType == triggerType))
        {
            Vector3 pos = position;
            // Moves the point to the collider's centre depth, so Contains tests only x and y.
            pos.z = collider.bounds.center.z;

            if (collider.bounds.Contains(pos))
            {
                OnClick();
            }
        }
    }
}
