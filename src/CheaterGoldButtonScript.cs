using UnityEngine;

/// <summary>
/// HUD button shown instead of the inactive gold button to players marked as cheaters.
/// </summary>
public class CheaterGoldButtonScript : MonoBehaviour
{
    public bool isShowing;
}
