/*
 * A panel listing every tournament prize tier. It is filled on Start and refilled after a language
 * change.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentAllRewardsPanelScript : PanelScript
{
    public TournamentRewardItem[] rewardItems;
    public tk2dUIItem infoButton;

    protected override void Awake()
    {
        base.Awake();

        infoButton.OnClick += InfoButtonHandler;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        infoButton.OnClick -= InfoButtonHandler;
    }

    // Use this for initialization
	void Start ()
    {
        RefreshPanel();
	}

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        RefreshPanel();
    }

    void RefreshPanel()
    {
        // Uses the bracket of the tournament in progress when there is one; otherwise it asks the
        // model for the player's bracket.
        int bracket = Singleton<TournamentModel>.instance.currentTournament != null ? (int)Singleton<TournamentModel>.instance.currentTournament.tournamentBracket : Singleton<TournamentModel>.instance.GetTournamentBracket();

        Singleton<LocalizationModel>.instance.SetFontAndText(title, LocalizationModel.currentLanguage, "TOURNAMENT");
        Singleton<LocalizationModel>.instance.SetFont(description, LocalizationModel.currentLanguage);

        // Rich text: an orange, bold heading followed by the bracket number in brackets, then the
        // description in smaller white text.
        description.text = "<#ffa030><size=4.0><b>" + LocalizationModel.GetLocalizedString("PRIZE_LIST") + " [" + bracket + "]</b>\n<#FFFFFF><size=3.2>" + LocalizationModel.GetLocalizedString("PRIZE_LIST_DESC");

        List<PrizeInfo> prizeList = Singleton<TournamentModel>.instance.GetAllTournamentPrizes();
        // The slot count is fixed by rewardItems. Slots beyond the prize list are blanked, and
        // prizes beyond the slots are not shown.
        for (int i = 0; i < rewardItems.Length; i++)
        {
            PrizeInfo prize = (i < prizeList.Count) ? prizeList[i] : null;
            
            if (prize != null)
            {
                string rankText = string.Empty;
                // A tier covering one rank shows that rank alone. A range, such as ranks 2 to 10,
                // shows "2 - 10" with both numbers coloured.
                if (prize.startRank == prize.endRank)
                {
                    rankText = LocalizationModel.GetLocalizedString("RANK") + " <#00BEF0>" + prize.startRank;
                }
                else
                {
                    rankText = LocalizationModel.GetLocalizedString("RANK") + " <#00BEF0>" + prize.startRank + "</color> - <#00BEF0FF>" + prize.endRank;
                }

                // Reads three prize entries, so each PrizeInfo needs at least three in prizes.
                rewardItems[i].SetTexts(rankText, string.Empty, prize.prizes[0], prize.prizes[1], prize.prizes[2]);
            }
            else
            {
                rewardItems[i].SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }
    }

    void InfoButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        Singleton<PanelModel>.instance.CreateAlertPanel("HELP", "TOURNAMENT_HELP", null, null );
    }
}
