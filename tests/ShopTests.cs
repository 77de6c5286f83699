// The shop (HUD's shop button, items and chests bought with diamonds), the bank (diamond packs from the store) and
// the funding panel, through the game's own code against the server and store stand-ins.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection("engine")]
public class ShopTests
{
    // A new game whose shop tutorial is done (so the shop button shows), with the diamonds given; the store is
    // set up anew, as on a fresh start of the app (IAPModel keeps it in a static).
    static void Start(int diamonds, bool registered = false)
    {
        typeof(IAPModel).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        World.Start("PlayScene", seconds: 3f);
        TutorialModel.Instance.LoadFromSaveDict(new SaveDict<ISavableGlobal> { { "tutorialStatusShop", TutorialStatus.Completed } });
        if (registered) AccountModel.Instance.LoadFromSaveDict(new SaveDict<ISavableGlobal> { { "isPlayerRegistered", true } });
        HUD.Instance.ShowShopButton();
        if (diamonds > 0) PlayerModel.Instance.AddDiamonds(diamonds, DiamondTransactionType.Server);
    }

    static void Click(string path)
    {
        Engine.AllObjects.Where(g => g.activeInHierarchy && Engine.PathOf(g).EndsWith("/" + path))
            .Select(g => g.GetComponent<tk2dUIItem>()).First(i => i != null).SimulateClick();
        Engine.RunSeconds(1f);
    }

    static void OpenShop()
    {
        HUD.Instance.shopButton.SimulateClick();
        Engine.RunSeconds(1f);
    }

    static void OpenBank()
    {
        HUD.Instance.optionsButton.SimulateClick();
        Engine.Step();
        Click("bankButton");
    }

    static T Panel<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    static GameServer.Player Server { get { return GameServer.PlayerOf(Phone.AndroidId); } }

