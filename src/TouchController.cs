using System;
using UnityEngine;

/// <summary>
/// Raises the touch events (index, phase, world position) and the swipe attacks.
/// </summary>
public class TouchController : Singleton<TouchController>
{
    public TouchEventDelegate touchEvent;
    public Action<Vector3> SwipeAttackedDelegate;
}
