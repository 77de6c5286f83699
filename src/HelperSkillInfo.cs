using System;

/// <summary>
/// One helper skill: its row of the HelperSkillInfo doc (owner, level needed, the bonus it gives)
/// and whether the player has unlocked it.
/// </summary>
public class HelperSkillInfo
{
    public int skillID;
    public HelperID owner;
    public int requiredLevel;
    public bool isUnlocked;
    // The BonusModel bonus an unlocked skill gives, as BonusModel.ModifyBonus takes it.
    public BonusType bonusType;
    public double amount;

    public HelperSkillInfo(int skillID, HelperID owner, int requiredLevel, BonusType bonusType, double amount)
    {
        this.skillID = skillID;
        this.owner = owner;
        this.requiredLevel = requiredLevel;
        this.bonusType = bonusType;
        this.amount = amount;
    }

    /// <summary>
    /// The gold the skill costs to unlock: passiveSkillCostMultiplier times the owner's next level
    /// at the required level.
    /// </summary>
    public double GetUnlockCost()
    {
        return Singleton<HelperModel>.instance.GetHelperInfo(owner).GetUpgradeCost(requiredLevel, 1) * ServerVarsModel.passiveSkillCostMultiplier;
    }
}
