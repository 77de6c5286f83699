/*
 * Shows one backpack item and passes its button taps to EquipmentController and PanelModel; the
 * panel never changes the item itself. EquipmentModel's backpack and look events redraw it, and
 * both handlers read the stored item, so Init must run before either event fires. The look panel
 * is made on the first look tap, reused after that, and destroyed together with this panel.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The panel of one backpack item: its name, level, bonus and look, and its buttons: equip, lock or
/// unlock, salvage (feed, after a confirmation) and, for an equipped item, change its look (the
/// look panel, EquipmentInfoPanel, shows in place of this panel until it closes). It follows the
/// backpack and closes when its item leaves it (fed or salvaged).
/// </summary>
public class EquipmentSalvagePanel : PanelScript
{
    public tk2dUIItem equipButton;
    public tk2dUIItem lockButton;
    public tk2dUIItem feedButton;
    public tk2dUIItem lookButton;
    public TextMeshPro equipButtonText;
    public TextMeshPro lockButtonText;
    public GameObject infoPanelPrefab;

    EquipmentInfo equipment;
    EquipmentInfoPanel infoPanel;

    protected override void Awake()
    {
        base.Awake();
        equipButton.OnClick += EquipHandler;
        lockButton.OnClick += LockHandler;
        feedButton.OnClick += FeedHandler;
        lookButton.OnClick += LookHandler;
        // The inherited yes and no buttons stay hidden, because this panel uses its own buttons
        // and salvaging asks for confirmation in a separate panel.
        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        yesButtonText.gameObject.SetActive(false);
        noButtonText.gameObject.SetActive(false);
        // Both subscriptions are removed in OnDestroy, so the long-lived model stops calling a
        // destroyed panel.
        Singleton<EquipmentModel>.instance.UpdatedBackpack += BackpackChangedHandler;
        Singleton<EquipmentModel>.instance.UpdatedLook += LookChangedHandler;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<EquipmentModel>.instance.UpdatedBackpack -= BackpackChangedHandler;
        Singleton<EquipmentModel>.instance.UpdatedLook -= LookChangedHandler;
        // The look panel is parented to this panel's parent rather than to this panel, so Unity
        // would not destroy it along with this one; it has to be destroyed here.
        if (infoPanel != null) Destroy(infoPanel.gameObject);
    }

    public void Init(EquipmentInfo iEquipment)
    {
        equipment = iEquipment;
        UpdatePanel();
    }

    void UpdatePanel()
    {
        SetTitle(equipment.equipmentID.ToString());
        // The look line is added only when the look differs from the item's own ID, so an item
        // wearing its own look shows just two lines: level and bonus.
        SetDescription(GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), equipment.level) + "\n"
            + Singleton<BonusModel>.instance.GetBonusDisplayString(equipment.GetBonusAmount(true), equipment.bonusType)
            + (equipment.lookID == equipment.equipmentID ? string.Empty : "\n" + GHTool.Format(LocalizationModel.GetLocalizedString("LOOK"), LocalizationModel.GetLocalizedString(equipment.lookID.ToString()))));
        Singleton<LocalizationModel>.instance.SetFontAndText(equipButtonText, LocalizationModel.currentLanguage, equipment.equipped ? "EQUIPPED" : "EQUIP");
        Singleton<LocalizationModel>.instance.SetFontAndText(lockButtonText, LocalizationModel.currentLanguage, equipment.locked ? "UNLOCK" : "LOCK");
        equipButton.gameObject.SetActive(equipment.IsEquippable());
        feedButton.gameObject.SetActive(equipment.IsFeedable());
        lookButton.gameObject.SetActive(equipment.equipped);
    }

    void BackpackChangedHandler(EquipmentAction iAction, EquipmentInfo iEquipment)
    {
        // An index of -1 means the item is no longer in the backpack, for example after it was
        // fed. Any other backpack change, such as a lock toggle, only redraws the panel.
        if (Singleton<EquipmentModel>.instance.GetBackpackIndex(equipment.uniqueID) == -1)
        {
            DestroyPanel();
        }
        else
        {
            UpdatePanel();
        }
    }

    void LookChangedHandler(EquipmentCategory iCategory, EquipmentID iLook)
    {
        UpdatePanel();
    }

    void EquipHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<EquipmentController>.instance.EquipEquipment(equipment);
    }

    void LockHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<EquipmentController>.instance.ToggleLockEquipment(equipment);
    }

    void FeedHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        // Feeding happens in the confirmation panel, and this panel closes only when the backpack
        // event reports that the item is gone.
        Singleton<PanelModel>.instance.CreateSalvageEquipmentPanel().Init(equipment);
    }

    void LookHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        if (infoPanel == null)
        {
            infoPanel = Instantiate(infoPanelPrefab, transform.position, Quaternion.identity).GetComponent<EquipmentInfoPanel>();
            infoPanel.transform.SetParent(transform.parent);
        }
        // Each tap passes this panel's object and the item's category again, including when the
        // look panel already exists.
        infoPanel.InitLookPanel(gameObject, equipment.category);
    }
}
