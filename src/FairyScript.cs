using UnityEngine;
using System;

/// <summary>
/// A fairy crossing the screen with a reward; a fat fairy's reward comes from the server.
/// </summary>
public class FairyScript : MonoBehaviour
{
    public FairyReward fairyReward;
    public ServerResponse fatFairyResponse;
    public bool isFat;

    public void InitAndFlyInFairy(FairyReward reward)
    {
        throw new NotImplementedException();
    }

    public void FlyOffScreenAndDestroy()
    {
        throw new NotImplementedException();
    }
}
