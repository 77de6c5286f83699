using System;
using System.Collections.Generic;

/// <summary>
/// The clan requests to the game's server (ServerAPI), their answers kept in ClanModel: the
/// player's clan and its members, the chat messages (polled on ClanModel's timer), and the clan
/// panels to close together after a join. A reply that says the player is no longer in the clan
/// they asked about means they were kicked. Callbacks get their answer before the model's
/// listeners are told.
/// </summary>
public class ClanController : Singleton<ClanController>
{
    public Action<List<ClanMessage>> newMessagesReceivedDelegate;

    private List<PanelScript> clanPanelsToDestroy = new List<PanelScript>();
    private DateTime lastMembersFetch = DateTime.MinValue;
    private bool fetchingMessages;

    void Update()
    {
        ClanModel model = Singleton<ClanModel>.instance;
        if (model.myClan != null && !fetchingMessages && (model.forceClanChatMessagesCheck ||
            (GHTime.currentTimeUTC - model.lastTimeClanChatMessagesSynced).TotalSeconds >= model.secondsUntilNextClanChatMessagesSync))
        {
            model.forceClanChatMessagesCheck = false;
            ClanGetNewMessages(null);
        }
    }

    public void AddClanPanelsToDestroy(PanelScript panel)
    {
        clanPanelsToDestroy.Add(panel);
    }

    /// <summary>
    /// Panels already closed on their own are skipped.
    /// </summary>
    public void DestroyClanPanels()
    {
        foreach (PanelScript panel in clanPanelsToDestroy)
        {
            if (panel != null)
            {
                panel.DestroyPanel();
            }
        }
        clanPanelsToDestroy.Clear();
    }

    /// <summary>
    /// Creates a clan with the settings given (name, description, icon, privacy, stage
    /// requirement) and the player as its leader.
    /// </summary>
    public void ClanCreate(Clan settings, string password, Action<bool> onComplete)
    {
        ServerAPI.ClanCreate(settings.name, settings.description, settings.clanIconID, settings.isPrivateClan, password, settings.stageRequirement, MyMemberInfo(), delegate(ServerResponse response)
        {
            ClanReceived(response, new Clan(), onComplete, "CLAN_CREATE_ERROR_");
        });
    }

    /// <summary>
    /// The leader's new settings for the player's clan.
    /// </summary>
    public void ClanEdit(Clan settings, string password, Action<bool> onComplete)
    {
        Clan myClan = Singleton<ClanModel>.instance.myClan;
        ServerAPI.ClanEdit(settings.name, settings.description, settings.clanIconID, settings.isPrivateClan, password, settings.stageRequirement, delegate(ServerResponse response)
        {
            ClanReceived(response, myClan, onComplete, "CLAN_CREATE_ERROR_");
        });
    }

    public void ClanFind(string clanCode, Action<Clan> onComplete)
    {
        ServerAPI.ClanFind(clanCode, delegate(ServerResponse response)
        {
            ServerResponse clan = response.IsSuccess ? response.GetServerResponse("clan") : null;
            onComplete(clan != null ? ReadClan(new Clan(), clan) : null);
        });
    }

    /// <summary>
    /// The clans the player could join; none when the server cannot be reached.
    /// </summary>
    public void ClanSearch(Action<List<Clan>> onComplete)
    {
        ServerAPI.ClanSearch(Singleton<PlayerModel>.instance.GetMaxStageReached(), delegate(ServerResponse response)
        {
            onComplete(ReadClans(response));
        });
    }

    /// <summary>
    /// The clans by score, highest first.
    /// </summary>
    public void ClanGetLeaderboard(Action<List<Clan>> onComplete)
    {
        ServerAPI.ClanLeaderboard(delegate(ServerResponse response)
        {
            onComplete(ReadClans(response));
        });
    }

    /// <summary>
    /// On success the clan given becomes the player's clan, filled in from the server's answer;
    /// a refusal (password, stage requirement, full clan) is shown to the player.
    /// </summary>
    public void ClanJoin(string clanCode, Action<bool> onComplete, Clan clan, string password)
    {
        ServerAPI.ClanJoin(clanCode, password, MyMemberInfo(), delegate(ServerResponse response)
        {
            ClanReceived(response, clan ?? new Clan(), onComplete, "CLAN_JOIN_ERROR_");
        });
    }

