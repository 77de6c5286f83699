// The tab bar: its buttons open one tab's panel at a time, and show their tab's count of new things.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MenuBarTests
{
    static MenuBar Bar { get { return MenuBar.Instance; } }
    static void Click(tk2dUIItem button) { button.SimulateClick(); Engine.Step(2); }
    /// <summary>
    /// tabButtons is indexed by the Tab value, so each Tab's int must match its button's position
    /// in the bar.
    /// </summary>
    static TMPro.TextMeshPro Count(Tab tab) { return Bar.tabButtons[(int)tab].GetComponent<CircleCountScript>().countText; }

    /// <summary>
    /// Whether the player, hero and equipment panels are active, in that order, matching the
    /// expected arrays below.
    /// </summary>
    static bool[] Open()
    {
        return new[] { PlayerTabScript.Instance.gameObject, HelperTabScript.Instance.gameObject, EquipmentController.Instance.scrollList.gameObject }
            .Select(panel => panel.activeInHierarchy).ToArray();
    }

    [Fact]
    public void ATabsButtonShowsItsPanelAloneAndItsCountOfNewEquipmentOrHeroesToHire()
    {
        World.Start("PlayScene");
        Assert.Equal(new[] { true, false, false }, Open());
        World.OpenTab(Tab.TabHelper);
        Assert.Equal(new[] { false, true, false }, Open());
        World.OpenTab(Tab.TabEquipment);
        Assert.Equal(new[] { false, false, true }, Open());
        World.OpenTab(Tab.TabPlayer);
        Assert.Equal(new[] { true, false, false }, Open());
        Assert.False(Count(Tab.TabHelper).gameObject.activeInHierarchy);
        Assert.False(Count(Tab.TabEquipment).gameObject.activeInHierarchy);

        // Gold equal to H01's cost makes one hero affordable, so the hero tab's count shows 1.
        // Spending it on the hire hides the count again.
        PlayerModel.Instance.AddGold(HelperModel.Instance.GetHelperInfo(HelperID.H01).upgradeCost);
        Assert.True(Count(Tab.TabHelper).gameObject.activeInHierarchy);
        Assert.Equal("1", Count(Tab.TabHelper).text);
        World.OpenTab(Tab.TabHelper);
        Click(HelperTabScript.Instance.GetHelperListItem(HelperID.H01).buyButton);
        Assert.False(Count(Tab.TabHelper).gameObject.activeInHierarchy);

        // Collecting the first equipment drop shows 1 on the equipment tab, and clicking the slot
        // that holds the new item clears it.
        EquipmentTests.CollectAt(EquipmentTests.FirstDrop);
        Assert.True(Count(Tab.TabEquipment).gameObject.activeInHierarchy);
        Assert.Equal("1", Count(Tab.TabEquipment).text);
        World.OpenTab(Tab.TabEquipment);
        Click(Object.FindObjectsOfType<EquipmentListItemScript>().Single(slot => slot.equipment != null).button);
        Assert.False(Count(Tab.TabEquipment).gameObject.activeInHierarchy);
    }
}
