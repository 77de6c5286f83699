// Equipment: the drop, the backpack list and its item panel, equip, lock, feed, salvage and looks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class EquipmentTests
{
    /// <summary>
    /// First stage with an equipment drop and the spacing of later drops; at FirstDrop + DropEvery
    /// * n the drop holds n + 1 items, so x2 at n = 1 and six items at n = 5.
    /// </summary>
    internal const int FirstDrop = 56, DropEvery = 20;   // the ServerVarsInfo doc's equipment stages

    /// <summary>
    /// The equipment tab is opened after two seconds of play, so the backpack list and its panels
    /// exist.
    /// </summary>
    static string Start(string data = null) { data = World.Start("PlayScene", data, 2f); World.OpenTab(Tab.TabEquipment); return data; }

    static EquipmentModel Model { get { return EquipmentModel.Instance; } }
    /// <summary>
    /// Fetched again on each read, so it reflects the model after every tap, feed or restart.
    /// </summary>
    static List<EquipmentInfo> Backpack { get { return Model.GetBackpackEquipment(); } }

    // Reaches the stage, taps the drop that comes, and closes the reward screens; the drop's count text.
    internal static string CollectAt(int stage)
    {
        StageLogicController.Instance.ChangeStage(stage);
        Engine.RunSeconds(2f);
        // The count text is read before the tap takes the drop away.
        string count = TapDrop();
        // Keeps clicking the dark screen of whichever reward screen is found, two seconds apart,
        // until none is left, so stacked reward screens all close.
        for (RewardScreenScript screen; (screen = UnityEngine.Object.FindObjectOfType<RewardScreenScript>()) != null; Engine.RunSeconds(2f))
            screen.darkScreen.SimulateClick();
        return count;
    }

    // Taps the drop there is and runs two seconds; the drop's count text.
    static string TapDrop()
    {
        var drop = UnityEngine.Object.FindObjectOfType<EquipmentDropScript>();
        string count = drop.numberText.text;
        // The tap goes to the screen point where the main camera shows the drop's touchable
        // button.
        Vector3 at = Camera.main.WorldToScreenPoint(drop.touchableButton.transform.position);
        Engine.Tap(at.x, at.y);
        Engine.RunSeconds(2f);
        return count;
    }

    // The server's next answer at the endpoint fails as with no connection; later ones are its own.
    static void FailOnce(string endpoint)
    {
        int failures = 1;
        // failures-- > 0 holds only on the first call, which gets a null reply; every later call
        // forwards the posted body to GameServer.Call under the phone's Android id and returns the
        // reply as UTF-8 bytes. The handler stays registered for the rest of the test.
        WWW.RegisterHandler(GHConst.SERVER_URL + "/" + endpoint, (url, post, headers) => failures-- > 0 ? null
            : new WWWReply { bytes = Encoding.UTF8.GetBytes(GameServer.Call(Phone.AndroidId, endpoint, Encoding.UTF8.GetString(post))) });
    }

    static void Click(tk2dUIItem button) { button.SimulateClick(); Engine.Step(2); }

    // Opens the item's panel from its slot in the backpack list (closing the one open).
    static EquipmentSalvagePanel Open(EquipmentInfo item)
    {
        // Closes any open item panel first, so Only finds exactly one afterwards.
        foreach (var open in UnityEngine.Object.FindObjectsOfType<EquipmentSalvagePanel>()) Click(open.closeButton);
        var slot = UnityEngine.Object.FindObjectsOfType<EquipmentListItemScript>().First(s => s.equipment == item);
        Click(slot.button);
        return Only<EquipmentSalvagePanel>();
    }

    /// <summary>
    /// Single throws if there is none or more than one.
    /// </summary>
    static T Only<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }

    [Fact]
    public void TappingTheDropPutsTheServersRewardInTheBackpack()
    {
        string data = Start();
        // One stage short of the first drop, no drop appears.
        StageLogicController.Instance.ChangeStage(FirstDrop - 1);
        Engine.RunSeconds(2f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EquipmentDropScript>());

        Assert.Equal("x2", CollectAt(FirstDrop + DropEvery));
        Assert.Equal(2, Backpack.Count);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EquipmentDropScript>());
        // Backpack unique IDs match the server's equipment slots, in the same order.
        Assert.Equal(Backpack.Select(e => e.uniqueID), GameServer.Players.Values.Single().Equipment.Select(e => e.Slot));
        Assert.Equal(new[] { 1, 2 }, Backpack.Select(e => e.level));
        Assert.Equal("2/40", Only<EquipmentScrollListScript>().countText.text);
        Assert.Equal(2, (int)AchievementModel.Instance.GetAchievmentInfo(AchievementType.EquipmentCollected).progress);
        // The tapped drop has removed itself from StageChangedDelegate.
        Assert.DoesNotContain(StageLogicController.Instance.StageChangedDelegate.GetInvocationList(), d => d.Target is EquipmentDropScript);

        Engine.Quit();
        Engine.Step();
        // Same data folder, so the backpack must come back from the save.
        Start(data);
        Assert.Equal(2, Backpack.Count);
        Assert.Equal("2/40", Only<EquipmentScrollListScript>().countText.text);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EquipmentDropScript>());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // The drop shows its count once it lies still; a reward that fails leaves a drop to tap again.
    [Fact]
    public void TheDropShowsItsCountAndStaysWhenTheRewardFails()
    {
        Start();
        StageLogicController.Instance.ChangeStage(FirstDrop + DropEvery);
        Engine.RunSeconds(2f);
        var drop = UnityEngine.Object.FindObjectOfType<EquipmentDropScript>();
        // After two seconds the drop lies still and its count text is shown.
        Assert.True(drop.numberText.gameObject.activeInHierarchy);
        Assert.Equal("x2", drop.numberText.text);

        FailOnce("equipment_reward");
        // With the reward call failed, nothing reaches the backpack and the drop stays; the second
        // tap goes through the forwarding handler and succeeds.
        TapDrop();
        Assert.Empty(Backpack);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<EquipmentDropScript>());

        TapDrop();
        Assert.Equal(2, Backpack.Count);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AFailedFeedLeavesTheItemToFeedOrEquip()
    {
        Start();
        CollectAt(FirstDrop);
        EquipmentInfo item = Backpack.Single();
        FailOnce("equipment_feed");
        Click(Open(item).feedButton);
        Click(Only<SalvageEquipmentPanelScript>().yesButton);
        Engine.RunSeconds(1f);
        Assert.Contains(item, Backpack);
        // The failed feed leaves the item in the backpack and still equippable.
        Assert.True(item.IsEquippable());

        Click(Open(item).feedButton);
        Click(Only<SalvageEquipmentPanelScript>().yesButton);
        Engine.RunSeconds(1f);
        Assert.DoesNotContain(item, Backpack);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheItemPanelEquipsLocksAndFeeds()
    {
        string data = Start();
        CollectAt(FirstDrop + DropEvery * 2);
        EquipmentInfo worn = Backpack[0], locked = Backpack[1], fed = Backpack[2];

        Click(Open(worn).equipButton);
        Assert.True(worn.equipped);
        // The equipped item's bonus is held under "Equipment." plus its category, with its bonus
        // type.
        Assert.Equal(worn.GetBonusAmount(), BonusModel.Instance.GetBonus("Equipment." + worn.category, worn.bonusType), 6);

        EquipmentSalvagePanel panel = Open(locked);
        Click(panel.lockButton);
        Assert.True(locked.locked);
        // A locked item's panel hides the feed button.
        Assert.False(panel.feedButton.gameObject.activeSelf);

        int diamonds = PlayerModel.Instance.Diamonds;
        Click(Open(fed).feedButton);
        Click(Only<SalvageEquipmentPanelScript>().yesButton);
        Engine.RunSeconds(1f);
        Assert.DoesNotContain(fed, Backpack);
        // Feeding pays as many diamonds as the item's rarity.
        Assert.Equal(diamonds + fed.rarity, PlayerModel.Instance.Diamonds);
        Assert.DoesNotContain(GameServer.Players.Values.Single().Equipment, e => e.Slot == fed.uniqueID);

        Engine.Quit();
        Engine.Step();
        Start(data);
        // After the restart the fed item is gone, while the other two keep their order, the equip
        // and the lock.
        Assert.Equal(new[] { worn.uniqueID, locked.uniqueID }, Backpack.Select(e => e.uniqueID));
        Assert.True(Backpack[0].equipped && Backpack[1].locked);
        Assert.Equal(worn.GetBonusAmount(), BonusModel.Instance.GetBonus("Equipment." + worn.category, worn.bonusType), 6);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void EquippingReplacesTheCategorysItemAndItsBonus()
    {
        Start();
        CollectAt(FirstDrop + DropEvery * 5);   // six items: two share a category
        // Two items from the first category holding more than one.
        var pair = Backpack.GroupBy(e => e.category).First(g => g.Count() > 1).Take(2).ToArray();
        BonusType type = pair[0].bonusType;
        double before = BonusModel.Instance.GetBonus(type);

        Click(Open(pair[0]).equipButton);
        Click(Open(pair[1]).equipButton);
        Assert.False(pair[0].equipped);
        Assert.True(pair[1].equipped);
        // The result is the bonus before either equip, plus or times the second item's amount
        // alone, so the first item's share is gone after the swap.
        double expected = BonusModel.Instance.IsBonusTypeAdditive(type) ? before + pair[1].GetBonusAmount() : before * pair[1].GetBonusAmount();
        Assert.Equal(expected, BonusModel.Instance.GetBonus(type), 6);
    }

    [Fact]
    public void AFullBackpackFeedsTheWeakestFreeItemsToMakeRoom()
    {
        string data = Start();
        // The drop at n = 39 fills the backpack to its maximum.
        CollectAt(FirstDrop + DropEvery * 39);
        Assert.Equal(GameServer.MaxEquipmentSlots, Backpack.Count);
        // Strength is level times 10 for rarity 3, 3 for rarity 2 and 1 otherwise: level 4 at
        // rarity 2 scores 12, level 11 at rarity 1 scores 11. Locking the weakest keeps it out of
        // the feed.
        EquipmentInfo weakest = Backpack.OrderBy(e => e.level * (e.rarity == 3 ? 10 : e.rarity == 2 ? 3 : 1)).First();
        Click(Open(weakest).lockButton);
        var free = Backpack.Where(e => !e.locked).OrderBy(e => e.level * (e.rarity == 3 ? 10 : e.rarity == 2 ? 3 : 1)).Take(2).ToList();
        int diamonds = PlayerModel.Instance.Diamonds;

        // Making room feeds the two weakest unlocked items and pays their rarities in diamonds,
        // while the locked weakest stays.
        CollectAt(FirstDrop + DropEvery * 41);
        Assert.Equal(GameServer.MaxEquipmentSlots, Backpack.Count);
        Assert.Contains(weakest, Backpack);
        Assert.DoesNotContain(free[0], Backpack);
        Assert.DoesNotContain(free[1], Backpack);
        Assert.Equal(diamonds + free.Sum(e => e.rarity), PlayerModel.Instance.Diamonds);

        Engine.Quit();
        Engine.Step();
        Start(data);
        Assert.Equal(GameServer.MaxEquipmentSlots, Backpack.Count);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AnEquippedItemTakesALookUnlockedInItsCategory()
    {
        string data = Start();
        Func<IGrouping<EquipmentCategory, EquipmentInfo>, bool> twoKinds = g => g.Select(e => e.equipmentID).Distinct().Count() > 1;
        // Collects at each drop stage from the first until some category holds two different
        // equipment IDs.
        for (int stage = FirstDrop; !Backpack.GroupBy(e => e.category).Any(twoKinds); stage += DropEvery) CollectAt(stage);
        var pair = Backpack.GroupBy(e => e.category).First(twoKinds)
            .GroupBy(e => e.equipmentID).Select(g => g.First()).Take(2).ToArray();
        EquipmentSalvagePanel panel = Open(pair[0]);
        Click(panel.equipButton);
        Click(panel.lookButton);
        // The look button hides the item panel while the looks panel is open.
        Assert.False(panel.gameObject.activeSelf);

        EquipmentInfoPanel looks = Only<EquipmentInfoPanel>();
        var icons = looks.container.GetComponentsInChildren<EquipmentLookIconScript>();
        List<EquipmentID> offered = Model.GetAllLooksIn(pair[0].category);
        Assert.DoesNotContain(offered, id => Model.GetEquipmentInfo(id).category != pair[0].category);
        // The icon index is one past the look's place in GetAllLooksIn, so one icon comes before
        // the listed looks.
        Click(icons[1 + offered.IndexOf(pair[1].equipmentID)].button);
        Click(looks.closingBlocker);
        Engine.RunSeconds(1f);
        // Closing the looks panel brings the item panel back.
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(pair[1].equipmentID, pair[0].lookID);
        // The server stores the look as the equipment ID's name.
        Assert.Equal(pair[1].equipmentID.ToString(), GameServer.Players.Values.Single().Equipment.Single(e => e.Slot == pair[0].uniqueID).Look);
        Click(panel.lookButton);   // once more: again in place of the item's panel
        Assert.False(panel.gameObject.activeSelf);
        Click(looks.closingBlocker);

        Engine.Quit();
        Engine.Step();
        Start(data);
        // After the restart the equipped item in that category still has the chosen look.
        Assert.Equal(pair[1].equipmentID, Model.GetEquippedInfo(pair[0].category).lookID);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
