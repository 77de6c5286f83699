/*
 * Routes each touch from TouchController to the scene objects under it, unless a HUD collider is
 * hit first. On the Began phase it raycasts once and records the hit TouchableObjects for that
 * touch index. Every later phase of the same touch is delivered to those recorded objects, in z
 * order, until one swallows it. The Ended phase drops the record.
 */
using UnityEngine;
using System.Collections.Generic;
using Stores;

public class TouchManager : Singleton<TouchManager>
{
    private int layerMaskHUD;
    private int layerMaskMain;

    /// <summary>
    /// Keyed by touch index. A null value marks a touch that started on the HUD and is delivered to
    /// nothing.
    /// </summary>
    private Dictionary<int, TouchableObject[]> allTouchedGOs = new Dictionary<int, TouchableObject[]>();
    private string tagMask = "Mask";

    void Awake()
    {
        Singleton<TouchController>.instance.touchEvent += TouchEventHandler;
        layerMaskHUD = 1 << LayerMask.NameToLayer("HUD");
        // Every layer except NonTouchable.
        layerMaskMain = ~(1 << LayerMask.NameToLayer("NonTouchable"));
    }

    void OnDestroy()
    {
        Singleton<TouchController>.instance.touchEvent -= TouchEventHandler;
    }
    
    void TouchEventHandler(int touchIndex, TouchType touchType, Vector3 worldPosition)
    {
        if (touchType == TouchType.Began)
        {
            if (TouchedHUD(worldPosition))
            {
                // The touch is recorded but blocked, so its later phases are ignored as well and
                // the player controller is never pressed.
                allTouchedGOs[touchIndex] = null;
            }
            else
            {
                allTouchedGOs[touchIndex] = GetTouchableObject(worldPosition);
                Singleton<PlayerController>.instance.PressPlayerButton(touchIndex, touchType, worldPosition);
            }
        }

        // Phases of a touch whose Began was never seen have no entry and are dropped.
        if (allTouchedGOs.ContainsKey(touchIndex))
        {
            TouchableObject[] o = allTouchedGOs[touchIndex];
            if( o != null ){
                var tList = new List<TouchableObject>(o);
                if( tList.Count > 1 )
                    tList.Sort(TouchableObject.TouchableObjectComparer);
                for( int i = 0; i < tList.Count; ++i ){
                    if( tList[i] != null ){
                        tList[i].TouchAction(touchIndex, touchType, worldPosition);
                        if( tList[i].swallowTouch ){
                            break;
                        }
                    }
                }
            }
            if (touchType == TouchType.Ended)
            {
                allTouchedGOs.Remove(touchIndex);
            }
        }
    }

    bool TouchedHUD(Vector3 worldPosition)
    {
        // Maps the world point to screen space through the main camera, then casts from the HUD
        // camera through that same pixel.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
        Ray rayHUD = Singleton<HUD>.instance.HUDCamera.ScreenPointToRay(screenPosition);
        RaycastHit hitInfoHUD;

        if (Physics.Raycast(rayHUD, out hitInfoHUD, Mathf.Infinity, layerMaskHUD))
        {
            // Colliders tagged "Mask" on the HUD layer let the touch pass through to the scene.
            if (hitInfoHUD.collider.gameObject.tag != tagMask)
            {
                return true;
            }
        }

        return false;
    }

    public TouchableObject[] GetTouchableObject(Vector3 position)
    {
        // Starts the ray at the camera's depth and casts along +z, so only x and y of the touch
        // matter.
        position.z = Camera.main.transform.position.z;
        Ray ray = new Ray(position, Vector3.forward);
        RaycastHit[] hitInfoR = Physics.RaycastAll(ray, Mathf.Infinity, layerMaskMain);
        List<TouchableObject> tList = null;
        if( hitInfoR != null ){
            tList = new List<TouchableObject>();
            for( int i = 0; i < hitInfoR.Length; ++i ){
                // One entry per hit; the entry is null when the hit collider has no
                // TouchableObject.
                tList.Add(hitInfoR[i].collider.GetComponent<TouchableObject>());
            }
            return tList.ToArray();
        }
        return null;
    }
}
