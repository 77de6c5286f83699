using UnityEngine;
using System;

/// <summary>
/// The clan dungeon boss: its sheet depends on the boss level, broken armour parts are erased
/// from it, and several items (one per track index) follow its animation.
/// </summary>
public class DungeonMonsterLWFSprite : LWFSprite<DungeonMonsterAnimations>
{
    public void SetUpSheet(int monsterLevel)
    {
        throw new NotImplementedException();
    }

    public void EraseTexture(string partName)
    {
        throw new NotImplementedException();
    }

    public Vector3 GetTrackedItemPosition(int trackIndex)
    {
        throw new NotImplementedException();
    }

    public Vector3 GetTrackeItemRotation(int trackIndex)
    {
        throw new NotImplementedException();
    }
}
