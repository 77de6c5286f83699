/*
 * Keeps a single recycling pool of tap particle effects. It is reached through a lazily fetched
 * static instance, and Awake overwrites that instance with itself.
 */
using UnityEngine;


public class TapPsQueue : RecycleQueue<TapPsScript>
{
    static TapPsQueue _instance;
    public static TapPsQueue instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = InstanceController.GetInstance(typeof(TapPsQueue)) as TapPsQueue;
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        
        _instance = this;
    }

    /// <summary>
    /// Takes a pooled effect, sets its scale to 1.5 on x and y and plays it at the given position.
    /// </summary>
    public static void PlayPs( Vector3 position )
    {
        TapPsScript t = instance.GetRecycled();
        t.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        t.PlayPs( position );       
    }
}
