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
        // Each touch that begins or ends this frame is sent once, at the world point under it on the
        // main camera's plane. Moving and resting touches have no TouchType and are not sent.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                continue;
            TouchType touchType = touch.phase == TouchPhase.Began ? TouchType.Began : TouchType.Ended;
            Vector3 worldPosition = Singleton<MainCamera>.instance.camera.ScreenToWorldPoint(touch.position);
            if (touchEvent != null)
                touchEvent(touch.fingerId, touchType, worldPosition);
        }
    }
}
