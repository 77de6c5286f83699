/*
 * Holds data for one stage row: its background theme, the boss as a monster type with a variation
 * number, and the regular monsters for that stage.
 */
using System;
using System.Collections.Generic;

public class BackgroundInfo
{
    public BackgroundType backgroundType;
    public Tuple<MonsterType, int> stageBoss;
    public List<Tuple<MonsterType, int>> monsterIDList = new List<Tuple<MonsterType, int>>();

    public BackgroundInfo() {}

    public BackgroundInfo(BackgroundType bgType, Tuple<MonsterType, int> stageBoss, List<Tuple<MonsterType, int>> monsterIDList)
    {
        this.backgroundType = bgType;
        this.stageBoss = stageBoss;
        this.monsterIDList = monsterIDList;
    }
}
