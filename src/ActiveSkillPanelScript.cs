using UnityEngine;

/// <summary>
/// Info panel for one active skill: its name, its effect at its level (at level 1 before it is
/// learnt), its level, mana cost, duration and cooldown. The yes button learns or levels the
/// skill for the gold it shows; it tells the sword master level needed first, or that the top
/// level is reached.
/// </summary>
public class ActiveSkillPanelScript : PanelScript
{
	private ActiveSkillID skillID;

	public void Initialize(ActiveSkillID iSkillID)
	{
		skillID = iSkillID;
		SetTitle("ACTIVE_SKILL_NAME_" + skillID);
		Refresh();
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		if (Singleton<ActiveSkillModel>.instance.LevelUpSkill(skillID))
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
		}
		Refresh();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		BigCloseButtonHandler();
	}

	private void Refresh()
	{
		ActiveSkillModel model = Singleton<ActiveSkillModel>.instance;
		ActiveSkillInfo info = model.GetSkillInfo(skillID);
		if (info == null)
			return;
		int level = model.GetSkillLevel(skillID);
		// Chances and gold shares show as percents, the other amounts as they are.
		double amount = model.GetSkillAmount(skillID, Mathf.Max(level, 1));
		if (skillID == ActiveSkillID.CritBoost || skillID == ActiveSkillID.HandOfMidas)
			amount *= 100;
		string effect = GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_DESC_" + skillID), GHTool.ShowDoubleInShortString(amount, true));
		string stats = GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_STATS"), level, info.maxLevel,
			Mathf.CeilToInt(info.GetManaCost()), GHTool.ShowDoubleInShortString(info.GetDuration(true), true), Mathf.CeilToInt(info.cooldown));
		SetDescription(effect + "\n" + stats);

		if (level >= info.maxLevel)
			SetYesButtonText(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_MAX_LEVEL"));
		else if (Singleton<PlayerModel>.instance.level < info.unlockLevel)
			SetYesButtonText(GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_UNLOCK_LEVEL"), info.unlockLevel));
		else
			SetYesButtonText(GHTool.Format(LocalizationModel.GetLocalizedString(level == 0 ? "ACTIVE_SKILL_LEARN" : "ACTIVE_SKILL_LEVEL_UP"), GHTool.ShowDoubleInShortString(info.GetUpgradeCost(level), true)));
	}
}
