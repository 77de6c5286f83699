/*
 * Declares the settings and UI references for an equipment info tab: in and out positions, tween
 * time and easing, buttons, icons and text fields. Its lifecycle and handler methods contain no
 * statements, so attaching it has no effect at runtime.
 */
using UnityEngine;
using TMPro;

public class EquipmentInfoTabScript : MonoBehaviour
{
    /// <summary>
    /// Two positions the tab would move between, with tweenTime and the two easing types.
    /// </summary>
    public Vector3 infoTabIn;
    public Vector3 infoTabOut;

    public float tweenTime;
    public LeanTweenType inTween;
    public LeanTweenType outTween;

    public tk2dUIItem showButton;
    public tk2dUIItem lockButton;
    public tk2dUIItem closeButton;
    public tk2dUIItem equipButton;
    public tk2dUIItem feedButton;

    public tk2dSprite mainIcon;
    public tk2dSprite attributeIcon;
    public GameObject[] rarityIcon;
    public tk2dSprite checkMarkIcon;
    public tk2dSprite lockIcon;

    public TextMeshPro titleText;
    public TextMeshPro descriptionText;
    public TextMeshPro categoryText;
    public TextMeshPro attributeText;
    public TextMeshPro lockText;
    public TextMeshPro hideText;

    EquipmentInfo currentEquipment;

    bool isIn = false;

    void Awake()
    {
    }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void MoveInfoTab(EquipmentInfo iEquipment)
    {
    }

    void UpdateTab(EquipmentInfo iEquipment)
    {
    }

    void BackpackChangedHandler(EquipmentAction iAction, EquipmentInfo iEquipment)
    {
    }

    void SwitchedTab(Tab iTab)
    {
    }

    void ShowHandler()
    {
    }

    void LockHandler()
    {
    }

    void CloseHandler()
    {
    }

    void EquipHandler()
    {
    }

    void FeedHandler()
    {
    }
}