    public void ClanLeave(Action<bool> onComplete)
    {
        ServerAPI.ClanLeave(delegate(ServerResponse response)
        {
            if (response.IsSuccess)
            {
                Singleton<ClanModel>.instance.ClearClanFully();
                Singleton<HUD>.instance.clanButtonScript.ShowClanMessagesNumber();
            }
            onComplete(response.IsSuccess);
        });
    }

    /// <summary>
    /// The player's clan members: the ones held while they are fresher than the server's cache
    /// time, unless forceRefresh; otherwise asked for again. onComplete runs on every path.
    /// </summary>
    public void ClanGetMyMembers(Action<Dictionary<string, ClanMember>> onComplete, bool forceRefresh)
    {
        ClanModel model = Singleton<ClanModel>.instance;
        Clan askedFor = model.myClan;
        if (askedFor == null)
        {
            onComplete(new Dictionary<string, ClanMember>());
            return;
        }
        if (!forceRefresh && (GHTime.currentTimeUTC - lastMembersFetch).TotalSeconds < ServerVarsModel.clanMemberListCacheExpiryTimeInSeconds)
        {
            onComplete(askedFor.clanMembers);
            return;
        }
        ServerAPI.ClanGetMyMembers(delegate(ServerResponse response)
        {
            if (response.IsSuccess && model.myClan == askedFor)
            {
                ReadMyClan(response, askedFor);
                onComplete(askedFor.clanMembers);
                model.SetMyClan(askedFor);
            }
            else
            {
                onComplete(askedFor.clanMembers);
                CheckKicked(response, askedFor);
            }
        });
    }

    /// <summary>
    /// Members of any clan by its code; none when it cannot be found.
    /// </summary>
    public void ClanGetMembersByCode(string clanCode, Action<Dictionary<string, ClanMember>> onComplete)
    {
        ServerAPI.ClanGetMembersByCode(clanCode, delegate(ServerResponse response)
        {
            onComplete(ReadMembers(response));
        });
    }

    /// <summary>
    /// Asks for the messages after the last one held and adds the unseen ones to ClanModel's cache,
    /// in id order, keeping the newest ServerVarsModel.clanMaxMessageStorage. Messages of others
    /// that arrive while the chat is closed count as new; a notice (a join, leave, kick, promotion
    /// or demotion) means the members held are out of date. New messages bring the polling back to
    /// its shortest wait; none make it wait longer.
    /// </summary>
    public void ClanGetNewMessages(Action<List<ClanMessage>> onComplete)
    {
        ClanModel model = Singleton<ClanModel>.instance;
        Clan askedFor = model.myClan;
        fetchingMessages = true;
        ServerAPI.ClanGetNewMessages(model.GetLastMessageID(), delegate(ServerResponse response)
        {
            fetchingMessages = false;
            List<ClanMessage> newMessages = new List<ClanMessage>();
            if (response.IsSuccess && askedFor != null && model.myClan == askedFor)
            {
                foreach (ServerResponse item in response.GetServerResponseList("messages") ?? new List<ServerResponse>())
                {
                    ClanMessage message = ReadMessage(item);
                    if (model.cachedClanMessageIDs.Add(message.id))
                    {
                        model.cachedClanMessages.Add(message);
                        newMessages.Add(message);
                        if (!message.isMe && !model.clanChatPanelOpen)
                            model.numberOfNewMessages++;
                        if (message.clanMessageType != ClanMessageType.Message)
                            model.clanMemberCacheInvalid = true;
                    }
                }
                while (model.cachedClanMessages.Count > ServerVarsModel.clanMaxMessageStorage)
                {
                    model.cachedClanMessageIDs.Remove(model.cachedClanMessages[0].id);
                    model.cachedClanMessages.RemoveAt(0);
                }
                model.lastMessageId = model.GetLastMessageID();
                if (newMessages.Count > 0)
                    model.ResetCheckClanChatMessagesTimer();
                else
                    model.UpdateSecondsUntilNextClanChatMessagesSync();
                Singleton<HUD>.instance.clanButtonScript.ShowClanMessagesNumber();
                if (newMessages.Count > 0 && newMessagesReceivedDelegate != null)
                    newMessagesReceivedDelegate(newMessages);
            }
            else
            {
                model.UpdateSecondsUntilNextClanChatMessagesSync();
                CheckKicked(response, askedFor);
            }
            if (onComplete != null)
                onComplete(newMessages);
        });
    }

