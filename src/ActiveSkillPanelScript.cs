/// <summary>
/// Info panel for one active skill. It shows the skill's name; its level, cost and effect belong
/// to the active skills job.
/// </summary>
public class ActiveSkillPanelScript : PanelScript
{
	private ActiveSkillID skillID;

	public void Initialize(ActiveSkillID iSkillID)
	{
		skillID = iSkillID;
		SetTitle("ACTIVE_SKILL_NAME_" + skillID);
	}
}
