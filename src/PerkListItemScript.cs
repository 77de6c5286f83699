using UnityEngine;
using TMPro;

/// <summary>
/// One row of the perks panel: the perk's name, the credits the player holds and the use button.
/// </summary>
public class PerkListItemScript : MonoBehaviour
{
	public TextMeshPro nameText;
	public TextMeshPro countText;
	public tk2dUIItem useButton;

	private PerkID perkID;

	public void Init(PerkID perkID)
	{
		this.perkID = perkID;
		nameText.text = LocalizationModel.GetLocalizedString("PERK_TITLE_" + perkID);
		useButton.OnClick += UseButtonClick;
		Singleton<PerkModel>.instance.PerkCreditsChangedDelegate += Refresh;
		Refresh(perkID);
	}

	void OnDestroy()
	{
		Singleton<PerkModel>.instance.PerkCreditsChangedDelegate -= Refresh;
	}

	void UseButtonClick()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PerkModel>.instance.UsePerk(perkID);
	}

	void Refresh(PerkID changed)
	{
		if (changed == perkID)
			countText.text = Singleton<PerkModel>.instance.GetPerkCredits(perkID).ToString();
	}
}
