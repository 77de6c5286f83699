using System;
using UnityEngine;

/// <summary>
/// Raises the touch events (index, phase, world position) and the swipe attacks.
/// </summary>
public class TouchController : Singleton<TouchController>
{
    public TouchEventDelegate touchEvent;
    public Action<Vector3> SwipeAttackedDelegate;

    void Update()
    {
        // Each touch that begins, moves or ends this frame is sent once, at the world point under it
        // on the main camera's plane. Resting touches are not sent.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Stationary)
                continue;
            TouchType touchType = touch.phase == TouchPhase.Began ? TouchType.Began : touch.phase == TouchPhase.Moved ? TouchType.Moved : TouchType.Ended;
            Vector3 worldPosition = Singleton<MainCamera>.instance.camera.ScreenToWorldPoint(touch.position);
            if (touchEvent != null)
                touchEvent(touch.fingerId, touchType, worldPosition);
        }
    }
}
