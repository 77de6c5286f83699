using UnityEngine;
using System;

/// <summary>
/// A fairy crossing the screen with a reward; a fat fairy's reward comes from the server. It flies
/// in from the side FairyController put it on and drifts from edge to edge until it is tapped or
/// sent off. A tapped fairy gives its reward at once, or, for a video reward, offers it in the
/// fairy panel.
/// </summary>
public class FairyScript : MonoBehaviour
{
    public FairyLWFSprite fairyLWFSprite;
    public tk2dUIItem fairyButton;

    public FairyReward fairyReward;
    public ServerResponse fatFairyResponse;
    public bool isFat;

    // Seconds to cross the screen once, and the coins a reward of gold is split into.
    private const float CROSS_TIME = 10f;
    private const int COIN_COUNT = 10;

    private float direction;
    private float leaveX;
    private bool caught;
    private bool leaving;

    public void InitAndFlyInFairy(FairyReward reward)
    {
        fairyReward = reward;
        // A fairy sent without a reward (not a make-it-rain one) rolls its own.
        if (reward == FairyReward.None)
        {
            Singleton<FairyController>.instance.GenerateReward(this);
        }
        leaveX = Mathf.Abs(transform.localPosition.x);
        direction = transform.localPosition.x > 0 ? -1f : 1f;
        fairyButton.OnClick += FairyClickHandler;
        fairyLWFSprite.PlayAnimation(FairyAnimations.Fly, LWFAnimationClipType.Loop);
    }

    /// <summary>
    /// Flies out by the nearer edge, then is destroyed; a caught fairy is gone already. A video
    /// fairy that leaves untapped ends its offer.
    /// </summary>
    public void FlyOffScreenAndDestroy()
    {
        if (this == null || caught || leaving)
            return;
        leaving = true;
        fairyButton.OnClick -= FairyClickHandler;
        direction = transform.localPosition.x > 0 ? 1f : -1f;
        if (IsVideoReward(fairyReward))
        {
            Singleton<FairyController>.instance.isVideo = false;
        }
    }

    void Update()
    {
        float halfWidth = Singleton<FairyController>.instance.FairyWidth / 2f;
        Vector3 position = transform.localPosition;
        position.x += direction * halfWidth * 2f / CROSS_TIME * Time.deltaTime;
        transform.localPosition = position;
        if (leaving)
        {
            if (Mathf.Abs(position.x) > leaveX)
                Destroy(gameObject);
        }
        else if (Mathf.Abs(position.x) >= halfWidth && (position.x > 0) == (direction > 0))
        {
            direction = -direction;
        }
    }

    private void FairyClickHandler()
    {
        if (caught || leaving)
            return;
        caught = true;
        fairyButton.OnClick -= FairyClickHandler;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap, AudioGroupEnum.SoundEffects);
        Singleton<AchievementModel>.instance.AddProgress(AchievementType.FairyCount, 1);
        GiveReward(fairyReward, transform.position);
        Destroy(gameObject);
    }

    private static bool IsVideoReward(FairyReward reward)
    {
        return reward == FairyReward.VideoAdsCoins || reward == FairyReward.VideoAdsDiamonds || reward == FairyReward.VideoAdsManaRefill || reward == FairyReward.ActiveSkillHandMidas;
    }

    private static void GiveReward(FairyReward reward, Vector3 position)
    {
        FairyController fairyController = Singleton<FairyController>.instance;
        switch (reward)
        {
            case FairyReward.DropCoins:
                double gold = fairyController.GetFairyGoldAmount();
                CoinsQueue.FlyInGame(gold, position, COIN_COUNT);
                fairyController.ShowRewardBar(reward, gold);
                break;
            case FairyReward.MakeItRainFairy:
                // The banner with the whole amount came with the shower of fairies.
                CoinsQueue.FlyInGame(Singleton<PerkModel>.instance.GetTotalMakeItRainAmount() / ServerVarsModel.makeItRainFairyCount, position, COIN_COUNT);
                break;
            case FairyReward.ActiveSkillBurstDamage:
            case FairyReward.ActiveSkillCritBoost:
            case FairyReward.ActiveSkillHelperBoost:
            case FairyReward.ActiveSkillShadowClone:
            case FairyReward.ActiveSkillTapBoost:
                Singleton<ActiveSkillModel>.instance.ActivateSkill((ActiveSkillID)Enum.Parse(typeof(ActiveSkillID), reward.ToString().Substring("ActiveSkill".Length)));
                fairyController.ShowRewardBar(reward, 0);
                break;
            case FairyReward.FatFairyPerkClanMakeItRain:
            case FairyReward.FatFairyPerkDoom:
            case FairyReward.FatFairyPerkDoubleDamage:
            case FairyReward.FatFairyPerkMakeItRain:
            case FairyReward.FatFairyPerkPowerOfSwipe:
                Singleton<PerkModel>.instance.AddPerkCredit((PerkID)Enum.Parse(typeof(PerkID), reward.ToString().Substring("FatFairyPerk".Length)), 1);
                fairyController.ShowRewardBar(reward, 1);
                break;
            case FairyReward.ActiveSkillHandMidas:
            case FairyReward.VideoAdsCoins:
            case FairyReward.VideoAdsDiamonds:
            case FairyReward.VideoAdsManaRefill:
                OfferVideo(reward, position);
                break;
        }
    }

    /// <summary>
    /// Whales collect the reward straight away; other players earn it by watching a video.
    /// Either answer ends the video offer.
    /// </summary>
    private static void OfferVideo(FairyReward reward, Vector3 position)
    {
        Singleton<PanelModel>.instance.CreateFairyPanel(reward, (PanelScript panel) =>
        {
            panel.DestroyPanel();
            Singleton<FairyController>.instance.isVideo = false;
            if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale)
            {
                GiveVideoReward(reward, position);
            }
            else
            {
                Singleton<AdsModel>.instance.ShowRewardedVideo("Fairy" + reward, () => GiveVideoReward(reward, position));
            }
        }, (PanelScript panel) =>
        {
            panel.DestroyPanel();
            Singleton<FairyController>.instance.isVideo = false;
        });
    }

    private static void GiveVideoReward(FairyReward reward, Vector3 position)
    {
        FairyController fairyController = Singleton<FairyController>.instance;
        PlayerModel player = Singleton<PlayerModel>.instance;
        switch (reward)
        {
            case FairyReward.VideoAdsCoins:
                double gold = fairyController.GetFairyAdsGoldAmount();
                CoinsQueue.FlyInGame(gold, position, COIN_COUNT);
                fairyController.ShowRewardBar(reward, gold);
                break;
            case FairyReward.VideoAdsDiamonds:
                int diamonds = ServerVarsModel.fairyVideoDiamondCount;
                player.diamondReceivedFairy += diamonds;
                player.AddDiamondsWithAnimation(diamonds, DiamondTransactionType.Local);
                fairyController.ShowRewardBar(reward, diamonds);
                break;
            case FairyReward.VideoAdsManaRefill:
                player.AddMana(player.currentManaCap);
                fairyController.ShowRewardBar(reward, 0);
                break;
            case FairyReward.ActiveSkillHandMidas:
                Singleton<ActiveSkillModel>.instance.ActivateSkill(ActiveSkillID.HandOfMidas);
                fairyController.ShowRewardBar(reward, 0);
                break;
        }
    }
}
