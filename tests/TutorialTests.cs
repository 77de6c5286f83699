// The clan and shop tutorials complete at their unlock stages, which shows the HUD's clan and shop buttons.
using UnityEngine;
using Xunit;

/// <summary>
/// Runs in the shared engine collection so no other test changes ServerVarsModel while this one
/// lowers the unlock stages.
/// </summary>
[Collection("engine")]
public class TutorialTests
{
    static void ReachStage(int stage)
    {
        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1e6, "test");
        while (StageLogicController.Instance.currentStage < stage) { Engine.Tap(540, 1200); Engine.Step(4); Engine.RunSeconds(0.3f); }
    }

    /// <summary>
    /// activeInHierarchy is false when the button or any of its parents is inactive.
    /// </summary>
    static bool Shown(tk2dUIItem button) { return button.gameObject.activeInHierarchy; }

    [Fact]
    public void TheClanAndShopButtonsAppearAtTheirUnlockStagesOpenTheirPanelsAndStayAfterARestart()
    {
        // The unlock stages are static, so the real values are kept here and put back in the
        // finally block even when an assertion fails.
        int clanStage = ServerVarsModel.unlockStageClan, shopStage = ServerVarsModel.unlockStageShop;
        ServerVarsModel.unlockStageClan = 2;
        ServerVarsModel.unlockStageShop = 3;
        try
        {
            // The data folder is kept for the restart below.
            string data = World.Start("PlayScene", seconds: 3f);
            HUD hud = HUD.Instance;
            Assert.False(Shown(hud.clanButton));
            Assert.False(Shown(hud.shopButton));
            ReachStage(2);
            Assert.True(Shown(hud.clanButton));
            Assert.False(Shown(hud.shopButton));
            ReachStage(3);
            Assert.True(Shown(hud.shopButton));

            hud.clanButton.SimulateClick();
            Engine.RunSeconds(1f);
            Assert.NotNull(Object.FindObjectOfType<ClanMainPanelScript>());
            hud.shopButton.SimulateClick();
            Engine.RunSeconds(1f);
            Assert.NotNull(Object.FindObjectOfType<ShopPanelScript>());

            Engine.Quit();
            // Starting with the same folder restarts the same player without resetting the server,
            // so the buttons must show at once without reaching the stages again.
            World.Start("PlayScene", data, 3f);
            Assert.True(Shown(HUD.Instance.clanButton));
            Assert.True(Shown(HUD.Instance.shopButton));
        }
        finally
        {
            ServerVarsModel.unlockStageClan = clanStage;
            ServerVarsModel.unlockStageShop = shopStage;
        }
    }
}
