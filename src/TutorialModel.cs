/*
 * Keeps each tutorial's status in a dictionary and saves it under one key per tutorial. On game
 * load and after each stage change, it marks the clan and shop tutorials completed once the
 * player's highest stage reaches their unlock stage, and announces each one through
 * TutorialCompleteDelegate. On a stage change the highest stage has already been raised, since
 * ChangeStage calls OnStageReached before StageChangedDelegate.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Where the player stands in each tutorial. A tutorial never begun is NotStarted. The clan and
/// shop tutorials complete once the player's highest stage reaches their unlock stage.
/// </summary>
public class TutorialModel : Singleton<TutorialModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<TutorialID> TutorialCompleteDelegate;

    /// <summary>
    /// Only tutorials that were given a status or loaded have an entry; any other reads as
    /// NotStarted.
    /// </summary>
    private Dictionary<TutorialID, TutorialStatus> tutorialStatuses = new Dictionary<TutorialID, TutorialStatus>();

    void Awake()
    {
        Singleton<GameController>.instance.GameLoadedDelegate += CompleteReachedTutorials;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
    }

    private void StageChangedHandler(StageType stageType)
    {
        CompleteReachedTutorials();
    }

    private void CompleteReachedTutorials()
    {
        CompleteAtStage(TutorialID.Clan, ServerVarsModel.unlockStageClan);
        CompleteAtStage(TutorialID.Shop, ServerVarsModel.unlockStageShop);
    }

    private void CompleteAtStage(TutorialID tutorialID, int unlockStage)
    {
        // A completed tutorial returns here, so the delegate fires once per tutorial; with unlock
        // stage 10, highest stage 9 returns and stage 10 completes it.
        if (GetTutorialStatus(tutorialID) == TutorialStatus.Completed || Singleton<PlayerModel>.instance.GetMaxStageReached() < unlockStage)
            return;
        tutorialStatuses[tutorialID] = TutorialStatus.Completed;
        if (TutorialCompleteDelegate != null)
            TutorialCompleteDelegate(tutorialID);
    }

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
            // Each key joins the prefix with the enum name, for example tutorialStatusClan.
            saveDict.Add("tutorialStatus" + pair.Key, pair.Value);
        }
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Cleared so that no status the save lacks survives from before the load.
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
