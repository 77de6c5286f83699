/*
 * Drives clans through the HUD's clan button and the clan panels as the player, while other
 * players act through GameServer.Call under their own device names. Start opens the play scene,
 * shows the clan button and grants diamonds. Click, Keyboard, Poll and JoinAsMe each advance
 * engine time, so server replies and new panels are in place before the next Find. ChatLines and
 * MemberRows read what the panels show. The last test quits, resets GameServer and starts again on
 * the same data folder to check what the server kept.
 */
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Clans through the HUD's clan button and the clan panels; a second player is another device on the server stand-in.
[Collection("engine")]
public class ClanTests
{
    /// <summary>
    /// Device names under which the two other players call the server.
    /// </summary>
    const string Ada = "ada-device", Bo = "bo-device";

    /// <summary>
    /// Returns the data folder, so a later Start(data: ...) restarts on the same save.
    /// </summary>
    static string Start(int diamonds = 0, string data = null)
    {
        data = World.Start("PlayScene", data, 3f);
        HUD.Instance.clanButton.gameObject.SetActive(true); // shown once the clan tutorial is done
        PlayerModel.Instance.AddDiamonds(diamonds, DiamondTransactionType.Server);
        return data;
    }
    static T Find<T>() where T : Component { return Object.FindObjectOfType<T>(); }
    static void Click(tk2dUIItem item) { item.SimulateClick(); Engine.RunSeconds(0.2f); }
    /// <summary>
    /// Opens the keyboard with the chat button, types the text and lets the send settle; an empty
    /// text is how a test sends nothing.
    /// </summary>
    static void Keyboard(string text) { Click(Find<ClanChatPanel>().clanChatButton); Engine.TypeOnKeyboard(text); Engine.RunSeconds(0.2f); }
    /// <summary>
    /// Forces the chat check instead of waiting for the regular poll.
    /// </summary>
    static void Poll() { ClanModel.Instance.forceClanChatMessagesCheck = true; Engine.RunSeconds(0.2f); }

    static JsonElement Server(string device, string endpoint, string json = "{}")
    {
        JsonElement reply = JsonDocument.Parse(GameServer.Call(device, endpoint, json)).RootElement;
        return reply.GetProperty("success").GetBoolean() ? reply.GetProperty("data") : reply;
    }
    static string Member(string name, int stage) { return "{\"name\":\"" + name + "\",\"max_stage\":" + stage + "}"; }
    /// <summary>
    /// A non-empty password makes the clan private; its leader is named after the clan plus "
    /// Leader", at stage 50. Returns the clan code from the reply.
    /// </summary>
    static string NewClan(string device, string name, int requirement = 0, string password = "")
    {
        return Server(device, "clan_create", "{\"name\":\"" + name + "\",\"stage_requirement\":" + requirement + ",\"private\":" + (password != "" ? "true" : "false")
            + ",\"password\":\"" + password + "\",\"member\":" + Member(name + " Leader", 50) + "}").GetProperty("clan").GetProperty("clan_code").GetString();
    }
    static void Join(string device, string name, string code) { Server(device, "clan_join", "{\"clan_code\":\"" + code + "\",\"member\":" + Member(name, 50) + "}"); }

    /// <summary>
    /// Creates the clan through the UI: main panel, create panel, name, yes. Every test that calls
    /// it first grants ServerVarsModel.createClanCost diamonds.
    /// </summary>
    static void CreateClan(string name)
    {
        Click(HUD.Instance.clanButton);
        Click(Find<ClanMainPanelScript>().clanCreateButton);
        Find<ClanCreatePanel>().nameInput.Text = name;
        Click(Find<ClanCreatePanel>().yesButton);
    }
    static string[] ChatLines()
    {
        // In the container's child order, a row reads "name: text" when its chat part is active
        // and the system text otherwise.
        return Find<ClanChatPanel>().messageContainer.GetComponentsInChildren<ClanMessageListItem>()
            .Select(m => m.chatMsgGO.activeSelf ? m.memberNameText.text + ": " + m.chatMsgText.text : m.sysMsgText.text).ToArray();
    }
    // The member list opened from the chat: "name role" rows.
    static string[] MemberRows()
    {
        // Closes a member list that is already open, so the click opens a fresh one with current
        // rows.
        if (Find<ClanMemberListPanelScript>() is ClanMemberListPanelScript open) { open.BigCloseButtonHandler(); Engine.Step(); }
        Click(Find<ClanChatPanel>().clanMemberButton);
        // Role text is cut at its first '<', and rows beginning with "Sword", the player's name,
        // sort first.
        return Find<ClanMemberListPanelScript>().GetComponentsInChildren<ClanMemberListItemScript>().Select(i => i.nameText.text + " " + i.roleText.text.Split('<')[0]).OrderBy(r => r.StartsWith("Sword") ? 0 : 1).ToArray();   // equal scores: the list's order between them is not fixed
    }
    /// <summary>
    /// Null means the join callback had not run within 0.2 seconds; otherwise it holds the join
    /// result.
    /// </summary>
    static bool? JoinAsMe(string code, string password = "")
    {
        bool? joined = null;
        ClanController.Instance.ClanFind(code, clan => ClanController.Instance.ClanJoin(code, ok => joined = ok, clan, password));
        Engine.RunSeconds(0.2f);
        return joined;
    }
    /// <summary>
    /// Returns an empty string when the reply has no error_code, which is how a successful reply
    /// reads.
    /// </summary>
    static string Error(JsonElement reply) { return reply.TryGetProperty("error_code", out var e) ? e.GetString() : ""; }

