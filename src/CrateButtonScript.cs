using UnityEngine;
using TMPro;

/// <summary>
/// A make-it-rain crate dropped by the clan ship, showing who sent it; tapping it opens it. A
/// clan make-it-rain is the gold of clanMakeItRainChestersonCount chestersons of the current
/// stage, shared among its clanMakeItRainChestCount crates; a crate from the clan holds
/// clanMakeItRainPercent of the sharer's.
/// </summary>
public class CrateButtonScript : MonoBehaviour
{
    private const int COIN_COUNT = 10;

    public tk2dUIItem button;
    public TextMeshPro senderText;
    Crate crateInfo; // who sent the crate, set when it is dropped

    void Awake()
    {
        button.OnClick += HandleButtonClick;
    }

    public void Init(Crate crate)
    {
        crateInfo = crate;
        senderText.text = crate.userName;
    }

    public Crate GetCrateInfo()
    {
        return crateInfo;
    }

    public void HandleButtonClick()
    {
        button.OnClick -= HandleButtonClick;
        double gold = Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.clanMakeItRainChestersonCount / ServerVarsModel.clanMakeItRainChestCount;
        if (crateInfo.fromClan)
            gold *= ServerVarsModel.clanMakeItRainPercent;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.Sparkle, AudioGroupEnum.SoundEffects);
        CoinsQueue.FlyInGame(gold, transform.position, COIN_COUNT);
        Singleton<ClanShipController>.instance.cratesOnScreen.Remove(this);
        Destroy(gameObject);
    }
}
