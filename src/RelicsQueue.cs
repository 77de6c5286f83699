/*
 * Sends relic pickups flying to the HUD relic counter and keeps a static running total of relic
 * value still in flight. Both spawn methods add their amount to amountFlying before handing the
 * items to the base helpers. When an item is recycled, the recycle handler subtracts its value, so
 * the total drops as items land. The scene instance is found lazily and cached in a static field,
 * which is how the static methods reach per-instance state such as the cached counter position.
 */
using UnityEngine;
using System;

public class RelicsQueue : DroppedItemQueue
{
	/////////////////////////////////////////////////////
	// Class used to manage the flying in and dropping of relics.
	// 
	// Reason to be used:
	// - Keeps track of how many relics are flying around so we can increment the relic
	// counter in the right order
	// - Simple for others to make it rain relics everywhere with a static method
	/////////////////////////////////////////////////////
	    private static RelicsQueue _instance;
    /// <summary>
    /// Moves the flight target 2.183 units to the left of the counter's baked position.
    /// </summary>
    static Vector3 relicIconOffset = new Vector3(-2.183f, 0, 0);
	public static double amountFlying = 0;
	
	private static RelicsQueue instance
	{
		get
		{
			// Looked up through InstanceController only while the cached reference is null, and
			// reused after that.
			if (_instance == null)
				_instance = InstanceController.GetInstance(typeof(RelicsQueue)) as RelicsQueue;
			return _instance; 
		}
	}

    private Vector3 relicCounterPosHUD;
    protected override void Awake()
    {
        base.Awake();



        _instance = instance;

        OnObjectRecycled += OnObjectRecycledHandler;
        UILocationInfo relicCounterUILocationInfo = Singleton<HUD>.instance.relicCounterButton.gameObject.GetComponent<UILocationInfo>();
		// Read once at startup, so every later flight aims at this cached point even if the HUD
		// layout changes afterwards.
		relicCounterPosHUD = relicCounterUILocationInfo.GetBakedPosition(true);

		amountFlying = 0;
	}

	void OnDestroy() {
		OnObjectRecycled -= OnObjectRecycledHandler;
	}

	public static void FlyInHUD(double totalAmount, Vector3 beginPos, int itemsToSpawn = 1)
	{
		// The caller's position is relative to the HUD and becomes a world position by adding the
		// HUD transform's position.
		beginPos += Singleton<HUD>.instance.transform.position;
		// The start and the target both sit at z -51, so the flight stays in one depth plane.
		beginPos.z = -51;
		                                                              
		Vector3 posRelicCounter = instance.relicCounterPosHUD+relicIconOffset;
		posRelicCounter.z = -51;
		
		amountFlying += totalAmount;
		
		SpawnAndFlyHelper(instance, totalAmount, itemsToSpawn, 
		                  beginPos, posRelicCounter, 
		                  DroppedItemType.relic, GHConst.LAYER_HUD);
	}

	public static void DropInGame(double totalAmount, int itemsToSpawn = 1)
	{
		// Starts two units above the player sprite, already in world space, so no HUD offset is
		// added here.
		Vector3 beginPos = Singleton<PlayerController>.instance.playerSprite.transform.position + new Vector3(0, 2, 0);
		beginPos.z = -51; 
		
		Vector3 posRelicCounter = instance.relicCounterPosHUD+relicIconOffset;
		posRelicCounter.z = -51;
		
		amountFlying += totalAmount;
		
		DropItemHelper(instance, totalAmount, itemsToSpawn, 
		               beginPos, posRelicCounter, 
		               DroppedItemType.relic);
	}

	public static void CollectAllItems()
	{
		// Recycles every item that is not already recycled, and each of these recycles can run the
		// handler below, which takes the item's value off the total.
		instance.RecycleAll();
	}

	private void OnObjectRecycledHandler(DroppedItem droppedItem)
	{
		amountFlying -= droppedItem.value;
		// Rounding turns a small floating-point leftover into a clean zero: a total of 0.4 rounds
		// to 0 and is reset, and so is any negative total.
		if (Math.Round(amountFlying) <= 0)
			amountFlying = 0;
		Singleton<PlayerModel>.instance.AddRelics(0);

		// Zeroed after the subtraction, so a second recycle of this item before it gets a new
		// value takes nothing more off the total.
		droppedItem.value = 0;
		Singleton<HUD>.instance.PulseResourceSprite(DroppedItemType.relic);
	}

	public override void ItemBeginFlying(DroppedItem droppedItem, bool isHUD) {
		if (!isHUD) {
			// Items dropped in the game world are shifted by the HUD's position and moved to the
			// HUD layer before they fly. This matches the offset FlyInHUD applies at the start.
			droppedItem.transform.position += Singleton<HUD>.instance.transform.position;
			droppedItem.gameObject.layer = GHConst.LAYER_HUD;
		}
		base.ItemBeginFlying(droppedItem, isHUD);
		Singleton<HUD>.instance.ShowRelicCounter(true, 5);
	}
}
