using UnityEngine;
using System;

/// <summary>
/// Drives the hero's animation states by name ("idle", "attacking", "start_shadow", ...), reports
/// finished states and animation callbacks, and tracks the golem and shadow clone modes. A state
/// plays the PlayerAnimations clip of its name ("attacking" the attack clips in turn); a clip's end
/// finishes the state, and the callbacks are the clip's events. A state without a clip finishes
/// on the next frame.
/// </summary>
public class PlayerAnimationStateHandler : MonoBehaviour
{
    // The attack animations the clan ally cycles through (values of PlayerAnimations).
    public static PlayerAnimations[] attackAnimations = { PlayerAnimations.attack_1, PlayerAnimations.attack_2, PlayerAnimations.attack_3 };

    public Action<string> OnStateFinished;
    public Action<string> OnCallbackTriggered;

    public string CurrentState { get; private set; }
    public bool IfritEnabled { get; private set; }
    public bool ShadowCloneEnabled { get; private set; }

    EquipmentID slashLook;
    PlayerLWFSprite sprite;
    int attackIndex;
    // The state to play when the current one finishes.
    string nextState;
    bool nextLoop;
    bool clipless;

    void Start()
    {
        sprite = Singleton<PlayerController>.instance.playerSprite;
        LWFSprite clips = sprite;
        clips.animationCompleteDelegate += ClipComplete;
        clips.animationEventDelegate += eventID =>
        {
            if (OnCallbackTriggered != null)
                OnCallbackTriggered(eventID);
        };
        SetNextState("idle", true, true);
    }

    void Update()
    {
        if (clipless)
            StateFinished();
    }

    /// <summary>
    /// Plays the state now; without force, only when no state is playing, else after it.
    /// </summary>
    public void DoState(string state, bool force)
    {
        if (state == "start_golem" || state == "end_golem")
            IfritEnabled = state == "start_golem";
        if (state == "start_shadow" || state == "end_shadow")
            ShadowCloneEnabled = state == "start_shadow";
        if (force || CurrentState == null)
            Play(state, false);
        else
        {
            nextState = state;
            nextLoop = false;
        }
    }

    /// <summary>
    /// The state to play when the current one finishes (at once with force or when none plays);
    /// loop plays its clip round and round, each round finishing the state.
    /// </summary>
    public void SetNextState(string state, bool force, bool loop)
    {
        nextState = state;
        nextLoop = loop;
        if (force || CurrentState == null)
            PlayNext();
    }

    /// <summary>
    /// Ends the current state now, as if its clip had ended; with finish it plays its clip out.
    /// </summary>
    public void Interrupt(bool finish)
    {
        if (finish || CurrentState == null)
            return;
        sprite.Stop();
        StateFinished();
    }

    public void SetSlash(EquipmentID slashLookID)
    {
        slashLook = slashLookID;
    }

    void Play(string state, bool loop)
    {
        PlayerAnimations clip;
        CurrentState = state;
        if (state == "attacking")
            clip = attackAnimations[attackIndex++ % attackAnimations.Length];
        else if (!Enum.TryParse(state, out clip))
        {
            clipless = true;
            return;
        }
        clipless = false;
        sprite.PlayAnimation(clip, loop ? LWFAnimationClipType.Loop : LWFAnimationClipType.PlayOnce);
    }

    void PlayNext()
    {
        string state = nextState;
        nextState = null;
        if (state != null)
            Play(state, nextLoop);
    }

    void ClipComplete(string clip)
    {
        if (CurrentState != null)
            StateFinished();
    }

    void StateFinished()
    {
        string finished = CurrentState;
        CurrentState = null;
        clipless = false;
        if (OnStateFinished != null)
            OnStateFinished(finished);
        if (CurrentState == null)
            PlayNext();
    }
}
