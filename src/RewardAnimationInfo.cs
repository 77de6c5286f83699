/*
 * Holds one reward to animate: its type, display name, image name, an end callback and a size from
 * 1 to 3. The properties are set only in the constructor. It fills in a localized name and a
 * sprite name for the Diamond, Gold, SkillPoint, ManaPotion and Relic types, logs an error for
 * other types that lack them, and forces an out-of-range size back to 2.
 */
using System;
using UnityEngine;

public class RewardAnimationInfo
{
	public RewardAnimationType rewardAnimationType {get; private set;}
	public string name 							   {get; private set;}
	public string imageName 					   {get; private set;}
	public System.Action psEndedAction			   {get; private set;}	
	public int rewardValue						   {get; private set;} // rewardValue can be 1,2 or 3, where 1 is a a small reward (ie 100 gold) and 3 is a large reward (ie 10,000,000 gold)
	
	public RewardAnimationInfo(RewardAnimationType rewardAnimationType, string name = null, string imageName = null, System.Action psEndedAction = null, int rewardValue = 2)
	{
		this.rewardAnimationType = rewardAnimationType;
		this.name = name;
		this.imageName = imageName;
		this.psEndedAction = psEndedAction;
		this.rewardValue = rewardValue;
		
		// Only a null name gets the default; an empty string passed in is kept as it is.
		if (name == null)
		{
			if (rewardAnimationType == RewardAnimationType.Diamond)
				this.name = LocalizationModel.GetLocalizedString("DIAMONDS");
			else if (rewardAnimationType == RewardAnimationType.Gold)
				this.name = LocalizationModel.GetLocalizedString("GOLD");
			else if (rewardAnimationType == RewardAnimationType.SkillPoint)
				this.name = LocalizationModel.GetLocalizedString("SKILL_POINT");
			else if (rewardAnimationType == RewardAnimationType.ManaPotion)
				this.name = LocalizationModel.GetLocalizedString("PERK_TITLE_ManaPotion");
			else if (rewardAnimationType == RewardAnimationType.Relic)
				this.name = LocalizationModel.GetLocalizedString("RELICS");
			else
			{
				GHDebug.LogError("You need to supply a name if the RewardAnimationType isn't Diamond, Gold, SkillPoint, ManaPotion or Relic");
				this.name = string.Empty;
			}
		}
		
		// Unlike the name, an empty image name is also replaced by the default.
		if (string.IsNullOrEmpty(imageName))
		{
			if (rewardAnimationType == RewardAnimationType.Diamond)
				this.imageName = "diamondReward";
			else if (rewardAnimationType == RewardAnimationType.Gold)
				this.imageName = "goldReward";
			else if (rewardAnimationType == RewardAnimationType.SkillPoint)
				this.imageName = "skillPointReward";
			else if (rewardAnimationType == RewardAnimationType.ManaPotion)
				this.imageName = "manaPotionWithOutline";
			else if (rewardAnimationType == RewardAnimationType.Relic)
				this.imageName = "relicReward";
			else
			{
				GHDebug.LogError("You need to supply an imageName if the RewardAnimationType isn't Diamond, Gold, SkillPoint, ManaPotion or Relic");
				this.imageName = string.Empty;
			}
		}

		// Any value outside 1 to 3 is logged and replaced, for example 5 becomes 2.
		if (rewardValue < 1 || rewardValue > 3)
		{
			GHDebug.LogError("rewardValue can only be 1, 2 or 3! Got " + rewardValue);
			this.rewardValue = 2;
		}
	}
}
