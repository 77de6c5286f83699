using UnityEngine;
using System.Collections.Generic;
using LWF.CombinedMeshRenderer;

/// <summary>
/// The clan dungeon boss: its sheet depends on the boss level, broken armour parts are erased
/// from it, and several items (one per track index) follow its animation. Each tracked item has
/// its own track flags file, rows of frame, x, y and rotation (radians) as LWFSprite's.
/// </summary>
public class DungeonMonsterLWFSprite : LWFSprite<DungeonMonsterAnimations>
{
    public LWFAsset[] trackedItemFlagsAssets = new LWFAsset[0];

    // The parts erased from the current sheet.
    public HashSet<string> erasedParts { get; private set; } = new HashSet<string>();

    private List<Dictionary<int, Vector3>> trackedPositions = new List<Dictionary<int, Vector3>>();
    private List<Dictionary<int, Vector3>> trackedRotations = new List<Dictionary<int, Vector3>>();

    public override void Initialize()
    {
        base.Initialize();
        trackedPositions.Clear();
        trackedRotations.Clear();
        foreach (LWFAsset asset in trackedItemFlagsAssets)
        {
            Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
            Dictionary<int, Vector3> rotations = new Dictionary<int, Vector3>();
            trackedPositions.Add(positions);
            trackedRotations.Add(rotations);
            asset.LoadAsset<TextAsset>((TextAsset data) =>
            {
                if (data == null)
                {
                    Debug.LogError("Failed to load Track Flags: " + asset.assetPath);
                    return;
                }
                foreach (string row in data.text.Split('\n'))
                {
                    if (row.Trim() == string.Empty)
                        continue;
                    string[] columns = GHTool.ParseRow(row);
                    int frame = System.Convert.ToInt32(columns[0]);
                    positions[frame] = new Vector3((float)System.Convert.ToDouble(columns[1]), (float)System.Convert.ToDouble(columns[2]));
                    rotations[frame] = Vector3.forward * (float)System.Convert.ToDouble(columns[3]) * Mathf.Rad2Deg;
                }
            });
        }
    }

    /// <summary>
    /// Puts the whole sheet of the level's monster on the sprite's material.
    /// </summary>
    public void SetUpSheet(int monsterLevel)
    {
        erasedParts.Clear();
        Texture2D sheet = Resources.Load<Texture2D>(Singleton<ClanDungeonModel>.instance.GetClanDungeonMonsterSheetName(monsterLevel));
        GetComponentInChildren<CombinedMeshComponent>(true).GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", sheet);
    }

    /// <summary>
    /// The part no longer shows on the sheet (the sheet's art is not here: the part is noted).
    /// </summary>
    public void EraseTexture(string partName)
    {
        erasedParts.Add(partName);
    }

    public Vector3 GetTrackedItemPosition(int trackIndex)
    {
        Vector3 position = Vector3.zero;
        if (trackObject && trackIndex < trackedPositions.Count)
            trackedPositions[trackIndex].TryGetValue(currentFrame, out position);
        return position;
    }

    public Vector3 GetTrackeItemRotation(int trackIndex)
    {
        Vector3 rotation = Vector3.zero;
        if (trackObject && trackIndex < trackedRotations.Count)
            trackedRotations[trackIndex].TryGetValue(currentFrame, out rotation);
        return rotation;
    }
}