    public void ClanPostMessage(string message, Action<bool> onComplete)
    {
        PostToChat(ServerAPI.ClanPostMessage, message, onComplete);
    }

    public void ClanSharePerk(PerkID perkID, Action<bool> onComplete)
    {
        PostToChat(ServerAPI.ClanSharePerk, perkID.ToString(), onComplete);
    }

    /// <summary>
    /// A sent message or shared perk is fetched back with the others, so it shows in the chat in
    /// the server's order.
    /// </summary>
    private void PostToChat(Action<string, Action<ServerResponse>, object> request, string text, Action<bool> onComplete)
    {
        Clan askedFor = Singleton<ClanModel>.instance.myClan;
        request(text, delegate(ServerResponse response)
        {
            onComplete(response.IsSuccess);
            if (response.IsSuccess)
                ClanGetNewMessages(null);
            else
                CheckKicked(response, askedFor);
        }, null);
    }

    public void ClanKickMember(string playerID, Action<bool> onComplete)
    {
        ManageMember(ServerAPI.ClanKickMember, playerID, onComplete);
    }

    public void ClanPromoteMember(string playerID, Action<bool> onComplete)
    {
        ManageMember(ServerAPI.ClanPromoteMember, playerID, onComplete);
    }

    public void ClanDemoteMember(string playerID, Action<bool> onComplete)
    {
        ManageMember(ServerAPI.ClanDemoteMember, playerID, onComplete);
    }

    /// <summary>
    /// After a kick, promotion or demotion the members and the chat (which tells of it) are fetched again.
    /// </summary>
    private void ManageMember(Action<string, Action<ServerResponse>, object> request, string playerID, Action<bool> onComplete)
    {
        request(playerID, delegate(ServerResponse response)
        {
            onComplete(response.IsSuccess);
            if (response.IsSuccess)
            {
                Singleton<ClanModel>.instance.clanMemberCacheInvalid = true;
                ClanGetMyMembers(delegate(Dictionary<string, ClanMember> members) { }, true);
                ClanGetNewMessages(null);
            }
        }, null);
    }

    /// <summary>
    /// Dresses the sprite in the member's looks; the state handler goes on driving it.
    /// </summary>
    public void LoadClanMemberCustomization(ClanMember member, PlayerLWFSprite playerSprite, DungeonPlayerAnimationStateHandler stateHandler)
    {
        stateHandler.sprite = playerSprite;
        foreach (KeyValuePair<EquipmentCategory, EquipmentID> look in member.equipment)
        {
            if (look.Key != EquipmentCategory.None)
                playerSprite.SetEquipment(look.Key, look.Value);
        }
    }

    /// <summary>
    /// The player's own member entry takes the looks and avatar worn now.
    /// </summary>
    public void UpdateClanMemberCustomization()
    {
        ClanMember me = Singleton<ClanModel>.instance.player;
        if (me == null)
            return;
        foreach (KeyValuePair<EquipmentCategory, EquipmentID> look in Singleton<EquipmentModel>.instance.GetEquippedLooks())
            me.equipment[look.Key] = look.Value;
        me.avatarID = Singleton<AvatarModel>.instance.currentAvatar;
    }

    /// <summary>
    /// What the player shows the clan: name, stage, avatar, pet and looks.
    /// </summary>
    private static Dictionary<string, object> MyMemberInfo()
    {
        List<object> equipment = new List<object>();
        foreach (KeyValuePair<EquipmentCategory, EquipmentID> look in Singleton<EquipmentModel>.instance.GetEquippedLooks())
            equipment.Add(new Dictionary<string, object> { { "EquipmentCategory", look.Key.ToString() }, { "LookID", look.Value.ToString() } });
        PetModel pets = Singleton<PetModel>.instance;
        Dictionary<string, object> member = new Dictionary<string, object>();
        member["name"] = Singleton<AccountModel>.instance.displayName;
        member["stage"] = Singleton<StageLogicController>.instance.currentStage;
        member["max_stage"] = Singleton<PlayerModel>.instance.GetMaxStageReached();
        member["current_avatar"] = Singleton<AvatarModel>.instance.currentAvatar.ToString();
        member["highest_pet_id"] = (pets.StartedGivingPets() ? pets.currentPet : PetID.Invalid).ToString();
        member["equipment"] = equipment;
        return member;
    }

