using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribution service of the phone: each event it is told is kept in calls and logged.
/// </summary>
public class AdjustController : Singleton<AdjustController>
{
    public readonly List<string> calls = new List<string>();

    public void TrackIAP(float priceInUSD)
    {
        string call = "IAP " + priceInUSD + " USD";
        calls.Add(call);
        Debug.Log("Adjust: " + call);
    }
}
