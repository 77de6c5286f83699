// Pets (given by a shop chest, levelled, attacking, in the stats), achievements (counted, shown on the player
// tab's panel, collected) and the artifact info panel, through the game's own code.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the "engine" collection so that these tests never run alongside other tests that drive
/// the same engine.
/// </summary>
[Collection("engine")]
public class PetAchievementTests
{
    static PetModel Pets { get { return PetModel.Instance; } }
    static AchievementModel Achievements { get { return AchievementModel.Instance; } }

    // A tap on the monster, spaced as the tap limiter allows.
    static void Tap() { Engine.Tap(540, 1200); Engine.Step(4); }

    // The damage of each pet hit on the monster from now on.
    static System.Collections.Generic.List<double> PetHits()
    {
        var hits = new System.Collections.Generic.List<double>();
        // Only hits of type DamageType.Pet are kept; taps and other damage are dropped.
        StageLogicController.Instance.DamageDealtToMonsterDelegate += (damage, type) => { if (type == DamageType.Pet) hits.Add(damage); };
        return hits;
    }

    [Fact]
    public void APetFromAShopChestBecomesCurrentShowsItsDamageAndAttacksEveryFewTaps()
    {
        World.Start("PlayScene", seconds: 3f);
        // Marking the shop tutorial completed lets ShowShopButton make the shop reachable at the
        // start of a new game.
        TutorialModel.Instance.LoadFromSaveDict(new SaveDict<ISavableGlobal> { { "tutorialStatusShop", TutorialStatus.Completed } });
        HUD.Instance.ShowShopButton();
        // The diamonds pay for the chest bought below.
        PlayerModel.Instance.AddDiamonds(100, DiamondTransactionType.Server);
        HUD.Instance.shopButton.SimulateClick();
        Engine.RunSeconds(1f);
        // The buy button is the child tk2dUIItem named itemBuyButton inside the shop item named
        // shopItem0; First throws if either is missing.
        Object.FindObjectsOfType<ShopPanelItemScript>().First(s => s.name == "shopItem0").GetComponentsInChildren<tk2dUIItem>().First(i => i.name == "itemBuyButton").SimulateClick();
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<ShopChestInfoPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(3f);

        Assert.True(Pets.StartedGivingPets());
        PetInfo pet = Pets.GetPetInfo(Pets.currentPet);
        Assert.Equal(1, pet.level);
        // Pet damage is the player's tap damage times the pet's active damage at its level,
        // compared to 6 decimal places.
        Assert.Equal(PlayerModel.Instance.currentDamage * pet.GetActiveDamage(1), Pets.currentDamage, 6);
        Assert.Equal(GHTool.ShowDoubleInShortString(Pets.currentDamage), StatsDisplayScript.Instance.petDamageText.text);
        Assert.True(StatsDisplayScript.Instance.petDamageGO.activeSelf);

        var hits = PetHits();
        // The first petTapAmount − 1 taps bring no pet hit and the next tap brings exactly one;
        // for example, with a petTapAmount of 5, taps 1 to 4 record nothing and tap 5 records the
        // pet's hit.
        for (int i = 1; i < ServerVarsModel.petTapAmount; i++) Tap();
        Assert.Empty(hits);
        Tap();
        Assert.Equal(new[] { Pets.currentDamage }, hits);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void PetDamageRisesByTheDocsIncrementsPerLevelRangeAndTheHighestPetIsCurrent()
    {
        World.Start("PlayScene");
        PetInfo dragon = Pets.GetPetInfo(PetID.Dragon);   // PetInfo doc: base 5, then 0.5, 1 and 2 a level
        Assert.Equal(0, dragon.GetActiveDamage(0));
        int level1 = ServerVarsModel.petDamageIncLevel1, level2 = ServerVarsModel.petDamageIncLevel2;
        // At level1 the damage is the base 5 plus 0.5 for each level after the first; for example,
        // if level1 were 10, this is 5 + 4.5 = 9.5.
        Assert.Equal(5 + 0.5 * (level1 - 1), dragon.GetActiveDamage(level1), 6);
        // Past level1 each level adds 1 up to level2, and each level beyond that adds 2; with
        // level1 = 10 and level2 = 20, level 21 gives 9.5 + 10 + 2 = 21.5.
        Assert.Equal(5 + 0.5 * (level1 - 1) + 1 * (level2 - level1) + 2 * 1, dragon.GetActiveDamage(level2 + 1), 6);
        // The bonus starts at 1.05 and rises 0.01 a level, so level 10 gives 1.05 + 0.09 = 1.14.
        Assert.Equal(1.05 + 0.01 * 9, dragon.GetActiveBonus(10), 6);

        Pets.AddPetLevel(PetID.Wolf, 3);
        Pets.AddPetLevel(PetID.Dragon, 2);
        // Wolf at level 3 outranks Dragon at level 2, so Wolf is current and its bonus fills
        // CritChance.
        Assert.Equal(PetID.Wolf, Pets.currentPet);
        Assert.Equal(Pets.GetPetInfo(PetID.Wolf).GetActiveBonus(3), BonusModel.Instance.GetBonus(BonusType.CritChance), 6);
        Pets.AddPetLevel(PetID.Dragon, 1);
        Assert.Equal(PetID.Dragon, Pets.currentPet);
        // Once Dragon reaches level 3 and becomes current, Wolf's crit bonus is no longer counted.
        Assert.Equal(0, BonusModel.Instance.GetBonus(BonusType.CritChance));
        double tap = PlayerModel.Instance.currentDamage;
        Assert.Equal(tap * dragon.GetActiveDamage(3), Pets.currentDamage, 6);
        BonusModel.Instance.ModifyBonus(BonusType.PetDamage, 0.5, "test");
        // A PetDamage bonus is added to the pet's damage factor before it is multiplied by tap
        // damage.
        Assert.Equal(tap * (dragon.GetActiveDamage(3) + 0.5), Pets.currentDamage, 6);

        Assert.False(Pets.IsAutoAttackOn());
        Assert.Equal(0, Pets.currentDPS);
        Pets.AddPetLevel(PetID.Dragon, ServerVarsModel.petAutoAttackLevel);
        Assert.True(Pets.IsAutoAttackOn());
        // With auto attack on, DPS is one full pet hit spread over petAutoAttackDuration seconds.
        Assert.Equal(Pets.currentDamage / ServerVarsModel.petAutoAttackDuration, Pets.currentDPS, 6);
        var hits = PetHits();
        // Running for just over two durations gives exactly two hits, one for each duration that
        // passes.
        Engine.RunSeconds(2 * ServerVarsModel.petAutoAttackDuration + 0.1f);
        Assert.Equal(2, hits.Count);
    }

    [Fact]
    public void TapsCountOnTheAchievementsPanelAndAGoalReachedIsCollectedOnceForItsDiamonds()
    {
        World.Start("PlayScene");
        for (int i = 0; i < 20; i++) Tap();
        // Twenty taps reach the first TapCount goal, and the player tab's badge counts that one
        // collectable achievement.
        Assert.Equal(1, Achievements.GetCollectableCount());
        Assert.Equal(1, PlayerTabScript.Instance.achievementsCount.CurrentCount);

        PlayerTabScript.Instance.achievementsButton.SimulateClick();
        Engine.Step();
        var row = Object.FindObjectsOfType<AchievementListItemScript>().First(r => r.name == "TapCount");
        Assert.Equal("Tap 20 times", row.nameText.text);
        Assert.Equal("20/20", row.progressText.text);
        // MonsterKill has reached no goal, so its collect button stays hidden.
        Assert.False(Object.FindObjectsOfType<AchievementListItemScript>().First(r => r.name == "MonsterKill").collectButton.gameObject.activeSelf);

        row.collectButton.SimulateClick();
        Engine.Step();
        Assert.Equal(ServerVarsModel.localDiamondRewardBase, PlayerModel.Instance.Diamonds);
        Assert.Equal(0, PlayerTabScript.Instance.achievementsCount.CurrentCount);
        // After collecting, the row moves on to the next goal and hides its button until that goal
        // is reached.
        Assert.Equal("Tap 100 times", row.nameText.text);
        Assert.False(row.collectButton.gameObject.activeSelf);
        // Collecting again straight away adds no diamonds, because the reached goal is used up.
        Achievements.Collect(AchievementType.TapCount);
        Assert.Equal(ServerVarsModel.localDiamondRewardBase, PlayerModel.Instance.Diamonds);
    }

    [Fact]
    public void GoalsAreCollectedInRisingOrderEachForMoreDiamondsAndStageProgressOnlyRises()
    {
        World.Start("PlayScene");
        Achievements.SetProgress(AchievementType.ReachStage, 60);
        // The lower value does not replace the higher one, so progress stays at 60.
        Achievements.SetProgress(AchievementType.ReachStage, 5);
        Assert.Equal(60, Achievements.GetAchievmentInfo(AchievementType.ReachStage).GetProgress());
        // Even though progress is 60, goals are offered one by one from the lowest, so 10 comes
        // first.
        Assert.Equal(10, Achievements.GetNextGoal(AchievementType.ReachStage));
        Achievements.Collect(AchievementType.ReachStage);
        Assert.Equal(50, Achievements.GetNextGoal(AchievementType.ReachStage));
        // Each later goal pays localDiamondRewardInc more than the one before.
        Assert.Equal(ServerVarsModel.localDiamondRewardBase + ServerVarsModel.localDiamondRewardInc, Achievements.GetNextReward(AchievementType.ReachStage));
        Achievements.Collect(AchievementType.ReachStage);
        Assert.Equal(-1, Achievements.GetNextGoal(AchievementType.ReachStage));
        // The diamonds are the sum of both rewards: base for the first goal, then base + inc for
        // the second.
        Assert.Equal(2 * ServerVarsModel.localDiamondRewardBase + ServerVarsModel.localDiamondRewardInc, PlayerModel.Instance.Diamonds);
        Assert.Equal(0, Achievements.GetCollectableCount());
    }

    [Fact]
    public void AnArtifactsInfoPanelShowsItsNameStoryBonusAndDamage()
    {
        World.Start("PlayScene");
        ArtifactInfoPanel panel = PanelModel.instance.CreateArtifactInfoPanel(ArtifactID.Sword);
        Assert.Equal("Old Sword", panel.title.text);
        Assert.Equal("Still sharp after a thousand years.\nx1.2 Tap Damage\n+50% Artifact Damage", panel.description.text);
    }
}
