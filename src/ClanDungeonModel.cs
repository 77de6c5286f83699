using System;
using System.Collections.Generic;

/// <summary>
/// The clan quest monsters: the parts each one loses as it is hurt, and its icon.
/// </summary>
public class ClanDungeonModel : Singleton<ClanDungeonModel>
{
    public List<string> GetBrakeList(int monsterLevel)
    {
        throw new NotImplementedException();
    }

    public string GetClanDungeonMonsterIconName(int monsterLevel)
    {
        throw new NotImplementedException();
    }
}
