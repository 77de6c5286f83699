using UnityEngine;

/// <summary>
/// HUD button of one active skill; HUD registers it by activeSkillID.
/// </summary>
public class ActiveSkillButton : MonoBehaviour
{
    public ActiveSkillID activeSkillID;
}
