/*
 * Tracks which avatars the player has unlocked and seen, and which one is current. Awake reads
 * each avatar's required level and stage from the AvatarInfo doc, then subscribes to game load,
 * level change and stage change. Each of those events runs UnlockReachedAvatars, but only level
 * and stage changes announce new unlocks. An unlocked avatar missing from seenAvatars counts as
 * new until MarkAvatarsAsSeen. The current avatar and both lists go into the global save and come
 * back on load, with the lists written as enum names.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's avatars: the current one, those unlocked, and which of those the player has seen.
/// Avatar1 is the starting avatar; the AvatarInfo doc gives the sword master level and the stage
/// that unlock each of the others.
/// </summary>
public class AvatarModel : Singleton<AvatarModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<AvatarID> AvatarChangedDelegate;
    public Action AvatarModelLoadedDelegate;
    public Action<int> AvatarsSeenDelegate;
    public Action<AvatarID> AvatarUnlockedDelegate;

    private AvatarID avatar = AvatarID.Avatar1;
    private List<AvatarID> unlockedAvatars = new List<AvatarID> { AvatarID.Avatar1 };
    private HashSet<AvatarID> seenAvatars = new HashSet<AvatarID> { AvatarID.Avatar1 };

    // In the AvatarInfo doc's row order.
    private List<AvatarID> avatarIDs = new List<AvatarID>();
    private Dictionary<AvatarID, int> requiredLevels = new Dictionary<AvatarID, int>();
    private Dictionary<AvatarID, int> requiredStages = new Dictionary<AvatarID, int>();

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("AvatarInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                AvatarID avatarID;
                // A row whose AvatarID cannot be read is skipped, and so is a later row that
                // repeats an ID, so the first row for an ID wins. A missing RequiredLevel or
                // RequiredStage cell becomes 0, which any level or stage of 0 or more meets.
                if (doc.TryGetCell<AvatarID>(i, "AvatarID", out avatarID, false) && !avatarIDs.Contains(avatarID))
                {
                    avatarIDs.Add(avatarID);
                    requiredLevels[avatarID] = doc.TryGetCellOrDefault(i, "RequiredLevel", 0);
                    requiredStages[avatarID] = doc.TryGetCellOrDefault(i, "RequiredStage", 0);
                }
            }
        }
        // Every unlock check starts from one of these three events, so an avatar unlocks only on a
        // load, a level change or a stage change.
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<PlayerModel>.instance.LevelChangedDelegate += LevelChangedHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
    }

    /// <summary>
    /// Avatars whose requirements were met while away are unlocked quietly; they still count as
    /// new until the player looks at them.
    /// </summary>
    private void GameLoadedHandler()
    {
        UnlockReachedAvatars(false);
        if (AvatarModelLoadedDelegate != null)
        {
            AvatarModelLoadedDelegate();
        }
    }

    private void LevelChangedHandler(int level)
    {
        UnlockReachedAvatars(true);
    }

    private void StageChangedHandler(StageType stageType)
    {
        UnlockReachedAvatars(true);
    }

    /// <summary>
    /// Both requirements must hold: an avatar needing level 5 and stage 20 stays locked at level 7
    /// until the max stage reached is 20 or more. New unlocks are appended in doc row order, and
    /// nothing here removes them. The Contains check skips Avatar1 and any other avatar already
    /// unlocked.
    /// </summary>
    private void UnlockReachedAvatars(bool tell)
    {
        foreach (AvatarID avatarID in avatarIDs)
        {
            if (unlockedAvatars.Contains(avatarID)
                || Singleton<PlayerModel>.instance.level < requiredLevels[avatarID]
                || Singleton<PlayerModel>.instance.GetMaxStageReached() < requiredStages[avatarID])
            {
                continue;
            }
            unlockedAvatars.Add(avatarID);
            if (tell && AvatarUnlockedDelegate != null)
            {
                AvatarUnlockedDelegate(avatarID);
            }
        }
    }

    /// <summary>
    /// Setting a different avatar tells AvatarChangedDelegate; the player panel also sets it to
    /// preview one.
    /// </summary>
    public AvatarID currentAvatar
    {
        get { return avatar; }
        set
        {
            // Setting the avatar that is already current does not fire AvatarChangedDelegate.
            if (avatar == value)
            {
                return;
            }
            avatar = value;
            if (AvatarChangedDelegate != null)
            {
                AvatarChangedDelegate(avatar);
            }
        }
    }

    /// <summary>
    /// The avatar's sprite is named after its id.
    /// </summary>
    public static string GetAvatarSpriteString(AvatarID avatarID)
    {
        return GHTool.GetEnumString(avatarID);
    }

    public string GetCurrentAvatarSpriteString()
    {
        return GetAvatarSpriteString(currentAvatar);
    }

    /// <summary>
    /// What unlocks the avatar: its required level, else its required stage, else nothing (a
    /// starting avatar).
    /// </summary>
    public string GetAvatarUnlockedByString(AvatarID avatarID)
    {
        int required;
        // When an avatar has both requirements, the level is shown rather than the stage. An
        // avatar missing from the doc, or with both set to 0, gets the default text.
        if (requiredLevels.TryGetValue(avatarID, out required) && required > 0)
        {
            return GHTool.Format(LocalizationModel.GetLocalizedString("AVATAR_UNLOCKED_BY_LEVEL"), required);
        }
        if (requiredStages.TryGetValue(avatarID, out required) && required > 0)
        {
            return GHTool.Format(LocalizationModel.GetLocalizedString("AVATAR_UNLOCKED_BY_STAGE"), required);
        }
        return LocalizationModel.GetLocalizedString("AVATAR_UNLOCKED_BY_DEFAULT");
    }

    public List<AvatarID> GetAllUnlockedAvatarIDsList()
    {
        // This returns the model's own list, so a caller that changes it changes the unlocked
        // avatars.
        return unlockedAvatars;
    }

    public int GetNumberOfNewAvatars()
    {
        int count = 0;
        foreach (AvatarID avatarID in unlockedAvatars)
        {
            if (!seenAvatars.Contains(avatarID))
            {
                count++;
            }
        }
        return count;
    }

    public bool HasNewAvatars()
    {
        return GetNumberOfNewAvatars() > 0;
    }

    public void MarkAvatarsAsSeen()
    {
        // The count is taken before the union, because afterwards it would always be 0. The
        // delegate fires only when at least one avatar was new.
        int numberSeen = GetNumberOfNewAvatars();
        seenAvatars.UnionWith(unlockedAvatars);
        if (numberSeen > 0 && AvatarsSeenDelegate != null)
        {
            AvatarsSeenDelegate(numberSeen);
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("currentAvatar", avatar);
        saveDict.Add("unlockedAvatars", ToStringList(unlockedAvatars));
        saveDict.Add("seenAvatars", ToStringList(seenAvatars));
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        avatar = saveDict.GetValueOrDefault<AvatarID>("currentAvatar", AvatarID.Avatar1);
        // A save without unlockedAvatars leaves both lists as they are. When the key is present,
        // seenAvatars is replaced too, and it comes back empty if its own key is missing.
        if (saveDict.ContainsKey("unlockedAvatars"))
        {
            unlockedAvatars = ToAvatarIDs(saveDict.GetValueOrEmpty<List<string>>("unlockedAvatars"));
            seenAvatars = new HashSet<AvatarID>(ToAvatarIDs(saveDict.GetValueOrEmpty<List<string>>("seenAvatars")));
        }
    }

    private static List<string> ToStringList(IEnumerable<AvatarID> avatarIDs)
    {
        List<string> names = new List<string>();
        foreach (AvatarID avatarID in avatarIDs)
        {
            names.Add(GHTool.GetEnumString(avatarID));
        }
        return names;
    }

    private static List<AvatarID> ToAvatarIDs(List<string> names)
    {
        List<AvatarID> avatarIDs = new List<AvatarID>();
        foreach (string name in names)
        {
            avatarIDs.Add(GHTool.GetEnum<AvatarID>(name));
        }
        return avatarIDs;
    }
}
