/*
 * The base type for touch receivers, plus a shared comparer that TouchManager uses to order the
 * objects hit by one touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchableObject : MonoBehaviour
{
    public TouchEventDelegate onTouch;
    /// <summary>
    /// When set, TouchManager stops passing the touch to objects later in the sorted order.
    /// </summary>
    public bool swallowTouch;
    
    public virtual void TouchAction(int touchIndex, TouchType touchType, Vector3 position)
    {
        if (onTouch != null)
        {
            onTouch(touchIndex, touchType, position);
        }
    }

    public class TouchableObjectComparer_Impl : IComparer<TouchableObject>
    {
        private static TouchableObjectComparer_Impl _instance = null;
        /// <summary>
        /// Lazily creates a single shared comparer instance and reuses it.
        /// </summary>
        public static TouchableObjectComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new TouchableObjectComparer_Impl();
            }
            return _instance;
        }
        /// <summary>
        /// Null sorts after any object. Otherwise the result is ascending world z; for example, z =
        /// -2 comes before z = 1, and equal z compares as 0.
        /// </summary>
        public int Compare(TouchableObject x, TouchableObject y)
        {
            if (x == null && y == null)
                return 0;
            if ( x == null )
                return 1;
            if ( y == null )
                return -1;
            if (x.gameObject.transform.position.z == y.gameObject.transform.position.z)
                return 0;
            if( x.gameObject.transform.position.z < y.gameObject.transform.position.z )
                return -1;
            return 1;
        }
    }

    public static TouchableObjectComparer_Impl TouchableObjectComparer
    {
        get {
            return TouchableObjectComparer_Impl.Instance();
        }
    }
}
