using System;
using UnityEngine;

/// <summary>
/// Hit points and gold of the current stage's monsters.
/// </summary>
public class MonsterModel : Singleton<MonsterModel>
{
    public double GetMonsterCurrentHP()
    {
        throw new NotImplementedException();
    }

    public double GetMonsterBaseGold()
    {
        throw new NotImplementedException();
    }

    public double GetMonsterCurrentGold()
    {
        throw new NotImplementedException();
    }

    public double GetChestersonGold()
    {
        throw new NotImplementedException();
    }
}
