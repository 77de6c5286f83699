using UnityEngine;

/// <summary>
/// A HUD element that slides between two local positions: Pos_IN (shown) and Pos_OUT (hidden).
/// </summary>
public class UILocationInfo : MonoBehaviour
{
    public Vector2 Pos_IN;
    public Vector2 Pos_OUT;
    public bool isIn;

    /// <summary>
    /// World position of the element when in (or out), keeping its current depth.
    /// </summary>
    public Vector3 GetBakedPosition(bool inPosition)
    {
        Vector2 pos = inPosition ? Pos_IN : Pos_OUT;
        Vector3 local = new Vector3(pos.x, pos.y, transform.localPosition.z);
        Transform parent = transform.parent;
        if (parent == null)
            return local;
        return parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, local);
    }

    /// <summary>
    /// Puts the element at the position of its current side.
    /// </summary>
    public void Reposition()
    {
        Vector2 pos = isIn ? Pos_IN : Pos_OUT;
        transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
    }
}
