/*
 * Lets the player pick a look for one equipment category, shown in place of a salvage panel. The
 * first InitLookPanel call builds the icon rows: slot 0 holds the category default, and each
 * available look follows one slot later. Picking an icon calls UpdateLookPanel, which applies the
 * look to the model at once. Closing the panel through the blocker sends the change to the server
 * only when the final look differs from the original, and reverts it if the request fails. It then
 * brings the salvage panel back.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class EquipmentInfoPanel : MonoBehaviour
{
    public GameObject panelContainer;
    public tk2dUIItem closingBlocker;

    //****************************LOOK TAB*****************************

    [Header("Look Panel")]
    public GameObject lookPanel;

    public TextMeshPro equipmentName;
    public tk2dSprite currentLookIcon;

    public Canvas canvas;
    public Transform container;
    public GameObject lookRowPrefab;

    bool initialized = false;
    /// <summary>
    /// originalLook and finalLook are compared in CallServer to decide whether a request is needed.
    /// </summary>
    EquipmentID originalLook;
    EquipmentID finalLook;

    EquipmentLookIconScript currentSelected;
    GameObject salvagePanelGO;

    /// <summary>
    /// Set only by the first InitLookPanel call, so later calls keep this category.
    /// </summary>
    EquipmentCategory currentCategory = EquipmentCategory.None;

    bool isInit = false;

    List<EquipmentLookIconScript> iconList;

    public Color rareColor;
    public Color legendaryColor;

    void Awake()
    {
        closingBlocker.OnClick += ClosePanel;
    }

    /// <summary>
    /// Rows are built only on the first call; later calls reshow the panel in place of the salvage
    /// panel, keeping the first category and taking the equipped item's look as the original.
    /// </summary>
    public void InitLookPanel(GameObject salvagePanel, EquipmentCategory category)
    {
        // A reopen keeps the old rows, name text and selection marker and only resets both looks
        // from the equipped item.
        if (isInit)
        {
            salvagePanelGO.SetActive(false);
            originalLook = Singleton<EquipmentModel>.instance.GetEquippedInfo(currentCategory).lookID;
            finalLook = originalLook;
            lookPanel.SetActive(true);
            panelContainer.SetActive(true);
        }
        else
        {
            isInit = true;
            salvagePanelGO = salvagePanel;
            salvagePanelGO.SetActive(false);
            lookPanel.SetActive(true);

            currentCategory = category;

            canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

            EquipmentInfo equippedEquipment = Singleton<EquipmentModel>.instance.GetEquippedInfo(currentCategory);

            Singleton<LocalizationModel>.instance.SetFont(equipmentName, LocalizationModel.currentLanguage);
            equipmentName.text = GHTool.Format(LocalizationModel.GetLocalizedString("CHANGE_LOOK"), "<#FFA030>" + LocalizationModel.GetLocalizedString(equippedEquipment.equipmentID.ToString()) + "</color>");
            currentLookIcon.SetSprite(equippedEquipment.equipmentID.ToString());

            List<EquipmentID> availLooks = Singleton<EquipmentModel>.instance.GetAllLooksIn(currentCategory);
            // Four rows, plus one when the look count is not a multiple of 10. For example, 23
            // looks give 5 rows and 20 looks give 4. Looks beyond the icons those rows hold are
            // skipped below.
            int totalRow = 4;
            if (availLooks.Count % 10 > 0)
            {
                totalRow += 1;
            }

            // Destroyed rows disappear at the end of the frame; the new rows are added afterwards.
            ClearScrollList();

            iconList = new List<EquipmentLookIconScript>();

            for (int index = 0; index < totalRow; index++)
            {
                GameObject newIcon = GameObject.Instantiate(lookRowPrefab);
                newIcon.transform.SetParent(container);
                newIcon.transform.localPosition = Vector3.zero;
                newIcon.transform.localScale = Vector3.one;

                List<EquipmentLookIconScript> iconScriptList = newIcon.GetComponent<EquipmentLookRowScript>().iconList;
                iconList.AddRange(iconScriptList);
            }

            EquipmentID equipIDLook = equippedEquipment.equipmentID;
            EquipmentID originLook = equippedEquipment.lookID;
            originalLook = originLook;
            finalLook = originLook;
            EquipmentID defaultLook = GetDefaultLook(currentCategory);
            if (iconList.Count > 0)
            {
                // Defaults to the default-look icon and is replaced when an available look matches
                // the current look.
                currentSelected = iconList[0];
                iconList[0].Initialize(defaultLook, this, false, originLook == defaultLook);

                if (availLooks.Count > 0)
                {
                    for (int index = 0; index < availLooks.Count; index++)
                    {
                        if (index + 1 < iconList.Count)
                        {
                            // Offset by one because slot 0 holds the default look. The two flags
                            // compare the look with the equipped item's own ID and with its
                            // current look.
                            iconList[index + 1].Initialize(availLooks[index], this, availLooks[index] == equipIDLook, availLooks[index] == originLook);
                            if (availLooks[index] == originLook)
                            {
                                currentSelected = iconList[index + 1];
                            }
                        }
                        else
                        {
                            //Can't fit no mores
                        }
                    }
                }
            }
        }
    }

    void ClearScrollList()
    {
        EquipmentLookRowScript[] oldRows = container.GetComponentsInChildren<EquipmentLookRowScript>();
        for (int index = 0; index < oldRows.Length; index++)
        {
            Destroy(oldRows[index].gameObject);
        }
    }

    /// <summary>
    /// Moves the selection marker and applies the look locally at once; the server hears of it only
    /// on close.
    /// </summary>
    public void UpdateLookPanel(EquipmentID newLookID, EquipmentLookIconScript scriptFrom)
    {
        if (currentSelected != null)
        {
            currentSelected.current.SetActive(false);
        }
        scriptFrom.current.SetActive(true);
        currentSelected = scriptFrom;
        finalLook = newLookID;

        Debug.Log("Changing look to:" + finalLook);

        Singleton<EquipmentModel>.instance.UpdateEquippedEquipmentLook(currentCategory, finalLook);
    }

    public static EquipmentID GetDefaultLook(EquipmentCategory equipCategory)
    {
        switch (equipCategory)
        {
            case EquipmentCategory.Aura: return EquipmentID.AuraDefault;
            case EquipmentCategory.Hat: return EquipmentID.HatDefault;
            case EquipmentCategory.Slash: return EquipmentID.SlashDefault;
            case EquipmentCategory.Suit: return EquipmentID.SuitDefault;
            case EquipmentCategory.Weapon: return EquipmentID.WeaponDefault;
            default: return EquipmentID.None;
        }
    }

    /// <summary>
    /// salvagePanelGO comes from InitLookPanel, so closing needs a prior init.
    /// </summary>
    void ClosePanel()
    {
        CallServer();

        panelContainer.SetActive(false);
        salvagePanelGO.SetActive(true);
    }

    void CallServer()
    {
        EquipmentInfo equippedEquipment = Singleton<EquipmentModel>.instance.GetEquippedInfo(currentCategory);
        // Copied so the callback reverts the category and look that were edited even if the fields
        // change later.
        EquipmentCategory previousCategory = currentCategory;
        EquipmentID previousLook = originalLook;
        // Picking another look and then the original again sends no request.
        if (originalLook != finalLook)
        {
            ServerAPI.EquipmentChangeLook(
                equippedEquipment.uniqueID,
                finalLook.ToString(),
                (ServerResponse result) =>
                {
                    if (!result.IsSuccess)
                    {
                        Singleton<EquipmentModel>.instance.UpdateEquippedEquipmentLook(previousCategory, previousLook);
                    }
                });
        }
    }
}
