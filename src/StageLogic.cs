using System;

/// <summary>
/// The fight of one stage type (the main stages or the clan dungeon): takes the damage dealt to
/// its monster.
/// </summary>
public class StageLogic
{
    /// <summary>
    /// Returns true when the hit landed on a monster.
    /// </summary>
    public bool AttackMonster(double damage, DamageType damageType)
    {
        throw new NotImplementedException();
    }

    public int GetNextStage()
    {
        return Singleton<StageLogicController>.instance.currentStage + 1;
    }
}
