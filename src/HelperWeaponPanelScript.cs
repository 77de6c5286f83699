/*
 * Fills the helper masteries panel: one slot per helper in unlock order, a detail area for the
 * selected helper, and set-progress text. Init sets fonts and slots, then the texts. It first
 * selects the first slot whose helper has a weapon level above 0, or slot 0 if none does. Slots
 * call SlotClicked when tapped, which moves the cursor, sets the icons and rebuilds the detail
 * text. Helpers whose story is not unlocked show a lock, a dimmed icon and placeholder text.
 */
using System;
using UnityEngine;

public class HelperWeaponPanelScript : PanelScript {
	public HelperWeaponPanelSlot[] slots;
	public GameObject cursor;
	public tk2dSprite selectedIcon;
	public tk2dSprite selectedHeroIcon;

	public TMPro.TextMeshPro selectedTitle;
	public TMPro.TextMeshPro selectedDesc;
	public TMPro.TextMeshPro setProgressText;

	public TMPro.TextMeshPro fullSetText;

	public HelperInfo selectedInfo;
	public GameObject lockIcon;

	public void Init() {			
		Singleton<LocalizationModel>.instance.SetFont(selectedTitle);
		Singleton<LocalizationModel>.instance.SetFont(selectedDesc);
		Singleton<LocalizationModel>.instance.SetFont(setProgressText);
		Singleton<LocalizationModel>.instance.SetFont(fullSetText);
		InitSlots();
		SetStaticText();
		FormatSetProgress();
		FormatSelectedText();
	}

	private void InitSlots() {
		bool first=false;
		for(int i=0;i<slots.Length;++i) {
			// Slots beyond the number of helpers are hidden, and each shown slot gets its index as
			// its unlock order.
			if(i>= Singleton<HelperModel>.instance.GetAllHelperInfos().Count) {
				slots[i].gameObject.SetActive(false);
				continue;
			}
			slots[i].panel = this;
			slots[i].Init(i);
			// The first flag makes only the earliest slot with a weapon become the starting
			// selection.
			if(Singleton<HelperModel>.instance.GetHelperWeaponLevel(slots[i].id) > 0 && !first) {
				SlotClicked(slots[i]);
				first=true;
			}
		}

		if(!first) {
			SlotClicked(slots[0]);
		}
	}


	private void SetStaticText() {
		title.text = LocalizationModel.GetLocalizedString("HELPER_MASTERIES");
		description.text = LocalizationModel.GetLocalizedString("HELPER_MASTERIES_DESC");
	}

	public void SlotClicked(HelperWeaponPanelSlot slot) {
		selectedInfo = Singleton<HelperModel>.instance.GetHelperInfo(slot.id);		
		cursor.transform.position = slot.gameObject.transform.position;	
		//icon
		if(Singleton<HelperModel>.instance.helperStoryUnlocked.Contains(selectedInfo.ID)) {
			lockIcon.SetActive(false);	
			selectedIcon.color = Color.white;
		} else {
			lockIcon.SetActive(true);	
			// Locked helpers are dimmed to 20% alpha.
			selectedIcon.color = new Color(1f,1f,1f,0.2f);
		}
		selectedIcon.SetSprite(GHTool.GetEnumString(slot.id));
		// The hero sprite name is the helper ID with "_" and its evolved level appended.
		selectedHeroIcon.SetSprite(GHTool.GetEnumString(slot.id)+"_"+Singleton<HelperModel>.instance.GetHelperInfo(slot.id).evolvedLevel);
		FormatSelectedText();
	}	

	private void FormatSelectedText() {

		if(Singleton<HelperModel>.instance.helperStoryUnlocked.Contains(selectedInfo.ID)) {

			selectedTitle.text = LocalizationModel.GetLocalizedString("HELPERNAME_"+GHTool.GetEnumString(selectedInfo.ID))+": "+selectedInfo.GetWeaponLevel();

			//if you don't have any yet or only have the default
			if(selectedInfo.GetWeaponLevel() <= 0) {
				selectedDesc.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAMAGE_UPGRADE_FOR_HELPER")
					, GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"),1))+"\n+"+string.Format(LocalizationModel.GetLocalizedString("BONUS_DAMAGE"),
						100*Singleton<HelperModel>.instance.GetDamageBonusFromWeaponSetCount()+100*selectedInfo.GetAdditionDamageMultiplierFromWeaponLevel(1)+"%"); 
			} else {
				selectedDesc.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAMAGE_UPGRADE_FOR_HELPER")
					,GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"),selectedInfo.GetWeaponLevel()))+"\n+"+string.Format(LocalizationModel.GetLocalizedString("BONUS_DAMAGE"),
						100*Singleton<HelperModel>.instance.GetDamageBonusFromWeaponSetCount()+100*Singleton<HelperModel>.instance.GetAdditionalDamageMultiplierFromWeaponLevel(selectedInfo.ID)+"%"); 
			}
		} else {
			selectedTitle.text = "<#B8B8B8FF>?????????????????????</color>";
			selectedDesc.text = "<#B8B8B8FF>??????????????????\n???????????</color>";
		}


	}

	/// <summary>
	/// The full-set text describes the next set. Example: with weaponSetCount 2 it shows set 3 and
	/// "x30". Below one set, the progress shows collected count over helper count; otherwise it
	/// shows the current count, here 2 and "x20".
	/// </summary>
	private void FormatSetProgress() {
		fullSetText.text = string.Format(LocalizationModel.GetLocalizedString("FULL_SET_DESC"),Singleton<HelperModel>.instance.weaponSetCount+1,"x"+((Singleton<HelperModel>.instance.weaponSetCount)*1+1)*10,"<#52B8F0>","</color>");
		if(Singleton<HelperModel>.instance.weaponSetCount < 1) {
			setProgressText.text = string.Format(LocalizationModel.GetLocalizedString("NEXT_SET_PROGRESS"),("<#52B8F0>"+Singleton<HelperModel>.instance.GetWeaponSetProgress()+"/"+Singleton<HelperModel>.instance.GetAllHelperInfos().Count+"</color>"));
		} else {
			setProgressText.text = string.Format(LocalizationModel.GetLocalizedString("MULT_FULL_SET"),Singleton<HelperModel>.instance.weaponSetCount,"x"+Singleton<HelperModel>.instance.weaponSetCount*10,"<#52B8F0>","</color>");
		}
	}
}
