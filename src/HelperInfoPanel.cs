/*
 * Fills the panel for one helper from HelperModel each time Initialize is called, while Awake
 * hooks up the story button once. The story text and button appear only when HelperModel lists
 * that helper's story as unlocked. Otherwise the description is a grey placeholder and the button
 * is hidden. The button opens the lore book at the helper's enum name.
 */
using TMPro;

/// <summary>
/// Info panel for one helper, opened from its list item: its name, its story once unlocked (the
/// first hire unlocks it), its figures and skills, and a button to its page of the lore book.
/// </summary>
public class HelperInfoPanel : PanelScript
{
	public TextMeshPro statsText;
	public TextMeshPro skillsText;
	public tk2dUIItem storyButton;

	private HelperID helperID;

	protected override void Awake()
	{
		base.Awake();
		// Subscribed once here, so calling Initialize again for another helper adds no extra
		// handlers.
		storyButton.OnClick += StoryButtonHandler;
	}

	public void Initialize(HelperID ID)
	{
		helperID = ID;
		// Title and description get key strings built from the ID, unlike stats and skills, which
		// are looked up through LocalizationModel here.
		SetTitle("HELPERNAME_" + helperID);
		HelperModel helperModel = Singleton<HelperModel>.instance;
		HelperInfo info = helperModel.GetHelperInfo(helperID);
		bool storyUnlocked = helperModel.helperStoryUnlocked.Contains(helperID);
		SetDescription(storyUnlocked ? "HELPERSTORY_" + helperID : "<#B8B8B8FF>?????????????????????</color>");
		storyButton.gameObject.SetActive(storyUnlocked);

		// Three lines: level, short-form DPS followed by the type icon, then weapon level.
		statsText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), info.level) + "\n"
			+ GHTool.Format(LocalizationModel.GetLocalizedString("DPS_AMOUNT"), GHTool.ShowDoubleInShortString(info.currentDPS, true)) + " " + helperModel.getHelperTypeIcon(info) + "\n"
			+ LocalizationModel.GetLocalizedString("HELPER_MASTERIES") + ": " + info.GetWeaponLevel();
		string skills = string.Empty;
		for (int i = 0; i < info.helperSkills.Count; i++)
		{
			HelperSkillInfo skill = info.helperSkills[i];
			// A newline goes only before later entries, so there is no trailing break; locked
			// skills add their required level in brackets.
			skills += (i > 0 ? "\n" : string.Empty) + LocalizationModel.GetLocalizedString("HELPERSKILL_NAME_" + skill.skillID) + ": "
				+ Singleton<BonusModel>.instance.GetBonusDisplayString(skill.amount, skill.bonusType)
				+ (skill.isUnlocked ? string.Empty : " (" + GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), skill.requiredLevel) + ")");
		}
		skillsText.text = skills;
	}

	private void StoryButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateLoreBookPanel(GHTool.GetEnumString(helperID));
	}
}
