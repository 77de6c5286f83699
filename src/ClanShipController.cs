/*
 * Manages the single clan ship shown on stage and the crates it drops. Member-count changes from
 * ClanModel drive SetNumSailorsFromNumClanMembers, which creates or shows the ship on a nonzero
 * count, sets its sailors and exits it at zero. While the ship is entered, Attack repeats on a
 * timer taken from ServerVarsModel. On-screen crates are saved as Crate values and recreated
 * through ClanMakeItRain, which works only once the ship exists and has entered.
 * ChangeClanShipTheme swaps the ship's texture sheet to match a background.
 */
using UnityEngine;
using GHDebuging;
using System.Collections.Generic;
using System.Collections;

public class ClanShipController : Singleton<ClanShipController>, ISavable<ISavableGlobal>, ISavableGlobal {
    private ClanShipScript clanShipInstance;
    private bool shipEntered = false;
    private int numberOfPlayersInClan = 0;
    /// <summary>
    /// Crates currently shown, in the order ReorderCrateZOrder layers them; CollectExtraCrates
    /// trims the list from the front.
    /// </summary>
    public List<CrateButtonScript> cratesOnScreen = new List<CrateButtonScript>(); 

    /// <summary>
    /// While the list exceeds the server limit, the crate at index 0 is collected by simulating its
    /// click and is dropped from the list. With 5 crates and a limit of 3, the first two are
    /// collected. The remaining crates are then restacked.
    /// </summary>
    public void CollectExtraCrates() {
        while (cratesOnScreen.Count > ServerVarsModel.numberOfClanCratesOnStage) {
            CrateButtonScript crate = cratesOnScreen[0];
            crate.HandleButtonClick();
            cratesOnScreen.Remove(crate);
        }
        ReorderCrateZOrder();
    }

    /// <summary>
    /// Restacks crates by list index, starting at z -14.5 and decreasing by 0.1 per crate: index 0
    /// at -14.5, index 1 at -14.6, index 2 at -14.7. The x and y positions are kept.
    /// </summary>
    private void ReorderCrateZOrder() {
        int crateAmount = cratesOnScreen.Count;
        float zOrder = -14.5f;
        for (int i = 0; i < crateAmount; i++) {
            cratesOnScreen[i].gameObject.transform.position = new Vector3(cratesOnScreen[i].gameObject.transform.position.x, cratesOnScreen[i].gameObject.transform.position.y, zOrder - (i * 0.1f));
        }
    }