    [Fact]
    public void ShopShowsTheServersListAndAnItemBoughtIsGivenForItsCost()
    {
        Start(1000);
        OpenShop();
        var slots = Object.FindObjectsOfType<ShopPanelItemScript>().Where(s => s.gameObject.activeInHierarchy).ToList();
        Assert.Equal(6, slots.Count);
        Assert.Equal(new[] { 100, 300, 800, 150, 100, 300 }, ShopModel.Instance.shopItemInfoList.Select(i => i.cost));

        Click("shopItem4/itemBuyButton");
        Assert.Equal("+500 Relics", Panel<ShopItemInfoPanelScript>().statsText.text);
        Panel<ShopItemInfoPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        Assert.Null(Panel<ShopItemInfoPanelScript>());
        Assert.Equal(900, PlayerModel.Instance.Diamonds);
        Assert.Equal(500, PlayerModel.Instance.relics);
        Assert.Equal(new[] { "relics" }, Server.Bought);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AChestCostsItsDisplayRowsPriceAndGivesItsContentsThenIsSoldOutUntilRestocked()
    {
        Start(1000);
        OpenShop();
        Click("shopItem1/itemBuyButton");
        var chest = Panel<ShopChestInfoPanelScript>();
        Assert.Equal("2 Skill Points\n2 Rare Equipment", chest.contentText.text);
        Assert.EndsWith("300", chest.yesButtonText.text);
        chest.yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        Assert.Equal(700, PlayerModel.Instance.Diamonds);
        Assert.Equal(2, EquipmentModel.Instance.GetBackpackEquipment().Count(e => e.rarity == 2));
        Assert.Equal(LocalizationModel.GetLocalizedString("SOLD_OUT"), Object.FindObjectsOfType<ShopPanelItemScript>().First(s => s.name == "shopItem1").costText.text);

        // The server's day turns; the list that comes with the next purchase has the chest again.
        GameServer.AdvanceTime(GameServer.Now.Date.AddDays(1).AddMinutes(1) - GameServer.Now);
        Click("shopItem4/itemBuyButton");
        Panel<ShopItemInfoPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        Assert.Equal(Color.white, Object.FindObjectsOfType<ShopChestScript>().First(c => c.transform.parent.name == "shopItem1").chestSprite.color);
        Click("shopItem1/itemBuyButton");
        Assert.NotNull(Panel<ShopChestInfoPanelScript>());
    }

    // Before any shop list has come (an unregistered player gets none), a chest has no info yet.
    [Fact]
    public void ChestInfoBeforeTheFirstShopListIsNone()
    {
        Start(0);
        Assert.NotEmpty(ShopModel.Instance.allShopChestInfo);
        Assert.Null(ShopModel.Instance.GetChestInfo(0));
    }

    [Fact]
    public void WithoutDiamondsEnoughTheFundingPanelOffersAPackAndNothingIsBought()
    {
        Start(50);
        OpenShop();
        Click("shopItem0/itemBuyButton");
        Panel<ShopChestInfoPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(1f);
        Assert.Contains("50", Panel<FundingPanelScript>().description.text);
        Assert.Equal("$1.99", Panel<FundingPanelScript>().yesButtonText.text);
        Assert.Equal(50, PlayerModel.Instance.Diamonds);
        Assert.DoesNotContain("shop_purchase", GameServer.Requests);
    }

    [Fact]
    public void APurchaseTheServerRefusesGivesTheDiamondsBackAndNothingElse()
    {
        Start(1000);
        OpenShop();
        Click("shopItem0/itemBuyButton");
        Panel<ShopChestInfoPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        int backpack = EquipmentModel.Instance.GetBackpackEquipment().Count;

        ShopModel.Instance.BuyItem("crate1", 100);
        Engine.RunSeconds(2f);
        Assert.Equal(900, PlayerModel.Instance.Diamonds);
        Assert.Equal(backpack, EquipmentModel.Instance.GetBackpackEquipment().Count);
        Assert.Equal(new[] { "crate1" }, Server.Bought);
    }

    [Fact]
    public void ABankPackTheStoreDoesNotPayAddsNoDiamonds()
    {
        Start(0, registered: true);
        OpenBank();
        int asked = FakeStore.Requests.Count;
        Click("buyButton");
        Engine.RunSeconds(5f);
        Assert.Equal(asked + 1, FakeStore.Requests.Count);
        Assert.Equal(IAPModel.GetIAPIdentifier(IAPItem.diamonds1), FakeStore.Requests.Last());
        Assert.Equal(0, PlayerModel.Instance.Diamonds);
        Assert.DoesNotContain("verify_receipt_android", GameServer.Requests);
    }

    // A paid pack whose receipt the game cannot read is not confirmed to the store: it stays pending there, unverified.
    [Fact]
    public void APaidPackWhoseReceiptCannotBeReadIsLeftPendingWithTheStoreAndAddsNoDiamonds()
    {
        Start(0, registered: true);
        OpenBank();
        int pending = FakeStore.Pending.Count;
        FakeStore.PayNextPurchase(IAPModel.GetIAPIdentifier(IAPItem.diamonds1), "not a receipt");
        Click("buyButton");
        Engine.RunSeconds(5f);
        Assert.Equal(pending + 1, FakeStore.Pending.Count);
        Assert.Equal(0, PlayerModel.Instance.Diamonds);
        Assert.DoesNotContain("verify_receipt_android", GameServer.Requests);
    }

    // The receipt check of a paid pack fails once; the account, registered in the save but not yet synced this run, is
    // synced by the sync that the check's save starts, so the check's retry goes and the pack's diamonds come once.
    [Fact]
    public void APaidPacksFailedReceiptCheckIsRetriedOnceSyncedAndItsDiamondsComeOnce()
    {
        Start(0, registered: true);
        int failures = 1;
        WWW.RegisterHandler(GHConst.SERVER_URL + "/verify_receipt_android", (url, post, headers) => failures-- > 0 ? null
            : new WWWReply { bytes = System.Text.Encoding.UTF8.GetBytes(GameServer.Call(Phone.AndroidId, "verify_receipt_android", System.Text.Encoding.UTF8.GetString(post))) });
        Assert.False(AccountModel.Instance.IsSyncedToServer());
        OpenBank();
        FakeStore.PayNextPurchase(IAPModel.GetIAPIdentifier(IAPItem.diamonds1));
        Click("buyButton");
        Engine.RunSeconds(20f);
        Assert.Equal(-1, failures);
        Assert.Equal(180, PlayerModel.Instance.Diamonds);
        Assert.Equal(PayerStatus.Payer, IAPModel.Instance.payerStatus);

        ServerResponse again = null;
        ServerAPI.VerifyReceiptAndroid(FakeStore.PaidReceipts.Last(), IAPModel.GetIAPIdentifier(IAPItem.diamonds1), "", "", r => again = r);
        Engine.RunSeconds(1f);
        Assert.False(again.GetValueOrDefault("purchase_valid", true));
        int asked = FakeStore.Requests.Count;
        Click("buyButton");
        Engine.RunSeconds(5f);
        Assert.Equal(asked + 1, FakeStore.Requests.Count);
        Assert.Equal(180, PlayerModel.Instance.Diamonds);
    }
}
