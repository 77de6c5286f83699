using UnityEngine;
using System;

/// <summary>
/// Drives the hero's animation states by name ("idle", "attacking", "start_shadow", ...), reports
/// finished states and animation callbacks, and tracks the golem and shadow clone modes.
/// </summary>
public class PlayerAnimationStateHandler : MonoBehaviour
{
    // The attack animations the clan ally cycles through (values of PlayerAnimations).
    public static PlayerAnimations[] attackAnimations;

    public Action<string> OnStateFinished;
    public Action<string> OnCallbackTriggered;

    public string CurrentState { get; private set; }
    public bool IfritEnabled { get; private set; }
    public bool ShadowCloneEnabled { get; private set; }

    EquipmentID slashLook;

    public void DoState(string state, bool force)
    {
        throw new NotImplementedException();
    }

    public void SetNextState(string state, bool force, bool loop)
    {
        throw new NotImplementedException();
    }

    public void Interrupt(bool finish)
    {
        throw new NotImplementedException();
    }

    public void SetSlash(EquipmentID slashLookID)
    {
        slashLook = slashLookID;
    }
}