    /// <summary>
    /// Subscribes to member-count changes, so the ship reacts whenever ClanModel reports a new
    /// count.
    /// </summary>
    public void Awake() {
        Singleton<ClanModel>.instance.CurrClanMemberNumberChanged += SetNumSailorsFromNumClanMembers;
    }


	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict){
        List<Crate> crateList = new List<Crate>();
        foreach (CrateButtonScript crate in cratesOnScreen) {
            crateList.Add(crate.GetCrateInfo());
        }
        saveDict.Add("cratesOnScreen", crateList);
    }

    /// <summary>
    /// Each saved crate is recreated through ClanMakeItRain, so crates are restored only if the
    /// ship already exists and has entered. Otherwise each crate is skipped with an error log.
    /// </summary>
    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
        List<Crate> crateList = saveDict.GetValueOrDefault("cratesOnScreen", new List<Crate>());
        foreach (Crate crate in crateList) {
            ClanMakeItRain(crate.fromClan, crate.userName);
        }
    }

    private void ExitShip() {
        clanShipInstance.ExitClanShip();
        shipEntered = false;
        CancelInvoke("Attack");
    }

    /// <summary>
    /// On first use, creates the ship from Prefabs/ClanShip with its off-screen point as both
    /// position and center; later calls reactivate the existing ship. Either way the entry is
    /// played.
    /// </summary>
    private void EnterShip() {
        if (clanShipInstance == null) {
            GameObject tempGameObject = Instantiate (Resources.Load("Prefabs/ClanShip") as GameObject, Vector3.zero, Quaternion.identity);
            clanShipInstance = tempGameObject.GetComponent<ClanShipScript>();
            clanShipInstance.transform.position = clanShipInstance.offScreenPoint;
            clanShipInstance.shipCenter = clanShipInstance.offScreenPoint;
            clanShipInstance.EnterClanShip();
        } else {
            if (!clanShipInstance.gameObject.activeSelf) {
                clanShipInstance.gameObject.SetActive(true);
            }
            clanShipInstance.EnterClanShip();
        }
        shipEntered = true;
        // Attack first fires after one attack-rate interval, then repeats at that interval until
        // ExitShip cancels it.
        InvokeRepeating("Attack", (float)ServerVarsModel.clanShipAttackRate, (float)ServerVarsModel.clanShipAttackRate);
    }

    public int GetNumSailorsOnShip() {
        return clanShipInstance.numSailorsOnShip;
    }

    public void ClanMakeItRain(bool fromClan, string userName) {
        if (clanShipInstance == null) {
            GHDebug.LogError("Clan ship instance is null while trying to use ClanMakeItRain");
            return;
        }
        if (!shipEntered) {
            GHDebug.LogError("Clan ship must be set to have at least 1 person in clan (including player) to use ClanMakeItRain");
            return;
        }
        clanShipInstance.AddMakeItRainClanCrate(fromClan, userName);
    }

    /// <summary>
    /// The raw count is stored before it is clamped to 0–50. Zero with no ship does nothing, and
    /// zero with a ship clears the sailors and exits if entered. Any positive count enters the ship
    /// if needed, so a clan of one still shows the ship.
    /// </summary>
    public void SetNumSailorsFromNumClanMembers(int numInClan) {
		numberOfPlayersInClan = numInClan;
        numInClan = Mathf.Clamp(numInClan, 0, 50);
        if (numInClan == 0 && clanShipInstance == null) {
            return;
        } else if (numInClan == 0) {
            clanShipInstance.SetNumberOfSailorsOnShip(0);
            if (shipEntered) {
                ExitShip();
            }
            return;
        } else if (!shipEntered) {
            EnterShip();
        }
        // There is one sailor per started group of five other members: 1 member gives ceil(0/5)=0,
        // 6 gives 1, 7 gives ceil(6/5)=2, and 50 gives ceil(49/5)=10.
        clanShipInstance.SetNumberOfSailorsOnShip(Mathf.CeilToInt((numInClan-1)/5f));
    }

    /// <summary>
    /// Each repeat attacks with ClanModel's damage while the player has a clan. If myClan is null,
    /// the ship exits, which also cancels the repeating call.
    /// </summary>
    public void Attack() {
        if (shipEntered) {
            if (Singleton<ClanModel>.instance.myClan != null) {
                clanShipInstance.Attack(Singleton<ClanModel>.instance.GetClanShipAttackDamage());
            } else {
                ExitShip();
            }
        }
    }

    public void ChangeClanShipTheme(BackgroundType backgroundType) {
        if (clanShipInstance != null) {
            StartCoroutine(ClanShipThemeChange(GetClanShipColor(backgroundType)));
        }
    }

    /// <summary>
    /// Waits for the end of the frame and unloads the texture currently on the combined mesh's
    /// material. It then switches the ship to the combined mesh renderer and assigns the
    /// ClanShip_sheet texture with the theme suffix.
    /// </summary>
    private IEnumerator ClanShipThemeChange(string colorName) {
        yield return new WaitForEndOfFrame();
        LWF.CombinedMeshRenderer.CombinedMeshComponent lwfRender = clanShipInstance.ship.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>(true);

        Resources.UnloadAsset(lwfRender.GetComponent<Renderer>().gameObject.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
        clanShipInstance.ship.UseCombinedMeshRenderer();

        lwfRender.GetComponent<Renderer>().gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load<Texture2D>("LWF/ClanBoat/ClanShip_sheet" + colorName));
    }

    /// <summary>
    /// Maps backgrounds to a texture-name suffix: green, red or purple for the listed backgrounds,
    /// and no suffix for any other.
    /// </summary>
    public string GetClanShipColor(BackgroundType backgroundType) {
        switch (backgroundType) {
            case BackgroundType.EnchantedForest:
                return "_green";
            case BackgroundType.BushidoValley:
            case BackgroundType.FalloutLand:
            case BackgroundType.FlamingCavern:
                return "_red";
            case BackgroundType.ArcaneFields:
            case BackgroundType.MechFactory:
                return "_purple";
            default:
                return string.Empty;
        }

    }
}

/// <summary>
/// Saved form of one crate, holding the two arguments ClanMakeItRain needs to recreate it.
/// </summary>
public struct Crate {
    public bool fromClan;
    public string userName;
    public Crate(bool fromClan, string userName) {
        this.fromClan = fromClan;
        this.userName = userName;
    }
}
