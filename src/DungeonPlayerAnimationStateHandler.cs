using UnityEngine;
using System;

/// <summary>
/// Drives a clan dungeon fighter's animation states by name ("attacking", "cheering").
/// </summary>
public class DungeonPlayerAnimationStateHandler : MonoBehaviour
{
    public void DoState(string state, bool force)
    {
        throw new NotImplementedException();
    }
}
