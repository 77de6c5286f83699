using UnityEngine;
using System;

/// <summary>
/// Drops and flies gold coins to the HUD coin counter; the gold is added when the coins are
/// collected.
/// </summary>
public class CoinsQueue : DroppedItemQueue
{
    static CoinsQueue _instance;
    static CoinsQueue instance
    {
        get
        {
            if (_instance == null)
                _instance = InstanceController.GetInstance(typeof(CoinsQueue)) as CoinsQueue;
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
        OnObjectRecycled += OnObjectRecycledHandler;
    }

    void OnDestroy()
    {
        OnObjectRecycled -= OnObjectRecycledHandler;
    }

    /// <summary>
    /// Coins drop where the monster stands.
    /// </summary>
    public static void DropInGame(double totalAmount, int itemsToSpawn)
    {
        Vector3 beginPos = Singleton<MonsterModel>.instance.transform.position;
        beginPos.z = GHConst.COIN_DROP_Z;
        DropItemHelper(instance, totalAmount, itemsToSpawn, beginPos, CoinCounterPosition(), DroppedItemType.gold);
    }

    public static void FlyInGame(double totalAmount, Vector3 beginPos, int itemsToSpawn)
    {
        beginPos.z = GHConst.COIN_FLY_Z;
        SpawnAndFlyHelper(instance, totalAmount, itemsToSpawn, beginPos, CoinCounterPosition(), DroppedItemType.gold, GHConst.LAYER_DEFAULT);
    }

    public static void CollectAllItems()
    {
        instance.RecycleAll();
    }

    static Vector3 CoinCounterPosition()
    {
        Vector3 position = Singleton<HUD>.instance.coinSprite.transform.position;
        position.z = GHConst.COIN_HUD_Z;
        return position;
    }

    private void OnObjectRecycledHandler(DroppedItem droppedItem)
    {
        if (droppedItem.value <= 0)
            return;
        // Zeroed so a pooled coin reused later cannot add the same gold twice.
        double gold = droppedItem.value;
        droppedItem.value = 0;
        Singleton<PlayerModel>.instance.AddGold(gold);
        Singleton<HUD>.instance.PulseResourceSprite(DroppedItemType.gold);
    }
}