    [Fact]
    public void ClanButtonOpensTheMainPanelThenCreatingMakesTheLeaderAndItOpensTheChat()
    {
        // Exactly the creation cost, so 0 diamonds afterwards shows it was charged.
        Start(diamonds: ServerVarsModel.createClanCost);
        Click(HUD.Instance.clanButton);
        Assert.NotNull(Find<ClanMainPanelScript>());
        Find<ClanMainPanelScript>().BigCloseButtonHandler();
        CreateClan("Blades");
        Assert.Equal("Blades", ClanModel.Instance.myClan.name);
        Assert.Equal(ClanRole.Leader, ClanModel.Instance.player.clanRole);
        Assert.Equal(0, PlayerModel.Instance.Diamonds);
        Assert.Equal(new[] { "Sword Master joined the clan." }, ChatLines());
        Find<ClanChatPanel>().BigCloseButtonHandler();
        Engine.Step();
        // With a clan, the clan button opens the chat and not the main panel.
        Click(HUD.Instance.clanButton);
        Assert.NotNull(Find<ClanChatPanel>());
        Assert.Null(Find<ClanMainPanelScript>());
    }

    [Fact]
    public void SearchFindJoinThenTwoMessagesShowInOrderAndAnEmptyOneIsNotSent()
    {
        Start();
        string code = NewClan(Ada, "Owls");
        Click(HUD.Instance.clanButton);
        Click(Find<ClanMainPanelScript>().clanSearchButton);
        Assert.Equal("Owls", Find<ClanSearchListItem>().clanNameText.text);
        Click(Find<ClanSearchPanel>().clanCodeButton);
        // Typed in lower case, while the info panel shows the code as the server gave it, so the
        // lookup ignores case.
        Find<ClanFindPanel>().clanCodeInput.Text = code.ToLowerInvariant();
        Click(Find<ClanFindPanel>().yesButton);
        Assert.Equal(code, Find<ClanInfoPanel>().clanCodeText.text);
        Click(Find<ClanInfoPanel>().joinButton);
        // Joining asks for a name; No keeps the default, Sword Master.
        Click(Find<AlertPanelScript>().noButton); // keep the default name
        Assert.Null(Find<ClanInfoPanel>());
        Keyboard("hello");
        Keyboard("");
        Keyboard("again");
        // Join lines come first in join order, then the two messages; the empty send adds no line.
        Assert.Equal(new[] { "Owls Leader joined the clan.", "Sword Master joined the clan.", "Sword Master: hello", "Sword Master: again" }, ChatLines());
        Assert.Equal(ClanRole.Member, ClanModel.Instance.player.clanRole);
    }

