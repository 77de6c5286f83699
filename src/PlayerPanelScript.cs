/*
 * Runs the player panel: a display-name editor, an avatar picker, a bar showing progress toward
 * the next damage boost, and a button that opens the lore book. Avatar picks made while the panel
 * is open are only previews. AvatarChangedHandler records the latest pick in avatarToChangeTo, the
 * save button commits it and copies it into oldAvatar, and OnDestroy restores oldAvatar if the two
 * still differ. The picker is a set of row prefabs under container, and it is cleared and rebuilt
 * whenever the panel starts, Init runs, an avatar unlocks or the picker opens.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class PlayerPanelScript : PanelScript
{
    //Externals
    public TextMeshPro displayNameLabel;
    public tk2dUITextInput displayNameInputField;
    public tk2dUIItem storyButton;
    public tk2dUIItem saveButton;
    public GameObject progressBar;
    public TextMeshPro progressText;

    //avatar stuff
    public tk2dUIItem avatarSelectButton;
    public tk2dSprite avatarSprite;
    public GameObject newIcon;   

    public GameObject avatarSelectPanel;
    public TextMeshPro avatarUnlockedByText;
    public tk2dUIItem avatarCloseButton;

    public Canvas canvas;
    public Transform container;
    public GameObject avatarSelectRowPrefab;

    /// <summary>
    /// Set by Init. It is called with this panel once the server has answered a name change and the
    /// panel has been destroyed.
    /// </summary>
    private System.Action<PanelScript> saveSuccessAction;
    /// <summary>
    /// Holds the avatar that was current when the panel started or was last saved; OnDestroy
    /// restores it if an unsaved pick remains.
    /// </summary>
    private AvatarID oldAvatar;
    /// <summary>
    /// Holds the latest avatar reported by AvatarModel's change event. A value of 0 means none has
    /// been reported, and both the save check and the restore check treat that as nothing to do.
    /// </summary>
    private AvatarID avatarToChangeTo;

    protected override void Awake()
    {
        base.Awake();
        Singleton<AvatarModel>.instance.AvatarChangedDelegate += AvatarChangedHandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;
        // The name needs at least one non-space character and 2 to 16 characters counting spaces.
        // So " a" passes, while "  " and a 17-character name fail. The avatar commit below runs
        // whether or not the name was accepted.
        saveButton.OnClick += delegate ()
        {
            if (displayNameInputField.Text.Trim().Length > 0 && 
                displayNameInputField.Text.Length >= 2 && 
                displayNameInputField.Text.Length <= 16)
            { 
                Singleton<AccountModel>.instance.ChangeDisplayName(displayNameInputField.Text, delegate(ServerResponse response)
                {
                    // Reloads the field from the model so it shows the name the account holds
                    // after the server answered.
                    displayNameInputField.Text = Singleton<AccountModel>.instance.displayName;
                    DestroyPanel();
                    if (saveSuccessAction != null)
                    {
                        saveSuccessAction(this);
                    }
                });
            }
            else
            {
                Singleton<PanelModel>.instance.CreateAlertPanel(
                    "ERROR",
                    GHTool.Format(LocalizationModel.GetLocalizedString("NAME_INPUT_ERROR"), 2, 16)
                );
            }

            // Copying the pick into oldAvatar before the server call keeps OnDestroy from
            // reverting an avatar that was saved.
            if (avatarToChangeTo != 0)
            {
                Singleton<AvatarModel>.instance.currentAvatar = avatarToChangeTo;
                oldAvatar = avatarToChangeTo;
                Singleton<AvatarController>.instance.ChangeAvatar(Singleton<AvatarModel>.instance.currentAvatar, delegate(ServerResponse response)
                {
                });
            }
        };

          storyButton.OnClick += delegate ()
          {
              Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
              Singleton<PanelModel>.instance.CreateLoreBookPanel("SWORDMASTER");
          };

        // Set the reward progress bar
        progressBar.transform.localScale = new Vector3(Singleton<PlayerModel>.instance.GetPercentageTilNextImprovement(), progressBar.transform.localScale.y, 1);
        // Fills the localized template's two slots with the boost amount and the level that grants
        // it.
        progressText.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAMAGE_BOOST_AT_LEVEL"),
            Singleton<PlayerModel>.instance.NextImprovementAmount(),
            Singleton<PlayerModel>.instance.NextLevelImprovement());

        avatarSelectButton.OnClick += OpenAvatarSelectPanel;
        avatarCloseButton.OnClick += CloseAvatarSelectPanel;
    }
 
   /// <summary>
   /// Reapplies fonts and rebuilds every label, including the progress text, so a language switch
   /// updates the whole panel.
   /// </summary>
   public override void UpdateLanguage(Language language)
   {
       base.UpdateLanguage(language);
        Singleton<LocalizationModel>.instance.SetFont(progressText);
        Singleton<LocalizationModel>.instance.SetFont(this.title);
        Singleton<LocalizationModel>.instance.SetFont(this.description);
        Singleton<LocalizationModel>.instance.SetFont(this.displayNameLabel);
        progressText.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAMAGE_BOOST_AT_LEVEL"),
            Singleton<PlayerModel>.instance.NextImprovementAmount(),
            Singleton<PlayerModel>.instance.NextLevelImprovement());
        this.title.text = LocalizationModel.GetLocalizedString("PLAYER");
        this.description.text = LocalizationModel.GetLocalizedString("STORY_SNIPPET");
        this.displayNameLabel.text = LocalizationModel.GetLocalizedString("DISPLAY_NAME");
   }

    /// <summary>
    /// The unlocked ID is ignored. The new badge is recomputed from the model and the whole picker
    /// is rebuilt, which is why Init can pass AvatarID.None.
    /// </summary>
    private void AvatarUnlockedHandler(AvatarID unlockedAvatarID)
    {    
        newIcon.SetActive(Singleton<AvatarModel>.instance.HasNewAvatars());
        ClearAvatarSelectPanel();
        InitAvatarSelectPanel();
    }

    private void AvatarChangedHandler(AvatarID newCurrentAvatarID)
    {
        // Only records the pick, so it stays a preview until the save button commits it.
        avatarToChangeTo = newCurrentAvatarID;
        avatarSprite.SetSprite(Singleton<AvatarModel>.instance.GetCurrentAvatarSpriteString());
        avatarUnlockedByText.text = Singleton<AvatarModel>.instance.GetAvatarUnlockedByString(newCurrentAvatarID);
        Singleton<LocalizationModel>.instance.SetFont(avatarUnlockedByText, LocalizationModel.currentLanguage);
    }

    private void OpenAvatarSelectPanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        avatarSelectPanel.SetActive(true);
        // The count is read before MarkAvatarsAsSeen, so the menu tab is lowered by the avatars
        // that were still marked new.
        Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer, Singleton<AvatarModel>.instance.GetNumberOfNewAvatars());
        ClearAvatarSelectPanel();
        InitAvatarSelectPanel();
        Singleton<AvatarModel>.instance.MarkAvatarsAsSeen();
        newIcon.SetActive(false);
    }

    private void CloseAvatarSelectPanel()
    {
        avatarSelectPanel.SetActive(false);
    }

    private void InitAvatarSelectPanel()
    {
        canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

        List<AvatarID> unlockedAvatarIDs = Singleton<AvatarModel>.instance.GetAllUnlockedAvatarIDsList();

        // At least 4 rows are always built. Above 4 full rows, the count becomes Count /
        // NUMBER_OF_ITEMS + 1 by integer division. One ID past 4 full rows gives 5 rows, and
        // exactly 5 full rows' worth gives 6, with the last row empty.
        int numberOfRows = 4;
        if (unlockedAvatarIDs.Count > numberOfRows * AvatarSelectRowScript.NUMBER_OF_ITEMS)
        {
            numberOfRows = unlockedAvatarIDs.Count / AvatarSelectRowScript.NUMBER_OF_ITEMS + 1;
        }

        for (int i=0; i<numberOfRows; i++)
        {
            GameObject itemObject = GameObject.Instantiate(avatarSelectRowPrefab);
            itemObject.transform.SetParent(container);
            itemObject.transform.localPosition = Vector3.zero;
            itemObject.transform.localScale = Vector3.one;

            AvatarSelectRowScript avatarSelectRow = itemObject.GetComponent<AvatarSelectRowScript>();
            // Rows starting past the end of the list get null. A row starting exactly at Count
            // gets an empty range, because rangeCount clamps to 0 and GetRange accepts a start
            // equal to Count when the count is 0.
            if (i * AvatarSelectRowScript.NUMBER_OF_ITEMS > unlockedAvatarIDs.Count)
            {
                avatarSelectRow.Init(null);
            }
            else
            {
                int rangeStart = i * AvatarSelectRowScript.NUMBER_OF_ITEMS;
                int rangeCount = Math.Max(0, Math.Min(AvatarSelectRowScript.NUMBER_OF_ITEMS, unlockedAvatarIDs.Count - rangeStart));
                avatarSelectRow.Init(unlockedAvatarIDs.GetRange(rangeStart, rangeCount));
            }
        }
    }

    private void ClearAvatarSelectPanel()
    {
        // Destroy takes effect at the end of the frame, so the old rows still exist while
        // InitAvatarSelectPanel adds the new ones.
        AvatarSelectRowScript[] rows = container.GetComponentsInChildren<AvatarSelectRowScript>();
        if (rows != null)
        {
            for (int i=0; i<rows.Length; i++)
            {
                Destroy(rows[i].gameObject);
            }
        }
    }

    /// <summary>
    /// oldAvatar is recorded and AvatarChangedHandler then runs with the same avatar, so both
    /// fields start equal and OnDestroy reverts nothing unless a new pick arrives.
    /// </summary>
    void Start()
    {
        UpdateLanguage(LocalizationModel.currentLanguage);
        displayNameInputField.Text = Singleton<AccountModel>.instance.displayName;
        oldAvatar = Singleton<AvatarModel>.instance.currentAvatar;
        AvatarChangedHandler(Singleton<AvatarModel>.instance.currentAvatar);
        ClearAvatarSelectPanel();
        InitAvatarSelectPanel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<AvatarModel>.instance.AvatarChangedDelegate -= AvatarChangedHandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;
        
        if (oldAvatar != 0 && avatarToChangeTo != 0 && avatarToChangeTo != oldAvatar)
        {
            Singleton<AvatarModel>.instance.currentAvatar = oldAvatar;
        }
    }
    /// <summary>
    /// forceInput seeds the field with the localized default name and focuses it. The handler call
    /// below refreshes the new badge and rebuilds the picker.
    /// </summary>
    public void Init(System.Action<PanelScript> iSaveSuccessButtonDelegate = null,bool forceInput = false)
    {
        saveSuccessAction = iSaveSuccessButtonDelegate;

        if (forceInput)
        {
            displayNameInputField.Text = LocalizationModel.GetLocalizedString("SWORDMASTER");
            displayNameInputField.SetFocus(true);
        }
        AvatarUnlockedHandler(AvatarID.None);
    }
}
