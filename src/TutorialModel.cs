using System;
using System.Collections.Generic;

/// <summary>
/// Where the player stands in each tutorial. A tutorial never begun is NotStarted.
/// </summary>
public class TutorialModel : Singleton<TutorialModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<TutorialID> TutorialCompleteDelegate;

    private Dictionary<TutorialID, TutorialStatus> tutorialStatuses = new Dictionary<TutorialID, TutorialStatus>();

    public TutorialStatus GetTutorialStatus(TutorialID tutorialID)
    {
        TutorialStatus status;
        if (tutorialStatuses.TryGetValue(tutorialID, out status))
        {
            return status;
        }
        return TutorialStatus.NotStarted;
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        foreach (KeyValuePair<TutorialID, TutorialStatus> pair in tutorialStatuses)
        {
            saveDict.Add("tutorialStatus" + pair.Key, pair.Value);
        }
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        tutorialStatuses.Clear();
        foreach (TutorialID tutorialID in Enum.GetValues(typeof(TutorialID)))
        {
            if (saveDict.ContainsKey("tutorialStatus" + tutorialID))
            {
                tutorialStatuses[tutorialID] = saveDict.GetValueOrDefault<TutorialStatus>("tutorialStatus" + tutorialID, TutorialStatus.NotStarted);
            }
        }
    }
}