    [Fact]
    public void LeaderPromotesDemotesAndKicksShownInMembersAndChatThenLeaves()
    {
        Start(diamonds: ServerVarsModel.createClanCost);
        CreateClan("Blades");
        Join(Ada, "Ada", ClanModel.Instance.myClan.clanID);
        Poll();
        Assert.Equal(new[] { "Sword Master Leader", "Ada Member" }, MemberRows());
        // Ranks put Ada first and the leader second, the reverse of the sorted rows above.
        Assert.Equal(new[] { "Ada 1", "Sword Master 2" }, Find<ClanMemberListPanelScript>().GetComponentsInChildren<ClanMemberListItemScript>().Select(i => i.nameText.text + " " + i.rankText.text));
        // Each round opens Ada's info panel from her row, presses one button, confirms the alert
        // that only the kick raises, and rereads the member list.
        foreach (var (button, after) in new[] { ("promote", "Ada Elder"), ("demote", "Ada Member"), ("kick", null) })
        {
            Click(Find<ClanMemberListPanelScript>().GetComponentsInChildren<ClanMemberListItemScript>().First(i => i.nameText.text == "Ada").infoButton);
            ClanMemberInfoPanel info = Find<ClanMemberInfoPanel>();
            Click(button == "promote" ? info.promoteButton : button == "demote" ? info.demoteButton : info.kickButton);
            if (button == "kick") Click(Find<AlertPanelScript>().yesButton);
            Engine.RunSeconds(0.5f);
            Assert.Equal(after == null ? new[] { "Sword Master Leader" } : new[] { "Sword Master Leader", after }, MemberRows());
        }
        // Skip(1) drops the leader's own join line.
        Assert.Equal(new[] { "Ada joined the clan.", "Ada was promoted.", "Ada was demoted.", "Ada was kicked from the clan." }, ChatLines().Skip(1));
        // Leaving clears myClan and closes the chat; the clan button then opens the main panel
        // again.
        Click(Find<ClanMemberListPanelScript>().leaveClanButton);
        Click(Find<AlertPanelScript>().yesButton);
        Engine.RunSeconds(0.5f);
        Assert.Null(ClanModel.Instance.myClan);
        Assert.Null(Find<ClanChatPanel>());
        Click(HUD.Instance.clanButton);
        Assert.NotNull(Find<ClanMainPanelScript>());
    }

    [Fact]
    public void OnlyAHigherRoleManagesAMemberAndTheLeaderPassesLeadershipByPromotingACoLeader()
    {
        Start();
        string code = NewClan(Ada, "Owls");
        Join(Bo, "Bo", code);
        Assert.True(JoinAsMe(code));
        string me = AccountModel.Instance.supportCode, bo = ClanModel.Instance.myClan.clanMembers.Values.First(m => m.playerName == "Bo").playerID;
        bool? done = null;
        // The player joined as a plain member, so kicking Bo is refused.
        ClanController.Instance.ClanKickMember(bo, ok => done = ok);
        Engine.RunSeconds(0.2f);
        Assert.False(done);
        // Bo, also a member, may not promote the player.
        Assert.Equal("not_allowed", Error(Server(Bo, "clan_promote", "{\"player_code\":\"" + me + "\"}")));
        Server(Ada, "clan_promote", "{\"player_code\":\"" + me + "\"}");
        // The first demote of Bo is accepted and the second refused; after Ada's promote the
        // player's kick of Bo succeeds.
        Server(Ada, "clan_demote", "{\"player_code\":\"" + bo + "\"}");
        Assert.Equal("not_allowed", Error(Server(Ada, "clan_demote", "{\"player_code\":\"" + bo + "\"}")));
        ClanController.Instance.ClanKickMember(bo, ok => done = ok);
        Engine.RunSeconds(0.2f);
        Assert.True(done);
        // Two more promotes take the player to the top, and Ada, who was leader, ends as CoLeader.
        Server(Ada, "clan_promote", "{\"player_code\":\"" + me + "\"}");
        Server(Ada, "clan_promote", "{\"player_code\":\"" + me + "\"}");
        // The forced flag refetches the members, so the roles read come from the server.
        ClanController.Instance.ClanGetMyMembers(m => { }, true);
        Engine.RunSeconds(0.2f);
        Assert.Equal(new[] { "Owls Leader CoLeader", "Sword Master Leader" }, ClanModel.Instance.myClan.clanMembers.Values.Select(m => m.playerName + " " + m.clanRole).OrderBy(x => x));
    }