    /// <summary>
    /// A create, edit or join answer: on success the clan is the player's; a refusal is shown with
    /// the text for its error code.
    /// </summary>
    private void ClanReceived(ServerResponse response, Clan clan, Action<bool> onComplete, string errorPrefix)
    {
        if (!response.IsSuccess)
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", errorPrefix + response.ErrorCode);
            onComplete(false);
            return;
        }
        ReadMyClan(response, clan);
        Singleton<ClanModel>.instance.forceClanChatMessagesCheck = true;
        onComplete(true);
        Singleton<ClanModel>.instance.SetMyClan(clan);
    }

    /// <summary>
    /// The player's clan from an answer that also names the player's code on the server.
    /// </summary>
    private void ReadMyClan(ServerResponse response, Clan clan)
    {
        Singleton<AccountModel>.instance.supportCode = response.GetString("player_code", Singleton<AccountModel>.instance.supportCode);
        ReadClan(clan, response.GetServerResponse("clan"));
        lastMembersFetch = GHTime.currentTimeUTC;
        Singleton<ClanModel>.instance.clanMemberCacheInvalid = false;
    }

    private void CheckKicked(ServerResponse response, Clan askedFor)
    {
        if (response.ErrorCode == "not_in_clan" && askedFor != null && Singleton<ClanModel>.instance.myClan == askedFor)
        {
            Singleton<ClanModel>.instance.ClearClanFully(true);
            Singleton<HUD>.instance.clanButtonScript.ShowClanMessagesNumber();
        }
    }

    private static List<Clan> ReadClans(ServerResponse response)
    {
        List<Clan> clans = new List<Clan>();
        foreach (ServerResponse item in response.GetServerResponseList("clans") ?? new List<ServerResponse>())
            clans.Add(ReadClan(new Clan(), item));
        return clans;
    }

    private static Clan ReadClan(Clan clan, ServerResponse data)
    {
        clan.clanID = data.GetString("clan_code", null);
        clan.name = data.GetString("name", string.Empty);
        clan.description = data.GetString("description", string.Empty);
        clan.leaderName = data.GetString("leader_name", string.Empty);
        clan.countryCode = data.GetString("country_code", string.Empty);
        clan.clanIconID = data.GetValueOrDefault("clan_icon", ClanIconID.ClanIcon1);
        clan.isPrivateClan = data.GetValueOrDefault("private", false);
        clan.stageRequirement = data.GetValueOrDefault("stage_requirement", 0);
        clan.score = data.GetValueOrDefault("score", 0f);
        clan.SetMembers(ReadMembers(data));
        return clan;
    }

    private static Dictionary<string, ClanMember> ReadMembers(ServerResponse data)
    {
        Dictionary<string, ClanMember> members = new Dictionary<string, ClanMember>();
        foreach (ServerResponse item in data.GetServerResponseList("members") ?? new List<ServerResponse>())
        {
            ClanMember member = new ClanMember(item);
            members[member.playerID] = member;
        }
        return members;
    }

    /// <summary>
    /// The time is kept as UTC text without a zone, so the chat reads it back as UTC.
    /// </summary>
    private static ClanMessage ReadMessage(ServerResponse data)
    {
        ClanMessage message = new ClanMessage();
        message.id = data.GetValueOrDefault("id", 0L);
        message.clanMessageType = data.GetValueOrDefault("type", ClanMessageType.SystemMessage);
        message.message = data.GetString("message", string.Empty);
        message.memberPlayerId = data.GetString("player_code", string.Empty);
        message.memberName = data.GetString("name", string.Empty);
        message.role = data.GetValueOrDefault("role", ClanRole.Member);
        message.avatarID = data.GetValueOrDefault("current_avatar", AvatarID.Avatar1);
        message.timeStamp = data.GetValueOrDefault("time", GHTime.currentTimeUTC).ToString("s");
        message.isMe = message.memberPlayerId == Singleton<AccountModel>.instance.supportCode;
        // A shared perk's message names the perk.
        if (message.clanMessageType == ClanMessageType.MakeItRain)
            message.perkID = GHTool.GetEnum<PerkID>(message.message);
        return message;
    }
}
