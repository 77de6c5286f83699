/*
 * Shows one helper's mastery slot. The icon is dimmed with the number hidden while the weapon
 * level is below 1, and shows the level otherwise. Taps go to the owning panel's SlotClicked, and
 * the slot refreshes when HelperModel reports a level change for its own ID.
 */
using UnityEngine;

public class HelperWeaponPanelSlot : MonoBehaviour {

	[HideInInspector]
	public HelperID id;
	public tk2dSprite icon;
	public tk2dUIItem button;
	public TMPro.TextMeshPro numberText;

	public HelperWeaponPanelScript panel;

	void Start() {
		button.OnClick += MoveCursor;
		Singleton<HelperModel>.instance.HelperWeaponLevelChangedDelegate += HelperWeaponLevelChangedListener;
	}

	void OnDestroy() {
		button.OnClick -= MoveCursor;
		Singleton<HelperModel>.instance.HelperWeaponLevelChangedDelegate -= HelperWeaponLevelChangedListener;
	}


	/// <summary>
	/// The index passed in is turned into a helper ID through the unlock order, so slot order
	/// follows unlock order.
	/// </summary>
	public void Init(int unlockOrder) {
		id = Singleton<HelperModel>.instance.GetHelperIDFromUnlockOrder(unlockOrder);				

		icon.SetSprite(GHTool.GetEnumString(id));
		FormatIcon();
	}

	private void MoveCursor() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		panel.SlotClicked(this);	
	}

	private void FormatIcon() {
		if(Singleton<HelperModel>.instance.GetHelperWeaponLevel(id) < 1) {
			icon.color = new Color(1f,1f,1f,0.2f);
			numberText.enabled = false;
		} else {
			icon.color = new Color(1f,1f,1f,1f);
			numberText.text = Singleton<HelperModel>.instance.GetHelperWeaponLevel(id)+"";
			numberText.enabled = true;
		}
	}

	private void HelperWeaponLevelChangedListener(HelperID _id) {
		// The delegate fires for any helper, so only changes for this slot's ID redraw it.
		if(_id == id) {
			FormatIcon();
		}
	}
}
