using System.Collections.Generic;

/// <summary>
/// The clan quest monsters, from the info docs: DungeonMonsterSetUp gives each level its monster,
/// DungeonMonsterReference each monster its icon and sheet, DungeonMonsterBrakeInfo the parts each
/// monster loses as it is hurt, in order. A level past the last row of DungeonMonsterSetUp takes
/// the last row, one before the first the first.
/// </summary>
public class ClanDungeonModel : Singleton<ClanDungeonModel>
{
    private SortedDictionary<int, string> monsterOfLevel = new SortedDictionary<int, string>();
    private Dictionary<string, string> icons = new Dictionary<string, string>();
    private Dictionary<string, string> sheets = new Dictionary<string, string>();
    private Dictionary<string, List<string>> brakeLists = new Dictionary<string, List<string>>();

    void Awake()
    {
        InfoDoc setUp = InfoDocs.GetInfoDoc("DungeonMonsterSetUp");
        for (int i = 0; setUp != null && i < setUp.GetRowCount(); i++)
        {
            monsterOfLevel[setUp.TryGetCellOrDefault(i, "Level", 0)] = setUp.GetCellString(i, "MonsterID");
        }
        InfoDoc reference = InfoDocs.GetInfoDoc("DungeonMonsterReference");
        for (int i = 0; reference != null && i < reference.GetRowCount(); i++)
        {
            icons[reference.GetCellString(i, "MonsterID")] = reference.GetCellString(i, "Icon");
            sheets[reference.GetCellString(i, "MonsterID")] = reference.GetCellString(i, "Sheet");
        }
        InfoDoc brakes = InfoDocs.GetInfoDoc("DungeonMonsterBrakeInfo");
        for (int i = 0; brakes != null && i < brakes.GetRowCount(); i++)
        {
            string monsterID = brakes.GetCellString(i, "MonsterID");
            if (!brakeLists.ContainsKey(monsterID))
            {
                brakeLists[monsterID] = new List<string>();
            }
            brakeLists[monsterID].Add(brakes.GetCellString(i, "Part"));
        }
    }

    private string GetMonsterID(int monsterLevel)
    {
        string monsterID = string.Empty;
        foreach (KeyValuePair<int, string> row in monsterOfLevel)
        {
            if (row.Key <= monsterLevel || monsterID == string.Empty)
            {
                monsterID = row.Value;
            }
        }
        return monsterID;
    }

    /// <summary>
    /// A copy, in the order the parts break.
    /// </summary>
    public List<string> GetBrakeList(int monsterLevel)
    {
        List<string> parts;
        return brakeLists.TryGetValue(GetMonsterID(monsterLevel), out parts) ? new List<string>(parts) : new List<string>();
    }

    public string GetClanDungeonMonsterIconName(int monsterLevel)
    {
        string icon;
        return icons.TryGetValue(GetMonsterID(monsterLevel), out icon) ? icon : string.Empty;
    }

    /// <summary>
    /// The Resources path of the monster's sprite sheet.
    /// </summary>
    public string GetClanDungeonMonsterSheetName(int monsterLevel)
    {
        string sheet;
        return sheets.TryGetValue(GetMonsterID(monsterLevel), out sheet) ? sheet : string.Empty;
    }
}
