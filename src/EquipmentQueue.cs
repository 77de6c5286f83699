using UnityEngine;

//this class sets the position for Equipment objects
public class EquipmentQueue : DroppedItemQueue {
    //singleton instance
    static EquipmentQueue _instance;
    /// <summary>
    /// Resolved lazily so static helpers work even if called before Awake.
    /// </summary>
    static EquipmentQueue instance {
        get {
            if (_instance == null)
                _instance = InstanceController.GetInstance(typeof(EquipmentQueue)) as EquipmentQueue;
            return _instance;
        }
    }

    Vector3 equipmentCounterPosHUD;

    protected override void Awake() {
        base.Awake();
        _instance = instance;

        //event handling
        OnObjectRecycled += OnObjectRecycledHandler;

        //grab button position
        UILocationInfo relicButtonLocation = HUD.instance.relicCounterButton.gameObject.GetComponent<UILocationInfo>();
        Vector3 relicButtonPos = relicButtonLocation.GetBakedPosition(true);
        // Stored relative to the HUD so the target stays correct if the HUD moves.
        equipmentCounterPosHUD = relicButtonPos - HUD.instance.transform.position;
    }

    void OnDestroy() {
        OnObjectRecycled -= OnObjectRecycledHandler;
    }

    //spawns and flies equipment to the relic counter button on HUD
    public static void FlyInHUD(Vector3 beginPos) {
        // Caller passes a HUD-relative position; both ends are converted to world space here.
        beginPos += HUD.instance.transform.position;
        DroppedItemQueue.SpawnAndFlyHelper(instance, 1, 1, beginPos, instance.equipmentCounterPosHUD + HUD.instance.transform.position, DroppedItemType.equipment, 8);
    }

    public static void DropInGame() {
        //drop in front of player
        Vector3 dropPos = PlayerController.instance.playerSprite.transform.position;
        // Fixed depth places the drop in front of the player sprite.
        dropPos.z = -16f;

        //drop it
        DroppedItemQueue.DropItemHelper(instance, 1, 1, dropPos, instance.equipmentCounterPosHUD + HUD.instance.transform.position, DroppedItemType.equipment);
    }

    public static void CollectAllItems() {
        instance.RecycleAll();
    }

    // event handlers
    void OnObjectRecycledHandler(DroppedItem droppedItem) {
    }

    public override void ItemBeginFlying(DroppedItem droppedItem, bool isHUD) {
        base.ItemBeginFlying(droppedItem, isHUD);
    }
}
