using UnityEngine;

/// <summary>
/// Shows the pet in the scene: the pet's prefab (Prefabs/PetPrefabs/Pets/ID, whose
/// PetCustomizationPrefab names its skin) under this object. A player with no pet shows none.
/// The current pet attacks the monster after every petTapAmount taps that hit, and, with
/// auto-attack on, once every petAutoAttackDuration seconds as well.
/// </summary>
public class PetController : Singleton<PetController>
{
    private GameObject petObject;
    private int taps;
    private float autoAttackTime;

    void Awake()
    {
        Singleton<PlayerController>.instance.PlayerTapDelegate += PlayerTapHandler;
    }

    void Update()
    {
        if (!GameController.isGameLoaded || !Singleton<PetModel>.instance.IsAutoAttackOn())
            return;
        autoAttackTime += Time.deltaTime;
        if (autoAttackTime >= ServerVarsModel.petAutoAttackDuration)
        {
            autoAttackTime = 0;
            Attack();
        }
    }

    void PlayerTapHandler()
    {
        if (!Singleton<PetModel>.instance.StartedGivingPets() || ++taps < ServerVarsModel.petTapAmount)
            return;
        taps = 0;
        Attack();
    }

    void Attack()
    {
        Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.currentDamage, DamageType.Pet);
    }

    public void LoadPetCustomization(PetID petID)
    {
        if (petObject != null)
        {
            Destroy(petObject);
        }
        if (petID != PetID.None && petID != PetID.Invalid)
        {
            petObject = (GameObject)Instantiate(Resources.Load("Prefabs/PetPrefabs/Pets/" + petID.GetEnumString()), transform);
        }
    }
}
