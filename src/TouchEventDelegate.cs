/*
 * Touch event signature; TouchController passes each touch's fingerId as touchIndex.
 */
using UnityEngine;

public delegate void TouchEventDelegate(int touchIndex, TouchType touchType, Vector3 position);
