/*
 * Loads stage data from two info docs at Awake. The BackgroundInfo doc gives a theme, boss and
 * monster list per row, and the BackgroundCycleInfo doc gives cycle rows. Stage-level queries turn
 * an absolute stage into a row index through GetActualLevel, which reads currentCycle and
 * currentCycleIndex. Those two are changed only when GetBackgroundThemeByLevel is asked for a
 * level above the highest seen since the last game load, so the boss and monster lookups use
 * whatever cycle the last theme lookup chose. The class also derives background and ground
 * positions from the camera, picks a font per theme and saves the platform unlock flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GHUnityCore.ECS;


public class BackgroundModel : Singleton<BackgroundModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    private static float groundY;

    /// <summary>
    /// Awake creates a list only for SwordMaster, so lookups for any other character type find no
    /// key.
    /// </summary>
    private Dictionary<CharacterType, List<BackgroundInfo>> characterToStageDict = new Dictionary<CharacterType, List<BackgroundInfo>>(GHComparers.CharacterTypeComparer);

    /// <summary>
    /// Awake adds one entry per PlatformPosition name, all false, and loading a save replaces the
    /// whole dictionary.
    /// </summary>
    public Dictionary<PlatformPosition, bool> platformUnlockedDict = new Dictionary<PlatformPosition, bool>(GHComparers.PlatformPositionComparer);

    /// <summary>
    /// This is the highest stage level passed to GetBackgroundThemeByLevel since the last game
    /// load, and ResetStage sets it back to 0.
    /// </summary>
    private int previousStageLevel;

    public List<BackgroundCycleInfo> backgroundCycleInfoList { get; private set; }

    private int currentCycleIndex;
    private BackgroundCycleInfo currentCycle;

    void Awake()
    {
        backgroundCycleInfoList = new List<BackgroundCycleInfo>();

        // Set Platforms to Locked
        var names = Enum.GetNames(typeof(PlatformPosition));

        for (int i = 0; i < names.Length; i++)
        {
            // Every enum name gets a key, including None and All.
            platformUnlockedDict.Add(GHTool.GetEnum<PlatformPosition>(names[i]), false);
        }

        characterToStageDict.Add(CharacterType.SwordMaster, new List<BackgroundInfo>());
        LoadInfoDoc("BackgroundInfo", CharacterType.SwordMaster);

        // Cycle rows must be loaded before the first cycle is chosen as current.
        LoadBackgroundCycleData();

        // With no cycle rows, currentCycle keeps its default struct value.
        if(backgroundCycleInfoList.Count > 0)
            currentCycle = backgroundCycleInfoList[0];
        else
            GHDebug.LogError("No cycle list was loaded");

        // After each game load the high-water mark drops to 0, so the next theme lookup picks the
        // cycle again.
        GameController.instance.GameLoadedDelegate += ResetStage;
    }

    void ResetStage()
    {
        previousStageLevel = 0;
    }

    private void LoadBackgroundCycleData()
    {
        var doc = InfoDocs.GetInfoDoc("BackgroundCycleInfo");

        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); ++i)
            {
                // A missing or unreadable cell falls back to these values: level 1, themeEnd 10,
                // one monster kind and scale 1. Every struct field is assigned before the row is
                // added.
                BackgroundCycleInfo bgInfo;
                bgInfo.stageLevel = 1;
                bgInfo.themeEnd = 10;
                bgInfo.numberOfMonsters = 1;
                bgInfo.monsterScale = 1f;

                bgInfo.stageLevel = doc.TryGetCellOrDefault(i, "Level", bgInfo.stageLevel);
                bgInfo.themeEnd = doc.TryGetCellOrDefault(i, "ThemeEnd", bgInfo.themeEnd);
                bgInfo.numberOfMonsters = doc.TryGetCellOrDefault(i, "MonsterDiversity", bgInfo.numberOfMonsters);
                bgInfo.monsterScale = doc.TryGetCellOrDefault(i, "Scale", bgInfo.monsterScale);

                backgroundCycleInfoList.Add(bgInfo);
            }
        }
    }

    private void LoadInfoDoc(string infoDocName, CharacterType characterType = CharacterType.SwordMaster)
    {
        var doc = InfoDocs.GetInfoDoc(infoDocName);
        // Columns are read as follows: column 1 is the theme name, column 2 is the boss, and
        // column 3 onward are the regular monsters. Column 0 is never read.
        var bgColumnIndex = 1;
        var monsterColumnIndex = 2;

        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); ++i)
            {
                BackgroundType bgType;

                if (Enum.IsDefined(typeof(BackgroundType), doc.GetRow(i)[bgColumnIndex]) == true)
                {
                    bgType = GHTool.GetEnum<BackgroundType>(doc.GetRow(i)[bgColumnIndex]);
                }
                else
                {
                    GHDebug.LogError(doc.GetRow(i)[bgColumnIndex] + " is not part of the stages. Assigning a stage");
                    // An unknown theme name still keeps the row, using ArcaneFields.
                    bgType = BackgroundType.ArcaneFields;
                }

                var bossInfoString = doc.GetRow(i)[monsterColumnIndex];
                Tuple<MonsterType, int> monster = ParseMonster(bossInfoString);
                List<Tuple<MonsterType, int>> monstersList = new List<Tuple<MonsterType, int>>();

                for (int j = monsterColumnIndex + 1; j < doc.GetRow(i).Count; ++j)
                {
                    var monstersInfoString = doc.GetRow(i)[j];
                    monstersList.Add(ParseMonster(monstersInfoString));
                }

                // Rows without monster columns are dropped, so list indexes count only the kept
                // rows, not doc rows.
                if (monstersList.Count > 0)
                {
                    characterToStageDict[characterType].Add(new BackgroundInfo(bgType, monster, monstersList));
                }
                else
                {
                    GHDebug.LogError("Row " + i + ": Monsters is empty, not a valid entry");
                }
            }
        }
        else
        {
            GHDebug.LogError("Background Info is NULL");
        }
    }

    /// <summary>
    /// The last character is read as the variation digit and the rest as the type name, so
    /// "Cactus1" gives (Cactus, 1). Only one digit is supported: "Cactus12" gives type "Cactus1",
    /// which fails. The input must be non-empty, because Remove is called with Length - 1.
    /// </summary>
    private Tuple<MonsterType, int> ParseMonster(string monsterString)
    {
        Tuple<MonsterType, int> ret = null;
        var monsterIndex = 0;
        var monsterTypeString = monsterString.Remove(monsterString.Length - 1);

        if (int.TryParse(monsterString[monsterString.Length - 1].ToString(), out monsterIndex) == true)
        {
            if (Enum.IsDefined(typeof(MonsterType), monsterTypeString) == true)
            {
                ret = new Tuple<MonsterType, int>(GHTool.GetEnum<MonsterType>(monsterTypeString), monsterIndex);
            }
            else
            {
                GHDebug.LogError(monsterString + " is not part of the monsters.");
            }
        }
        else
        {
            GHDebug.LogError(monsterString + " does not have a variation number on it.");
        }

        // Assign benign cactus
        if (ret == null)
        {
            GHDebug.LogError(monsterString + " parsing this monster created null. Defaulting.");
            // Any parse failure yields (Cactus, 1), so the row keeps its monster slot.
            ret = new Tuple<MonsterType, int>(MonsterType.Cactus, 1);
        }        

        return ret;
    }

    public Tuple<MonsterType, int> GetBossByLevel(int stageLevel, CharacterType characterType = CharacterType.SwordMaster)
    {
        // The index comes from GetActualLevel with no bounds check, so the level must map inside
        // the list.
        var actualLevel = GetActualLevel(stageLevel);

        return characterToStageDict[characterType][actualLevel].stageBoss;
    }

    public List<Tuple<MonsterType, int>> GetMonsterListByLevel(int stageLevel, CharacterType characterType = CharacterType.SwordMaster)
    {
        var actualLevel = GetActualLevel(stageLevel);

        return characterToStageDict[characterType][actualLevel].monsterIDList;
    }

    public BackgroundType GetBackgroundThemeByLevel(int _stageLevel, CharacterType characterType = CharacterType.SwordMaster)
    {
        if(_stageLevel < 0)
        {
            // A negative level returns None without touching the cycle state.
            return BackgroundType.None;
        }

        // The cycle is recomputed only when the level rises. Going back to a lower stage reuses
        // the current cycle until ResetStage runs.
        if (_stageLevel > previousStageLevel)
        {
            previousStageLevel = _stageLevel;
            currentCycle = GetCurrentBackgroundCycleInfo(_stageLevel);
        }

       var actualLevel = GetActualLevel(_stageLevel);

        return characterToStageDict[characterType][actualLevel].backgroundType;
    }

    /// <summary>
    /// Maps an absolute level to a 0-based row within the current cycle. Take cycles starting at 1
    /// (themeEnd 10) and 50 (themeEnd 20). At cycle index 0 the offset is 0. Level 25 is not past
    /// 50, so the divisor is 11, and 25 % 11 = 3 gives index 2. Level 11 gives 0. At cycle index 1,
    /// level 60 is past 50, so the divisor is 20, and (60 - 50) % 20 = 10 gives index 9.
    /// </summary>
    private int GetActualLevel(int stageLevel)
    {
        int stage_relative_to_cyle = 0;

        if(currentCycleIndex > 0)
        {
            stage_relative_to_cyle = backgroundCycleInfoList[currentCycleIndex].stageLevel;
        }

        var actualLevel = (stageLevel - stage_relative_to_cyle) % (currentCycle.themeEnd + (stageLevel > backgroundCycleInfoList[backgroundCycleInfoList.Count - 1].stageLevel ? 0 : 1));

        if (actualLevel < 0)
            actualLevel = 0;

        // Converts the 1-based remainder to a 0-based index, so remainders 0 and 1 both map to row
        // 0.
        return actualLevel - (actualLevel == 0 ? 0 : 1);
    }

    /// <summary>
    /// Takes a raw list index and bypasses the cycle mapping entirely.
    /// </summary>
    public BackgroundInfo GetLevelInfo(int level, CharacterType characterType = CharacterType.SwordMaster)
    {
        return characterToStageDict[characterType][level];
    }

    public Vector3 GetBackgroundPos()
    {
        float orthoSize = MainCamera.instance.camera.orthographicSize;
        // Subtracts a fraction of the full visible height from the top edge. With orthoSize 10 and
        // a constant of 0.25, this gives 10 - 0.25 * 20 = 5.
        float visibleYBoundary = orthoSize - GHConst.STAGE_GROUND_Y_PERCENTAGE * (2 * orthoSize);

        return new Vector3(0, visibleYBoundary, GHConst.BACKGROUND_Z);
    }

    public Vector3 GetGroundPos()
    {
        float orthoSize = MainCamera.instance.camera.orthographicSize;
        float visibleYBoundary = orthoSize - GHConst.STAGE_GROUND_Y_PERCENTAGE * (2 * orthoSize);

        // Uses the same Y as GetBackgroundPos, and only the Z differs.
        return new Vector3(0, visibleYBoundary, GHConst.GROUND_Z);
    }

    public string GetStageIconName(int stage)
    {
        // The name is the theme's integer value plus the stage's position within its world, so
        // stage 1 ends in "_0". The theme lookup can advance the cycle state as a side effect.
        return "StageIcon" + ((int)GetBackgroundThemeByLevel(stage)) + "_" + ((stage - 1) % GHConst.STAGES_PER_WORLD);
    }

    public void AdjustToGround(GameObject GO)
    {
        // Measures the object's offset from the boundary at this fixed size and reapplies it below
        // the live ground Y. If the boundary is 5 and y is 3, diff is 2, so the new y is groundY -
        // 2.
        float orthoSize = 9.598595f;
        float visibleYBoundary = orthoSize - GHConst.STAGE_GROUND_Y_PERCENTAGE * (2 * orthoSize);

        var diff = visibleYBoundary - GO.transform.position.y;
        GO.transform.position = new Vector3(GO.transform.position.x, BackgroundModel.instance.GetGroundPos().y - diff, GO.transform.position.z);
    }

    /// <summary>
    /// Important to use this function due to limitations in the rendering system!
    /// </summary>
    public static tk2dFontData GetFontForBackground(BackgroundType type)
    {
        // Unlisted themes, including None, fall through to StageBlue.
        switch(type)
        {
            case BackgroundType.EnchantedForest:
                return LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageGreen);
            case BackgroundType.FalloutLand:
            case BackgroundType.FlamingCavern:
            case BackgroundType.BushidoValley:
                return LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageRed);
            case BackgroundType.ArcaneFields:
            case BackgroundType.MechFactory:
                return LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StagePurple);
            default:
                return LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageBlue);
        }
    }

    public BackgroundCycleInfo GetCurrentBackgroundCycleInfo(int stageLevel)
    {
        // A level at or past the last cycle's start always uses the last cycle.
        if(stageLevel >= backgroundCycleInfoList[backgroundCycleInfoList.Count - 1].stageLevel)
        {
            currentCycleIndex = backgroundCycleInfoList.Count - 1;
            return backgroundCycleInfoList[currentCycleIndex];
        }

        for(int i = 0; i < BackgroundModel.instance.backgroundCycleInfoList.Count; i++)
        {
            // Finds the first cycle starting at or after the level and takes the one before it.
            // With starts 1, 50 and 100, level 60 gives index 1, and level 50 gives index 0. A
            // cycle's own start level therefore still counts in the previous cycle.
            if(backgroundCycleInfoList[i].stageLevel >= stageLevel)
            {  
                int previousIndex = i - 1;
                if(i == 0) previousIndex = 0;
                currentCycleIndex = previousIndex;
                return backgroundCycleInfoList[previousIndex];
            }
        }

        return currentCycle;
    }

    public int GetTimesCycled()
    {
        // The cycle index doubles as the count of cycles passed.
        return currentCycleIndex;
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Only the platform flags are saved. Cycle state is rebuilt by later theme lookups.
        saveDict.Add("platformUnlockedDict", platformUnlockedDict);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // If there is no saved entry, the freshly initialised all-false dictionary is kept.
        platformUnlockedDict = saveDict.GetValueOrDefault("platformUnlockedDict", platformUnlockedDict);
    }
}
