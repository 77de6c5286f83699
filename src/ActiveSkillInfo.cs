using System;

/// <summary>
/// One active skill: its base duration from the ActiveSkillInfo doc and the time it has left to
/// run.
/// </summary>
public class ActiveSkillInfo
{
    public ActiveSkillID skillID;
    public float duration;
    /// <summary>
    /// Seconds the skill still runs; 0 or less when it is not active.
    /// </summary>
    public float activeTimer;

    public ActiveSkillInfo(ActiveSkillID skillID, float duration)
    {
        this.skillID = skillID;
        this.duration = duration;
    }

    /// <summary>
    /// With false, the base duration of the doc.
    /// </summary>
    public float GetDuration(bool flag)
    {
        if (!flag)
            return duration;
        throw new NotImplementedException();
    }
}
