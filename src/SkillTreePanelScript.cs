/*
 * Every view of the panel comes from one selected node index. Init, a node click, a language
 * change and Yes each set or use that index and then call Refresh. Refresh redraws every node from
 * SkillTreeModel, then the selected talent's name, level, effect, requirement and button text. The
 * model does the upgrading and skill point spending; the panel only asks and redraws.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The skill tree. PanelModel keeps one and reuses it, so closing hides its main container instead
/// of destroying it; the next CreateSkillTreePanel shows it again. Each node (a TalentItemScript
/// with a tk2dUIItem) shows its talent's level and state and selects it when clicked; the panel
/// shows the selected talent's level, effect and what it needs, and Yes upgrades it with skill
/// points.
/// </summary>
public class SkillTreePanelScript : PanelScript
{
	public GameObject mainContainer;
	public TalentItemScript[] talentItems;
	public TextMeshPro skillPointsText;
	public TextMeshPro talentNameText;
	public TextMeshPro talentLevelText;
	public TextMeshPro requirementText;

	private int selectedIndex;

	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < talentItems.Length; i++)
		{
			// Each delegate needs its own copy of the index; capturing i itself would leave every
			// node selecting talentItems.Length after the loop.
			int index = i;
			talentItems[i].GetComponent<tk2dUIItem>().OnClick += delegate { SelectTalent(index); };
		}
	}

	public void Init(int startingSkillIndex)
	{
		SetTitle("SKILL_TREE");
		// This is an index into talentItems, not a TalentID, so it must lie within the array for
		// ShowSelectedTalent to read its node.
		selectedIndex = startingSkillIndex;
		Refresh();
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		Refresh();
	}

	private void SelectTalent(int index)
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		selectedIndex = index;
		Refresh();
	}

	/// <summary>
	/// Yes upgrades the selected talent when its prerequisite, stage and cost allow.
	/// </summary>
	protected override void YesButtonHandler()
	{
		TalentItemScript item = talentItems[selectedIndex];
		bool upgraded = Singleton<SkillTreeModel>.instance.UpgradeTalent(item.skillTreeID);
		Singleton<AudioController>.instance.PlaySound(upgraded ? SoundEnum.Upgrade : SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1f);
		// Redraws even on failure, and before the blink, because one upgrade changes skill points
		// and can unlock prerequisites or affordability on other nodes.
		Refresh();
		if (upgraded)
			item.BlinkUpgrade();
	}

	private void Refresh()
	{
		SkillTreeModel model = Singleton<SkillTreeModel>.instance;
		skillPointsText.text = GHTool.Format(LocalizationModel.GetLocalizedString("SKILL_POINTS_AVAILABLE"), Singleton<PlayerModel>.instance.skillPoints);
		for (int i = 0; i < talentItems.Length; i++)
		{
			TalentItemScript item = talentItems[i];
			int level = model.GetTalentLevel(item.skillTreeID);
			bool canUpgrade = model.CanUpgradeTalent(item.skillTreeID);
			item.Init(level, level > 0);
			item.Unlock(level > 0);
			item.SetPrereqLocked(model.GetPrereqMet(item.skillTreeID));
			item.CanUpgrade(canUpgrade);
			if (canUpgrade)
				item.TweenUpgrade();
			else
				item.StopTweenUpgrade();
			item.Highlight(i == selectedIndex);
		}
		ShowSelectedTalent();
	}

	private void ShowSelectedTalent()
	{
		SkillTreeModel model = Singleton<SkillTreeModel>.instance;
		TalentItemScript item = talentItems[selectedIndex];
		TalentID talentID = item.skillTreeID;
		int level = model.GetTalentLevel(talentID);
		int maxLevel = model.GetMaxLevel(talentID);
		string effect = LocalizationModel.GetLocalizedString(item.localizationTextHeader + "_DESC");

		talentNameText.text = LocalizationModel.GetLocalizedString(item.localizationTextHeader);
		talentLevelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("TALENT_LEVEL"), level, maxLevel);
		description.text = GHTool.Format(effect, model.GetTalentAmount(talentID, level));
		// A talent the doc does not list has max level 0, so it also lands here showing MAX; Yes
		// on it only plays the unavailable sound, since UpgradeTalent returns false.
		if (level >= maxLevel)
		{
			requirementText.text = LocalizationModel.GetLocalizedString("TALENT_MAX_LEVEL");
			yesButtonText.text = LocalizationModel.GetLocalizedString("MAX");
			return;
		}
		// Only one requirement is shown: a missing prerequisite wins over the stage, and with both
		// met the next level's effect appears, e.g. level 2 of 5 shows the level 3 amount.
		if (!model.GetPrereqMet(talentID))
			requirementText.text = GHTool.Format(LocalizationModel.GetLocalizedString("TALENT_REQUIRES"), GetTalentName(model.GetPrerequisite(talentID)));
		else if (!model.GetStageReqMet(talentID))
			requirementText.text = GHTool.Format(LocalizationModel.GetLocalizedString("TALENT_STAGE_REQ"), model.GetStageRequirement(talentID));
		else
			requirementText.text = GHTool.Format(LocalizationModel.GetLocalizedString("TALENT_NEXT"), GHTool.Format(effect, model.GetTalentAmount(talentID, level + 1)));
		yesButtonText.text = GHTool.Format(LocalizationModel.GetLocalizedString("TALENT_UPGRADE"), model.GetUpgradeCost(talentID));
	}

	private string GetTalentName(TalentID talentID)
	{
		// The name is found through the node that holds that talent, so a prerequisite needs its
		// own node in talentItems.
		return LocalizationModel.GetLocalizedString(Array.Find(talentItems, t => t.skillTreeID == talentID).localizationTextHeader);
	}

	public override void DestroyPanel()
	{
		// Hiding rather than destroying keeps the object, its click handlers and selectedIndex
		// until the next Init.
		mainContainer.SetActive(false);
	}
}
