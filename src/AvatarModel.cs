using System;
using System.Collections.Generic;

/// <summary>
/// The player's avatars: the current one, those unlocked, and which of those the player has seen.
/// Avatar1 is the starting avatar.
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

    /// <summary>
    /// Setting a different avatar tells AvatarChangedDelegate; the player panel also sets it to
    /// preview one.
    /// </summary>
    public AvatarID currentAvatar
    {
        get { return avatar; }
        set
        {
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

    public string GetAvatarUnlockedByString(AvatarID avatarID)
    {
        throw new NotImplementedException();
    }

    public List<AvatarID> GetAllUnlockedAvatarIDsList()
    {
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
