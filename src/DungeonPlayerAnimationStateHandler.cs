using UnityEngine;
using System;

/// <summary>
/// Drives a clan dungeon fighter's animation states by name ("attacking", "cheering"): a state
/// plays the PlayerAnimations clip of its name once ("attacking" the attack clips in turn), then
/// the fighter stands idle again. Without force a state is dropped while another clip than idle
/// plays. The sprite is the one ClanController dresses as the member.
/// </summary>
public class DungeonPlayerAnimationStateHandler : MonoBehaviour
{
    public PlayerLWFSprite sprite { get; set; }
    private int attackIndex;

    public void DoState(string state, bool force)
    {
        if (sprite == null || !force && sprite.currentAnimation != PlayerAnimations.idle)
            return;
        PlayerAnimations clip;
        if (state == "attacking")
            clip = PlayerAnimationStateHandler.attackAnimations[attackIndex++ % PlayerAnimationStateHandler.attackAnimations.Length];
        else if (!Enum.TryParse(state, out clip))
            return;
        sprite.PlayAnimation(clip, LWFAnimationClipType.PlayOnce);
        sprite.QueueAnimation(PlayerAnimations.idle, LWFAnimationClipType.Loop);
    }
}
