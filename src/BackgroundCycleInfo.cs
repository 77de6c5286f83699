/// <summary>
/// One row of BackgroundCycleInfo: from stageLevel on, themes change every themeEnd stages, with
/// numberOfMonsters kinds of monster drawn at monsterScale.
/// </summary>
public struct BackgroundCycleInfo
{
    public int stageLevel;
    public int themeEnd;
    public int numberOfMonsters;
    public float monsterScale;
}
