/*
 * The main-screen tournament button. Its icon and visibility follow the tournament model's status,
 * gated by prestige and player level. The status handler is reached from the model and from
 * stage-reach achievements. A once-per-second timer runs only while a tournament is Active and
 * shows the time left in its final hour. The timer font follows the current stage's background
 * theme.
 */
using UnityEngine;
using System;

public class TournamentButton : MonoBehaviour
{
    public tk2dUIItem button;
    public tk2dSprite buttonSprite;
    public tk2dTextMesh timerText;

    public ButtonTrailPS tournamentEndedButtonTrailPS;

    // Use this for initialization
    void Awake()
    {
        Singleton<TournamentModel>.instance.onStatusUpdate += TournamentStatusUpdateHandler;
        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate += UpdatedAchievementHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;

        button.OnClick += OnClickHandler;
	}

    void OnDestroy()
    {
        Singleton<TournamentModel>.instance.onStatusUpdate -= TournamentStatusUpdateHandler;
        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate -= UpdatedAchievementHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate -= StageChangedHandler;

        button.OnClick -= OnClickHandler;
    }

    void GameLoadedHandler()
    {
        // The stage type is ignored by StageChangedHandler, which reads the current stage itself.
        StageChangedHandler(StageType.Main);
    }

    void TournamentStatusUpdateHandler(TournamentStatus newStatus)
    {
        // The button is hidden only when the player has no prestige and is also below the required
        // level.
        if (Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress <= 0 && Singleton<PlayerModel>.instance.level < ServerVarsModel.prestigeLevelReq)
        {
            // Player not prestige.
            GHTool.MoveUI(gameObject, false, true);
            // Returns before the sound and the timer steps below.
            return;
        }
        else if (newStatus == TournamentStatus.Available)
        {
            buttonSprite.SetSprite("tournamentAvailableIcon");
            tournamentEndedButtonTrailPS.SetTrailIsRotating(false);
            GHTool.MoveUI(gameObject, true, true);
        }
        else if (newStatus == TournamentStatus.Active)
        {
            buttonSprite.SetSprite("tournamentActiveIcon");
            tournamentEndedButtonTrailPS.SetTrailIsRotating(false);
            GHTool.MoveUI(gameObject, true, true);
        }
        else if (newStatus == TournamentStatus.Ended)
        {
            buttonSprite.SetSprite("tournamentEndedIcon");
            // The trail starts rotating only when MoveUI invokes this callback, not at once.
            Action onWrapUpPanelShown = delegate
            {
                tournamentEndedButtonTrailPS.SetTrailIsRotating(true);
            };
            GHTool.MoveUI(gameObject, true, true, null, onWrapUpPanelShown);
        }
        else
        {
            tournamentEndedButtonTrailPS.SetTrailIsRotating(false);
            GHTool.MoveUI(gameObject, false, true);
        }

        if (GameController.isGameLoaded)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects, 1f);
        }

        // Clears any running timer first, so repeated status updates never stack InvokeRepeating
        // calls.
        CancelInvoke("UpdateTimer");

        if (newStatus == TournamentStatus.Active)
        {
            // A zero delay shows the timer immediately, then it refreshes every second.
            InvokeRepeating("UpdateTimer", 0f, 1f);
        }
        else
        {
            timerText.gameObject.SetActive(false);
        }
    }

    void UpdatedAchievementHandler(AchievementType achievementType)
    {
        // Reaching a stage can change the level check above, so visibility is re-evaluated with
        // the current status.
        if (achievementType == AchievementType.ReachStage)
        {
            TournamentStatusUpdateHandler(Singleton<TournamentModel>.instance.tournamentStatus);
        }
    }

    void OnClickHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        TournamentStatus status = Singleton<TournamentModel>.instance.tournamentStatus;

        if (status == TournamentStatus.Available)
        {
            Singleton<PanelModel>.instance.CreateTournamentJoinPanel();
        }
        else if (status == TournamentStatus.Active || status == TournamentStatus.Ended)
        {
            Singleton<PanelModel>.instance.CreateTournamentLoaderboardPanel();
        }
    }

    void UpdateTimer()
    {
        TimeSpan time = Singleton<TournamentModel>.instance.GetRemainingActiveTime();
        // Hidden at one hour or more; for example, 1:05:00 hides the timer, while 0:59:30 shows it
        // as minutes and seconds.
        if(time.TotalHours >= 1)
        {
            timerText.gameObject.SetActive(false);
        }
        else
        {
            timerText.gameObject.SetActive(true);
            timerText.text = GHTool.ShowTimeSpanMinutesSeconds(time);
            timerText.Commit();
        }
    }

    void StageChangedHandler(StageType stageType)
    {
        // The background theme is looked up for the current stage with SwordMaster, and the timer
        // uses that theme's font.
        BackgroundType bgType = Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster);
        tk2dFontData fontData = BackgroundModel.GetFontForBackground(bgType);
        timerText.font = fontData;
    }
}
