using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using TMPro;

/** UI component representing a player's tournament information. */
public class TournamentLeaderboardPosition : MonoBehaviour {
	public TextMeshPro rankText;
	public TextMesh nameText;
	public TextMeshPro stageText;
	
	public GameObject avatarGO;
	public tk2dSprite avatarSprite;
	public tk2dSprite flagSprite;
	public tk2dSprite stageIconSprite;
	
	public tk2dUIItem infoButton;

	private ClanMember clanMemberData;
	// The name's size as the prefab sets it, for names short enough to keep it.
	private int nameFontSize;
	
	private void Awake() {
		nameFontSize = nameText.fontSize;
	}
	
	private void Start() {
		if (infoButton != null) {
            infoButton.OnClick += InfoButtonHandler;
        }
	}
	
	private void OnDestroy() {
		if (infoButton != null) {
            infoButton.OnClick -= InfoButtonHandler;
        }
	}
	
	public void Init(ClanMember clanMember)
	{
		this.clanMemberData = clanMember;
		
		rankText.text = clanMember.rank.ToString();
		nameText.text = clanMember.playerName;
		stageText.text = clanMember.currentStage.ToString();
		avatarGO.SetActive(true);
		avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(clanMember.avatarID));
		flagSprite.gameObject.SetActive(true);
		flagSprite.SetSprite("CountryFlag_" + clanMember.countryCode);
		stageIconSprite.gameObject.SetActive(true);
		stageIconSprite.SetSprite(BackgroundModel.instance.GetStageIconName(clanMember.currentStage));
		
		// Decrease the size of the name the more character it has, so it doesn't overshoot.
		if (nameText.text.Length > 14) {
			nameText.fontSize = 27;
		}
		else if (nameText.text.Length > 13) {
			nameText.fontSize = 30;
		}
		else if (nameText.text.Length > 10) {
			nameText.fontSize = 38;
		}
		else {
			nameText.fontSize = nameFontSize;
		}
	}
	
	/** Reset the information on this position item. */
	public void Clear()
	{
		this.clanMemberData = null;
		
		rankText.text = string.Empty;
		nameText.text = string.Empty;
		stageText.text = string.Empty;
		avatarGO.SetActive(false);
		flagSprite.gameObject.SetActive(false);
		stageIconSprite.gameObject.SetActive(false);
	}
	
	/** Handle user clicking this component. */
	private void InfoButtonHandler() {
		// Cleared rows hold no data, so taps on them are ignored.
		if (clanMemberData != null) {
			// Play a sound.
			AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
       		PanelModel.instance.CreateMemberInfoPanel(this.clanMemberData);
		}
	}
}
