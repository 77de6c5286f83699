using UnityEngine;
using System;
using TMPro;

/// <summary>
/// One reward shown on the reward screen: its image, name and sparkle; it ends when the dark
/// screen is tapped, running the reward's end action.
/// </summary>
public class RewardPS : MonoBehaviour
{
    public tk2dSprite rewardSprite;
    public TextMeshPro rewardText;
    public ParticleSystem rewardParticles;

    public Action RewardPSEndedDelegate;

    RewardAnimationInfo info;
    bool ended;

    public void DoRewardPSAnimation(RewardAnimationInfo rewardAnimationInfo)
    {
        info = rewardAnimationInfo;
        ended = false;
        rewardSprite.SetSprite(info.imageName);
        rewardText.text = info.name;
        rewardParticles.Play();
    }

    public void DarkScreenClickedHandler()
    {
        if (info == null || ended)
            return;
        ended = true;
        if (info.psEndedAction != null)
            info.psEndedAction();
        if (RewardPSEndedDelegate != null)
            RewardPSEndedDelegate();
    }
}