    [Fact]
    public void OthersMessagesCountAsNewInOrderUntilTheChatOpens()
    {
        Start(diamonds: ServerVarsModel.createClanCost);
        CreateClan("Blades");
        Join(Ada, "Ada", ClanModel.Instance.myClan.clanID);
        // The chat is closed, so the messages that follow count as new.
        Find<ClanChatPanel>().BigCloseButtonHandler();
        Engine.Step();
        Server(Ada, "clan_post_message", "{\"message\":\"one\"}");
        Server(Ada, "clan_post_message", "{\"message\":\"two\"}");
        Poll();
        // Three: Ada's join line and her two messages.
        Assert.Equal(3, ClanModel.Instance.numberOfNewMessages);
        Assert.Equal("3", HUD.Instance.clanMessagesNumber.text);
        Assert.True(HUD.Instance.clanMessagesNumber.gameObject.activeSelf);
        Click(HUD.Instance.clanButton);
        Assert.Equal(0, ClanModel.Instance.numberOfNewMessages);
        Assert.False(HUD.Instance.clanMessagesNumber.gameObject.activeSelf);
        Assert.Equal(new[] { "Sword Master joined the clan.", "Ada joined the clan.", "Ada: one", "Ada: two" }, ChatLines());
        Assert.All(Find<ClanChatPanel>().messageContainer.GetComponentsInChildren<ClanMessageListItem>().Where(m => m.chatMsgGO.activeSelf),
            m => Assert.Equal((0f, 0f), (m.chatMsgGO.transform.localPosition.y, m.chatMsgGO.transform.localPosition.z)));   // the board moves sideways only
        // Exactly one child of the container lacks a ClanMessageListItem, and it sits at index 1.
        Assert.Equal(1, Find<ClanChatPanel>().messageContainer.transform.Cast<Transform>().ToList()
            .FindIndex(t => t.GetComponent<ClanMessageListItem>() == null));
        // The player's own message adds nothing to the new count.
        Keyboard("mine");
        Assert.Equal(0, ClanModel.Instance.numberOfNewMessages);
    }

    [Fact]
    public void JoiningNeedsTheStageRequirementAndSearchListsOnlyClansWithinIt()
    {
        Start();
        string high = NewClan(Ada, "Peak", requirement: 10);
        NewClan(Bo, "Vault", password: "key");
        Click(HUD.Instance.clanButton);
        Click(Find<ClanMainPanelScript>().clanSearchButton);
        // Peak needs stage 10, so it is left out, while the private Vault is listed.
        Assert.Equal(new[] { "Vault" }, Object.FindObjectsOfType<ClanSearchListItem>().Select(i => i.clanNameText.text));
        Click(Find<ClanSearchPanel>().clanCodeButton);
        Find<ClanFindPanel>().clanCodeInput.Text = high;
        Click(Find<ClanFindPanel>().yesButton);
        // The info panel still offers the join button as "OK"; the join itself is refused.
        Assert.Equal("OK", Find<ClanInfoPanel>().joinButtonText.text);
        Assert.False(JoinAsMe(high));
        // Stage 9 is refused and stage 10 accepted, so a stage equal to the requirement is enough.
        Assert.Equal("stage_requirement", Error(Server("low-device", "clan_join", "{\"clan_code\":\"" + high + "\",\"member\":" + Member("Lo", 9) + "}")));
        Assert.Equal("", Error(Server("high-device", "clan_join", "{\"clan_code\":\"" + high + "\",\"member\":" + Member("Hi", 10) + "}")));
    }

    [Fact]
    public void AClanOfManyEqualScoresListsEveryMemberAndItsJoinButtonFollowsTheServersMaximumSize()
    {
        Start();
        string code = NewClan(Ada, "Owls");
        // Twenty joins plus the leader make 21 members.
        for (int i = 0; i < 20; i++) Join("dev" + i, "M" + i, code);
        int max = ServerVarsModel.clanMaxMembers;
        try
        {
            // The maximum is set to exactly the current 21; finally restores the shared static so
            // later tests see the usual value.
            ServerVarsModel.clanMaxMembers = 21;
            Click(HUD.Instance.clanButton);
            Click(Find<ClanMainPanelScript>().clanSearchButton);
            Click(Find<ClanSearchListItem>().button);
            Assert.Equal("21/21 Members", Find<ClanInfoPanel>().clanMemberCountText.text);
            Assert.Equal("OK", Find<ClanInfoPanel>().joinButtonText.text);
        }
        finally { ServerVarsModel.clanMaxMembers = max; }
        // With the maximum restored the player's join succeeds, and all 22 members are listed.
        Assert.True(JoinAsMe(code));
        Click(HUD.Instance.clanButton);
        Assert.Equal(22, MemberRows().Length);
    }

