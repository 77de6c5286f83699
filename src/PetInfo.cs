using System;

/// <summary>
/// One pet: its row of the PetInfo doc (the bonus it gives) and the level the player has.
/// </summary>
public class PetInfo
{
    public PetID ID;
    public BonusType bonusType;
    public int level;

    public PetInfo(PetID ID, BonusType bonusType)
    {
        this.ID = ID;
        this.bonusType = bonusType;
    }

    /// <summary>
    /// The pet's bonus of bonusType at the given level.
    /// </summary>
    public double GetActiveBonus(int level)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The pet's damage bonus at the given level.
    /// </summary>
    public double GetActiveDamage(int level)
    {
        throw new NotImplementedException();
    }
}
