/*
 * Fills the fairy video offer panel for one video reward: the base panel texts plus a title,
 * description, icon and background chosen by reward type. Players with whale payer status get a
 * collect button instead of a watch video button, and only the other players log the video as
 * shown. The background sprite is loaded from Resources by the reward's enum name, with Hand of
 * Midas under its own file name. Rewards outside the four handled types leave the title, text and
 * icon name empty.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FairyPanelScript : PanelScript
{
	public SpriteRenderer videoRewardBackground;

	public tk2dSprite videoRewardIcon;

	public TextMeshPro videoRewardTitleText;

	public TextMeshPro videoRewardText;

	private FairyReward fairyReward;

	public void InitFairyPanelScript(FairyReward videoReward)
	{
		Singleton<LocalizationModel>.instance.SetFont(this.videoRewardTitleText);
		Singleton<LocalizationModel>.instance.SetFont(this.videoRewardText);
		this.fairyReward = videoReward;
		string enumString = GHTool.GetEnumString(videoReward);
		base.SetTitle(string.Empty);
		base.SetDescription(LocalizationModel.GetLocalizedString("FAIRY_VIDEO_DESCRIPTION"));
		base.SetNoButtonText(LocalizationModel.GetLocalizedString("NO_THANKS") + "!");
		if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale)
		{
			base.SetYesButtonText(LocalizationModel.GetLocalizedString("COLLECT"));
		}
		else
		{
			base.SetYesButtonText(LocalizationModel.GetLocalizedString("WATCH_VIDEO"));
			Singleton<AnalyticsModel>.instance.LogFairyVideoShown(videoReward);
		}
		// Added on every init; LogVideoAccepted removes itself when yes is pressed, so it runs
		// once per acceptance.
		this.yesButtonDelegate += this.LogVideoAccepted;
		string rewardTitle = string.Empty;
		string rewardDescription = string.Empty;
		string iconName = string.Empty;
		float iconScale = 1f;
		if (videoReward == FairyReward.ActiveSkillHandMidas)
		{
			// The duration comes from the parsed Hand of Midas info and is shown as a number of
			// seconds.
			float duration = Singleton<ActiveSkillModel>.instance.GetSkillParsedInfo(ActiveSkillID.HandOfMidas).GetDuration(true);
			rewardTitle = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_HandOfMidas");
			rewardDescription = LocalizationModel.GetLocalizedString("DURATION") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("NUMBER_OF_SECONDS"), "{0}", duration + string.Empty);
			iconName = "ActiveSkillHandMidas";
			iconScale = 1f;
		}
		else if (videoReward == FairyReward.VideoAdsCoins)
		{
			// The same amount the controller computes for a coin video, a tenth of the
			// make-it-rain total.
			double fairyAdsGoldAmount = Singleton<FairyController>.instance.GetFairyAdsGoldAmount();
			rewardTitle = LocalizationModel.GetLocalizedString("GOLD_POT");
			rewardDescription = LocalizationModel.GetLocalizedString("AMOUNT") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("PERK_DESC_MakeItRain"), "{0}", GHTool.ShowDoubleInShortString(fairyAdsGoldAmount, true));
			iconName = "coinIcon";
			iconScale = 1.2f;
		}
		else if (videoReward == FairyReward.VideoAdsDiamonds)
		{
			rewardTitle = LocalizationModel.GetLocalizedString("DIAMONDS");
			rewardDescription = LocalizationModel.GetLocalizedString("AMOUNT") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("FAIRY_REWARD_VideoAdsDiamonds"), "{0}", GHTool.ShowDoubleInShortString(ServerVarsModel.fairyVideoDiamondCount, true));
			iconName = "diamond";
			iconScale = 1f;
		}
		else if (videoReward == FairyReward.VideoAdsManaRefill)
		{
			rewardTitle = LocalizationModel.GetLocalizedString("MANA_REFILL_TITLE");
			rewardDescription = LocalizationModel.GetLocalizedString("FAIRY_MANA_REFILL");
			iconName = "manaPotionIcon";
			iconScale = 1f;
		}
		this.videoRewardTitleText.text = rewardTitle;
		this.videoRewardText.text = rewardDescription;
		this.videoRewardIcon.SetSprite(iconName);
		this.videoRewardIcon.scale = new Vector3(iconScale, iconScale, 1f);
		Sprite sprite;
		if (videoReward == FairyReward.ActiveSkillHandMidas)
		{
			sprite = Resources.Load<Sprite>("Sprites/FairyPanel/fairyVideoPanelBG_VideoAdsHandOfMidas");
		}
		else
		{
			sprite = Resources.Load<Sprite>("Sprites/FairyPanel/fairyVideoPanelBG_" + enumString);
		}
		this.videoRewardBackground.sprite = sprite;
	}

	private void LogVideoAccepted(PanelScript panelScript)
	{
		this.yesButtonDelegate -= this.LogVideoAccepted;
	}
}
