using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress made while the game was not running: stages advanced and gold earned.
/// </summary>
public class InactiveGameplayModel : Singleton<InactiveGameplayModel>
{
    /// <summary>
    /// The outcome of the given seconds away; "goldAccumulated" holds the gold as a double.
    /// </summary>
    public Dictionary<string, object> CalculateStageAdvance(int seconds)
    {
        throw new NotImplementedException();
    }

    public void CollectInactiveGold()
    {
        throw new NotImplementedException();
    }
}
