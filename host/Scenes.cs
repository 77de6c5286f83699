// The scenes as the engine would load them: "LoadingScene" holds the LoadingScene object;
// "PlayScene" holds the root objects that nothing else in the game creates.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    // Awake runs in this order: the crypto key first (saves use it), then the camera, the clock and the models
    // whose Awake others read (server vars, strings), the UI after them, GameController (whose Start loads the game) last.
    // The queues are found through InstanceController; every other root is a Singleton that nothing else creates.
    public static readonly Type[] PlaySceneRoots =
    {
        typeof(CryptoController), typeof(MainCamera), typeof(GHTime), typeof(SaveModel), typeof(GameModel),
        typeof(ServerVarsModel), typeof(LocalizationModel), typeof(AudioController), typeof(AssetBundleModel),
        typeof(AssetBundleController), typeof(AccountModel), typeof(AnalyticsModel), typeof(AdjustController),
        typeof(AdsModel), typeof(ZendeskController), typeof(LocalNotificationController), typeof(IAPModel),
        typeof(OptionsController), typeof(PlayerModel), typeof(StageLogicController), typeof(MonsterModel),
        typeof(BonusModel), typeof(PerkModel), typeof(SkillTreeModel), typeof(PrestigeModel), typeof(HelperModel),
        typeof(HelperWeaponController), typeof(ActiveSkillModel), typeof(EquipmentModel), typeof(EquipmentController),
        typeof(PetModel), typeof(PetController), typeof(AvatarModel), typeof(AvatarController), typeof(AchievementModel),
        typeof(DailyRewardModel), typeof(FairyController), typeof(ShopModel), typeof(TournamentModel), typeof(ClanModel),
        typeof(ClanController), typeof(ClanDungeonModel), typeof(ClanShipController), typeof(TutorialModel),
        typeof(InactiveGameplayModel), typeof(NotificationModel), typeof(BackgroundModel), typeof(BackgroundController),
        typeof(GlobinController), typeof(QTEController), typeof(RewardAnimationController), typeof(PanelModel),
        typeof(TouchManager), typeof(TouchController), typeof(PlayerController), typeof(HUD), typeof(RelicsQueue),
        typeof(EquipmentQueue), typeof(CoinsQueue), typeof(FadingTextQueue), typeof(TapPsQueue), typeof(StatsDisplayScript), typeof(MenuBar), typeof(PlayerTabScript), typeof(PrestigeListItem),
        typeof(HelperTabScript), typeof(LoadingController), typeof(GameController),
    };

    public static void Start(string dataPath, string scene)
    {
        Engine.Reset(dataPath);
        Phone.Install();
        GameServer.Register();
        AssetBundleServer.Register();
        Engine.RegisterScene("LoadingScene", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
        Engine.RegisterScene("PlayScene", BuildPlayScene);
        SceneManager.LoadScene(scene);
    }

    /// <summary>Every root is made inactive first, then all turn active together and wake in order, as in Unity.</summary>
    public static void BuildPlayScene()
    {
        var roots = new GameObject[PlaySceneRoots.Length];
        for (int i = 0; i < roots.Length; i++)
        {
            roots[i] = new GameObject(PlaySceneRoots[i].Name);
            roots[i].SetActive(false);
            roots[i].AddComponent(PlaySceneRoots[i]);
        }
        // The tab bar's panel covers the bottom quarter of the screen, on the HUD layer: touches there stay off the world.
        GameObject bar = roots[Array.IndexOf(PlaySceneRoots, typeof(MenuBar))];
        bar.layer = LayerMask.NameToLayer("HUD");
        var panel = bar.AddComponent<BoxCollider>();
        panel.center = new Vector3(0f, -7.2f, 0f);
        panel.size = new Vector3(10.8f, 4.8f, 1f);
        // Its tabs' panels, in Tab order: the sword master tab (with its prestige row), the heroes tab, the equipment list.
        GameObject playerTab = roots[Array.IndexOf(PlaySceneRoots, typeof(PlayerTabScript))];
        roots[Array.IndexOf(PlaySceneRoots, typeof(PrestigeListItem))].transform.SetParent(playerTab.transform, false);
        bar.GetComponent<MenuBar>().tabPanels = new[] { playerTab, roots[Array.IndexOf(PlaySceneRoots, typeof(HelperTabScript))],
            roots[Array.IndexOf(PlaySceneRoots, typeof(EquipmentController))].GetComponent<EquipmentController>().scrollList.gameObject };
        // The HUD's active skill buttons, one a skill, under its activeSkillButtonsGO.
        Transform skillButtons = roots[Array.IndexOf(PlaySceneRoots, typeof(HUD))].GetComponent<HUD>().activeSkillButtonsGO.transform;
        foreach (var skill in new[] { ActiveSkillID.BurstDamage, ActiveSkillID.TapBoost, ActiveSkillID.CritBoost, ActiveSkillID.HelperBoost, ActiveSkillID.HandOfMidas, ActiveSkillID.ShadowClone })
        {
            var button = new GameObject(skill.ToString());
            button.transform.SetParent(skillButtons, false);
            button.AddComponent<ActiveSkillButton>().activeSkillID = skill;
        }
        // The player's swipe area covers the screen (touches on the HUD stay off the world).
        var swipeArea = roots[Array.IndexOf(PlaySceneRoots, typeof(PlayerController))].GetComponent<PlayerController>().swipingController.gameObject.AddComponent<BoxCollider>();
        swipeArea.size = new Vector3(10.8f, 19.2f, 1f);
        Engine.WakeScene(roots);
    }
}
