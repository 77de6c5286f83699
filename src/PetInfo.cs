using System;

/// <summary>
/// One pet: its row of the PetInfo doc (the bonus it gives, its damage) and the level the player has.
/// A level-0 pet is not owned and gives nothing.
/// </summary>
public class PetInfo
{
    public PetID ID;
    public BonusType bonusType;
    public int level;

    // The bonus at level 1 and its rise per level.
    private double bonusBase;
    private double bonusInc;
    // The damage (a share of the tap damage) at level 1, and its rise per level up to
    // ServerVarsModel.petDamageIncLevel1, then up to petDamageIncLevel2, then beyond.
    private double damageBase;
    private double damageInc1;
    private double damageInc2;
    private double damageInc3;

    public PetInfo(PetID ID, BonusType bonusType, InfoDoc doc, int row)
    {
        this.ID = ID;
        this.bonusType = bonusType;
        bonusBase = doc.TryGetCellOrDefault(row, "BonusBase", 0.0);
        bonusInc = doc.TryGetCellOrDefault(row, "BonusInc", 0.0);
        damageBase = doc.TryGetCellOrDefault(row, "DamageBase", 0.0);
        damageInc1 = doc.TryGetCellOrDefault(row, "DamageInc1", 0.0);
        damageInc2 = doc.TryGetCellOrDefault(row, "DamageInc2", 0.0);
        damageInc3 = doc.TryGetCellOrDefault(row, "DamageInc3", 0.0);
    }

    /// <summary>
    /// The pet's bonus of bonusType at the given level, as BonusModel takes it for that type.
    /// </summary>
    public double GetActiveBonus(int level)
    {
        return level <= 0 ? 0 : bonusBase + bonusInc * (level - 1);
    }

    /// <summary>
    /// The pet's damage at the given level, as a share of the tap damage (a PetDamage bonus).
    /// </summary>
    public double GetActiveDamage(int level)
    {
        if (level <= 0)
            return 0;
        int level1 = ServerVarsModel.petDamageIncLevel1;
        int level2 = ServerVarsModel.petDamageIncLevel2;
        return damageBase + damageInc1 * (Math.Min(level, level1) - 1)
            + damageInc2 * Math.Max(0, Math.Min(level, level2) - level1)
            + damageInc3 * Math.Max(0, level - level2);
    }
}
