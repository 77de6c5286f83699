/*
 * Shows the single collectable equipment drop. DropEquipment creates it from a Resources prefab
 * above the ground, unless a drop is still waiting. A click is accepted only in the Idle animation
 * and starts a server time sync. On success the drop detaches itself from the static instance,
 * flashes, asks EquipmentController to add equipment and destroys itself half a second later. On
 * failure it fades in a no-connection icon. The static serverLock prevents overlapping syncs, and
 * the count label is refreshed whenever an animation starts or the stage changes.
 */
using UnityEngine;
using TMPro;

public class EquipmentDropLWF : LWFSprite<EquipmentDropAnimations>
{

}

public class EquipmentDropScript : MonoBehaviour
{
    /// <summary>
    /// Stays set from creation until a click succeeds, which blocks further DropEquipment calls.
    /// </summary>
    static EquipmentDropScript instance;
    public EquipmentDropLWF lwfSprite;

    public TouchableButton touchableButton;
    public ParticleSystem flashPS;
    public tk2dSprite noConnectionIcon;

    public TextMeshPro numberText;

    /// <summary>
    /// Static, so it blocks a second sync from any drop until one of the two callbacks clears it.
    /// </summary>
    public static bool serverLock = false;

    static float START_Y = 3.85f;
    /// <summary>
    /// Creates at most one drop; calls made while one waits to be collected do nothing.
    /// </summary>
    public static void DropEquipment(bool doAnimation = true)
    {
        if (instance == null)
        {
            float groundOffset = -3.1f;

            // START_Y is recomputed on every drop. With a ground y of -1 and the -3.1 offset, the
            // drop appears at y = 2.1, at z -17.
            START_Y = Singleton<BackgroundModel>.instance.GetGroundPos().y - groundOffset;

            Vector3 startPos = new Vector3(0, START_Y, -17f);
            GameObject instanceGO = Instantiate(Resources.Load("Prefabs/EquipmentDropPrefab"), startPos, Quaternion.identity) as GameObject;
            instance = instanceGO.GetComponent<EquipmentDropScript>();

            if (doAnimation)
            {
                // Rise plays once, then Fall once, then Idle loops. Clicks are ignored until Idle
                // is reached.
                instance.lwfSprite.PlayAnimation(EquipmentDropAnimations.Rise, LWFAnimationClipType.PlayOnce);
                instance.lwfSprite.QueueAnimation(EquipmentDropAnimations.Fall, LWFAnimationClipType.PlayOnce);
                instance.lwfSprite.QueueAnimation(EquipmentDropAnimations.Idle, LWFAnimationClipType.Loop);
            }
            else
            {
                instance.lwfSprite.PlayAnimation(EquipmentDropAnimations.Idle, LWFAnimationClipType.Loop);
            }
        }
    }

    void Awake()
    {
        touchableButton.OnClick += OnClickHandler;
        lwfSprite.animationStartDelegate += StartAnimHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangeHandler;
    }

    void OnDestroy()
    {
        Singleton<StageLogicController>.instance.StageChangedDelegate -= StageChangeHandler;
    }

    void OnClickHandler()
    {
        if (lwfSprite.currentAnimation != EquipmentDropAnimations.Idle) return;

        //Pull the date just before the API call.  There should be almost no delay in the response unless the connection is poor.
        if (!serverLock)
        {
            serverLock = true;
            Singleton<GHTime>.instance.SyncServerTime(true,
                (time1) =>
                {
                    // Unhooked so that taps during the half-second before Remove cannot start
                    // another sync.
                    touchableButton.OnClick -= OnClickHandler;
                    // No longer the waiting drop, so a failed reward can drop a new one.
                    instance = null;
                    flashPS.Play();
                    Singleton<EquipmentController>.instance.AddEquipment();
                    // Invoke finds Remove by its name, so renaming that method breaks the removal.
                    Invoke("Remove", 0.5f);
                    serverLock = false;
                },
                () =>
                {
                    serverLock = false;
                    GHTool.Fade(noConnectionIcon.gameObject, Color.white, Color.clear, 1.0f);
                });
        }
    }

    public void Remove()
    {
        Destroy(this.gameObject);
    }

    public void StageChangeHandler(StageType iType)
    {
        UpdateText();
    }

    public void StartAnimHandler(EquipmentDropAnimations iAnim)
    {
        UpdateText();
    }

    public void UpdateText()
    {
        if (lwfSprite.currentAnimation == EquipmentDropAnimations.Idle)
        {
            numberText.gameObject.SetActive(true);
            // A label appears only for more than one uncollected item, e.g. "x3"; one or none
            // leaves it blank.
            if (Singleton<EquipmentModel>.instance.GetUncollectedEquipments() > 1)
            {
                numberText.text = "x" + Singleton<EquipmentModel>.instance.GetUncollectedEquipments();
            }
            else
            {
                numberText.text = string.Empty;
            }
        }
        else
        {
            // Hidden while rising and falling; Idle shows it again.
            numberText.gameObject.SetActive(false);
        }
    }
}