    [Fact]
    public void APrivateClanIsJoinedWithThePasswordTypedInItsPasswordPanelAndAWrongOneIsRefused()
    {
        Start();
        NewClan(Bo, "Vault", password: "key");
        Click(HUD.Instance.clanButton);
        Click(Find<ClanMainPanelScript>().clanSearchButton);
        Click(Find<ClanSearchListItem>().button);
        Click(Find<ClanInfoPanel>().joinButton);
        Click(Find<AlertPanelScript>().noButton); // keep the default name
        // Found by the name Unity gives a clone of the ClanPasswordPanel prefab; its input field
        // is found by path under it.
        PanelScript panel = Object.FindObjectsOfType<PanelScript>().Single(p => p.name == "ClanPasswordPanel(Clone)");
        var input = panel.transform.Find("Panel/MainContent/CodeInputField/UIBox/InputField").GetComponent<UnityEngine.UI.InputField>();
        Assert.True(input.isFocused);
        input.text = "nope";
        Click(panel.yesButton);
        // A wrong password raises this alert and leaves the player with no clan; yes closes the
        // alert while the password panel stays open for the second try.
        Assert.Equal("Wrong password.", Find<AlertPanelScript>().description.text);
        Assert.Null(ClanModel.Instance.myClan);
        Click(Find<AlertPanelScript>().yesButton);
        input.text = "key";
        Click(panel.yesButton);
        Assert.Equal("Vault", ClanModel.Instance.myClan.name);
        Assert.Null(Find<ClanInfoPanel>());
        Assert.NotNull(Find<ClanChatPanel>());
    }

    [Fact]
    public void TheClanShipTakesEachBackgroundsColourAlsoWhenParkedAfterLeaving()
    {
        Start(diamonds: ServerVarsModel.createClanCost);
        CreateClan("Blades");
        Engine.RunSeconds(3f);
        ClanShipScript ship = Find<ClanShipScript>();
        BackgroundController.Instance.LoadAndCreateBackground(BackgroundType.ArcaneFields);
        Engine.Step(2);
        // The ship's texture follows the background: purple for ArcaneFields.
        Assert.Equal("ClanShip_sheet_purple", ship.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture.name);
        ClanController.Instance.ClanLeave(ok => { });
        Engine.RunSeconds(ship.sailTime + 1f);   // it sails off when the clan is left, before its next attack
        Assert.False(ship.gameObject.activeSelf);
        BackgroundController.Instance.LoadAndCreateBackground(BackgroundType.FlamingCavern);
        Engine.Step(2);
        // includeInactive true, because the ship is inactive by now; red follows FlamingCavern.
        Assert.Equal("ClanShip_sheet_red", ship.GetComponentInChildren<MeshRenderer>(true).sharedMaterial.mainTexture.name);
    }

    // A restart is a new process, whose server stand-in has only what it kept in the data folder.
    [Fact]
    public void AfterARestartTheServerStillHasTheClanItsChatTheTournamentJoinedAndTheDailyRewardsDay()
    {
        string data = Start();
        // Collects the first day's reward, then moves server time to one minute past the next
        // midnight, so the next collect counts as day two.
        ServerAPI.CollectDailyReward(null);
        Engine.RunSeconds(0.5f);
        GameServer.AdvanceTime(GameServer.Now.Date.AddDays(1).AddMinutes(1) - GameServer.Now);
        Assert.True(JoinAsMe(NewClan(Ada, "Owls")));
        Server(Ada, "clan_post_message", "{\"message\":\"welcome\"}");
        ServerAPI.TournamentJoin(1, null);
        Engine.RunSeconds(0.5f);
        Engine.Quit();
        Engine.Step();

        // Reset clears what GameServer holds in memory before the second start.
        GameServer.Reset();
        Start(data: data);
        Poll();
        // No Kicked alert, so the restarted server still counts the player as a member.
        Assert.DoesNotContain(Object.FindObjectsOfType<AlertPanelScript>(), a => a.title.text == "Kicked");
        Click(HUD.Instance.clanButton);
        Assert.Equal(new[] { "Owls Leader joined the clan.", "Sword Master joined the clan.", "Owls Leader: welcome" }, ChatLines());
        Assert.Equal(new[] { "Sword Master Member", "Owls Leader Leader" }, MemberRows());
        ServerResponse board = null, reward = null;
        ServerAPI.TournamentLeaderboard(r => board = r);
        ServerAPI.CollectDailyReward(r => reward = r);
        Engine.RunSeconds(0.5f);
        // The player joined the tournament in the first run and is its only entrant's rank 1.
        Assert.Equal(1, board.GetServerResponse("player_self").GetValueOrDefault("rank", 0));
        Assert.Equal(2, reward.GetValueOrDefault("num_days", 0));
    }
}
