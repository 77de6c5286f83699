using System;

/// <summary>
/// One helper skill: its row of the HelperSkillInfo doc (owner, level needed) and whether the
/// player has unlocked it.
/// </summary>
public class HelperSkillInfo
{
    public int skillID;
    public HelperID owner;
    public int requiredLevel;
    public bool isUnlocked;

    public HelperSkillInfo(int skillID, HelperID owner, int requiredLevel)
    {
        this.skillID = skillID;
        this.owner = owner;
        this.requiredLevel = requiredLevel;
    }

    /// <summary>
    /// The gold the skill costs to unlock.
    /// </summary>
    public double GetUnlockCost()
    {
        throw new NotImplementedException();
    }
}
