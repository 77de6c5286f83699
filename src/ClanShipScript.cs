using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The clan ship: sails in and out, carries a sailor per five clan members, attacks the monster
/// and drops make-it-rain crates. A clan make-it-rain perk shared in the clan chat drops
/// clanMakeItRainChestCount crates: the sharer's own, or from the clan for the others.
/// </summary>
public class ClanShipScript : MonoBehaviour
{
    public LWFObject ship;
    public GameObject[] sailors;
    public Vector3 offScreenPoint;
    public Vector3 shipCenter;
    public int numSailorsOnShip;

    // Where the ship floats over the stage, and the seconds it takes to sail in or out.
    public Vector3 sailPoint;
    public float sailTime = 2f;
    public GameObject cratePrefab;
    // Seconds a crate takes to fall, and how far from under the ship it may land.
    public float crateFallTime = 1f;
    public float crateSpread = 2f;

    void Awake()
    {
        ship.Load("LWF/ClanBoat/ClanShip", "LWF/ClanBoat/ClanShip_sheet", string.Empty, 0, 0.00001f, 0, null, null, true, false, null, null, null,
            (string path) => Resources.Load<TextAsset>(path).bytes, (string path) => Resources.Load<Texture2D>(path), null, "LWF");
        Singleton<ClanController>.instance.newMessagesReceivedDelegate += NewMessagesReceived;
    }

    void OnDestroy()
    {
        Singleton<ClanController>.instance.newMessagesReceivedDelegate -= NewMessagesReceived;
    }

    public void SetNumberOfSailorsOnShip(int count)
    {
        numSailorsOnShip = count;
        for (int i = 0; i < sailors.Length; i++)
            sailors[i].SetActive(i < count);
    }

    public void EnterClanShip()
    {
        shipCenter = sailPoint;
        LeanTween.cancel(gameObject);
        LeanTween.move(gameObject, shipCenter, sailTime);
    }

    /// <summary>
    /// Sails off the screen, where the ship waits, inactive, to enter again.
    /// </summary>
    public void ExitClanShip()
    {
        shipCenter = offScreenPoint;
        LeanTween.cancel(gameObject);
        LeanTween.move(gameObject, shipCenter, sailTime).setOnComplete(() => gameObject.SetActive(false));
    }

    public void Attack(double damage)
    {
        Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, DamageType.ClanShip);
    }

    /// <summary>
    /// A crate falls from the ship to the ground; past numberOfClanCratesOnStage the oldest open.
    /// </summary>
    public void AddMakeItRainClanCrate(bool fromClan, string userName)
    {
        Vector3 position = transform.position + Vector3.right * Random.Range(-crateSpread, crateSpread);
        GameObject crateObject = Instantiate(cratePrefab, position, Quaternion.identity);
        CrateButtonScript crate = crateObject.GetComponent<CrateButtonScript>();
        crate.Init(new Crate(fromClan, userName));
        LeanTween.value(crateObject, (float y) => crateObject.transform.position = new Vector3(position.x, y, crateObject.transform.position.z),
            position.y, Singleton<BackgroundModel>.instance.GetGroundPos().y, crateFallTime);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.CrateLaunch, AudioGroupEnum.SoundEffects);

        ClanShipController controller = Singleton<ClanShipController>.instance;
        controller.cratesOnScreen.Add(crate);
        controller.CollectExtraCrates();
    }

    private void NewMessagesReceived(List<ClanMessage> messages)
    {
        foreach (ClanMessage message in messages)
        {
            if (message.clanMessageType == ClanMessageType.MakeItRain && message.perkID == PerkID.ClanMakeItRain)
            {
                for (int i = 0; i < ServerVarsModel.clanMakeItRainChestCount; i++)
                    Singleton<ClanShipController>.instance.ClanMakeItRain(!message.isMe, message.memberName);
            }
        }
    }
}
