using UnityEngine;
using System;

/// <summary>
/// An object kept in a RecycleQueue: Spawn shows it for use, Recycle hides it and tells the
/// queue.
/// </summary>
public class Recyclable : MonoBehaviour
{
    public enum RecycleState
    {
        Spawned,
        Recycled
    }

    public RecycleState recycleState;
    public Action<Recyclable> OnRecycle;

    public void Spawn()
    {
        recycleState = RecycleState.Spawned;
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        recycleState = RecycleState.Recycled;
        gameObject.SetActive(false);
        if (OnRecycle != null)
            OnRecycle(this);
    }
}
