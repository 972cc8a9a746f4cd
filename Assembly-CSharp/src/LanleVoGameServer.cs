using System;
using System.Collections.Generic;
using PlayerIOClient;
using LanleVo.Simulation;

/// <summary>
/// The server side of one game: the server's Game and its GameProcessingServer, the client requests
/// through ServerReqReceiveFactory, the game hooks the server needs, and what goes back to the players
/// (player actions buffered into one message while buffering). ConnectionStandalone runs one in process;
/// a room runs one the same way, handing it what its players send and delivering what it sends.
/// </summary>
public class LanleVoGameServer : ServerMessageDaemon
{
    const string PlayerTable = "PlayerObjects";
    const string InviteTable = "GameInvites";

    readonly Action<string, Message> _sendToPlayer;
    readonly Action<string, string> _disconnectPlayer;

    readonly List<LanleVoPlayer> _players = new List<LanleVoPlayer>();
    readonly Dictionary<string, PlayerDescription> _playerDescriptions = new Dictionary<string, PlayerDescription>();

    readonly List<PlayerAction> _bufferedPlayerActions = new List<PlayerAction>();
    int _playerActionBuffering;
    int _actionMsgID;

    public LanleVoGameServer(Game game, MapDescMode mapDescMode, Action<string, Message> sendToPlayer, Action<string, string> disconnectPlayer)
    {
        Game = game;
        MapDescMode = mapDescMode;
        Random = new Random(game.RandomSeed);

        _sendToPlayer = sendToPlayer;
        _disconnectPlayer = disconnectPlayer;

        game.AddHasAccessToRecipe(HasAccessToRecipe);
        game.AddOnFillResourcesFromPrinceDesc(FillResourcesFromPrinceDesc);
        game.AddOnPrinceKickedHandler(OnPrinceKicked);
        game.AddGoldenGoodDropHandler(OnGoldenGoodDrop);
        game.AddGoalRewardedHandler(OnGoalRewarded);
        game.AddGameInviteHandler((princeID, name, index) => Invite(princeID, "DisplayName", name, name, index));
        game.AddGameInviteByEmailHandler((princeID, email, index) => Invite(princeID, "Email", email, "A Friend", index));
        game.AddCancelGameInviteHandler(OnCancelGameInvite);

        GameProcessing = new GameProcessingServer(this, game);
    }

    public Game Game { get; private set; }
    public GameProcessingServer GameProcessing { get; private set; }

    /// <summary> True once the cycles owed since the game was last run have been processed. </summary>
    public bool IsReady { get; private set; }

    public MapDescMode MapDescMode { get; private set; }
    // An observer server lets in players with no prince, who watch the world.
    public bool IsObserver { get; set; }
    public bool GameHasClosed { get; private set; }
    public Random Random { get; private set; }

    public static Game CreateGame(Config config, GameDescription gameDescription, ErrorLog errorLog)
    {
        // A new world starts now, under the rules of the config it is made with.
        gameDescription.SetStartTime();
        gameDescription.SetRulesVersion(config.RulesVersion);
        // Its map takes the map editor's defaults, and from the map's listing whether it shows hints.
        DatabaseObject mapObj = new DatabaseObject();
        new MapDesc(gameDescription.MapShortDesc.Key, MapSize.Small, false, "default").SaveToDB(mapObj);
        mapObj.Set("ShowHints", gameDescription.MapShortDesc.ShowHints);
        return new Game(GameUseFlags.IsServer, gameDescription, config, new MapDesc(mapObj), errorLog);
    }

    /// <summary> Loads a game saved by Save: the save version, the config, then the game. </summary>
    public static Game LoadGame(byte[] bytes)
    {
        ByteSerializer serializer = new ByteSerializer(bytes, false);
        serializer.BeginRead();
        serializer.SaveVersion = (SaveVersion)serializer.GetInt();
        Config config = new Config(serializer);
        return new Game(GameUseFlags.IsServer, serializer, config);
    }

    public byte[] Save()
    {
        ByteSerializer serializer = new ByteSerializer();
        serializer.Add(209);
        Game.Config.Save(serializer, Config.SaveType.Full);
        Game.Save(serializer, Config.SaveType.Full);
        return serializer.GetBytes(false);
    }

    /// <summary> Runs the game: first the owed cycles, a slice a call, then the live processing. </summary>
    public void Process()
    {
        if (GameHasClosed)
        {
            return;
        }

        if (!IsReady)
        {
            if (GameProcessing.InitialProcessing(true))
            {
                GameProcessing.FinalizeInitialProcessing();
                IsReady = true;
            }
            return;
        }

        GameProcessing.Process(false);
    }

    public void AddPlayer(LanleVoPlayer lanleVoPlayer, PlayerDescription playerDescription)
    {
        _players.Add(lanleVoPlayer);
        _playerDescriptions[lanleVoPlayer.PlayerID] = playerDescription;
        // An invitee who declines joins the room to tell it (ConnectionMgr.RespondToInvite); the inviter, as it comes back.
        FreeDeclinedSeats();
    }

    public void RemovePlayer(LanleVoPlayer lanleVoPlayer)
    {
        _players.Remove(lanleVoPlayer);
        UpdateOnlineStatusForPlayers();
    }

    public void Close()
    {
        GameHasClosed = true;
    }

    /// <summary> A request from a player: handled by the ServerRequestReceive made for its type. </summary>
    public void Receive(LanleVoPlayer lanleVoPlayer, Message msg)
    {
        ServerRequestReceive request = ServerReqReceiveFactory.CreateServerReq(msg.Type);
        if (request == null)
        {
            LogMessageToServer("Unknown request from " + lanleVoPlayer.PlayerID + ": " + msg.Type);
            return;
        }

        request.Process(this, Game, GameProcessing, lanleVoPlayer, msg);
    }

    public void SendServerMessage(ServerMessageSend msg, string playerID)
    {
        Message message = Message.Create(msg.type);
        msg.copyToMessage(message);
        _sendToPlayer(playerID, message);
    }

    public void SendServerMessageToAll(ServerMessageSend msg)
    {
        foreach (LanleVoPlayer player in _players.ToArray())
        {
            SendServerMessage(msg, player.PlayerID);
        }
    }

    /// <summary> Loads a player's description as stored now (a room's BigDB); none in Standalone, where the server holds the client's own. </summary>
    public Func<string, PlayerDescription> PlayerDescriptionLoader { private get; set; }

    /// <summary>
    /// The room's BigDB, which its server reaches in process (none in Standalone, which has no other players): the objects of a
    /// table whose property has the value; a new object stored under a key the database makes, answered as stored; a key deleted.
    /// </summary>
    public Func<string, string, object, DatabaseObject[]> DatabaseLoadRange { private get; set; }
    public Func<string, DatabaseObject, DatabaseObject> DatabaseCreate { private get; set; }
    public Action<string, string> DatabaseDelete { private get; set; }

    public void ReloadPlayerDescription(string playerId, Action completed)
    {
        // Asked with a prince's id too (PlayerActionUpdateResources): its player's description is loaded again.
        PrinceDescription princeDesc = FindPrinceDescription(playerId);
        string id = princeDesc != null ? princeDesc.PlayerID : playerId;
        if (PlayerDescriptionLoader != null && _playerDescriptions.ContainsKey(id))
        {
            _playerDescriptions[id] = PlayerDescriptionLoader(id);
        }
        completed();
    }

    public void SendPlayerAction(PlayerAction action)
    {
        if (_playerActionBuffering > 0)
        {
            _bufferedPlayerActions.Add(action);
            return;
        }

        SendServerMessageToAll(new SMSPlayerAction(action, _actionMsgID++));
    }

    public void StartPlayerActionBuffering()
    {
        ++_playerActionBuffering;
    }

    public void StopPlayerActionBuffering()
    {
        if (--_playerActionBuffering > 0 || _bufferedPlayerActions.Count == 0)
        {
            return;
        }

        SMSPlayerAction msg = new SMSPlayerAction(_bufferedPlayerActions, _actionMsgID++);
        _bufferedPlayerActions.Clear();
        SendServerMessageToAll(msg);
    }

    public void UpdateOnlineStatusForPlayers()
    {
        foreach (Player player in Game.Players)
        {
            if (player.IsActiveHuman)
            {
                PrinceDescription princeDesc = FindPrinceDescription(player.PrinceID);
                player.IsOnline = princeDesc != null && _players.Exists(p => p.PlayerID == princeDesc.PlayerID);
            }
        }
    }

    // The player's accepted invite to this game answers with the seat that still waits for it.
    public void CheckForInvite(string playerID, Action<bool, int> completed)
    {
        foreach (GameInviteDescription invite in LoadInvites("InviteePlayerID", playerID))
        {
            Player seat = Array.Find(Game.Players, p => p.Invitation == invite.InviteID && string.IsNullOrEmpty(p.PrinceID));
            if (invite.GameID == Game.GameDescription.GameID && invite.Status == GameInviteDescription.InviteStatus.ACCEPTED && seat != null)
            {
                completed(true, seat.PlayerIndex);
                return;
            }
        }
        completed(false, -1);
    }

    // An empty seat has no prince and is no player's; OwnsPrince would match its empty id to any prince without an AKA.
    public bool IsPrinceOfPlayer(string princeID, string playerId)
    {
        PlayerDescription playerDescription;
        return !string.IsNullOrEmpty(princeID) && _playerDescriptions.TryGetValue(playerId, out playerDescription) &&
            playerDescription.OwnsPrince(princeID);
    }

    public void DisconnectPlayer(string playerId, string reason)
    {
        LanleVoPlayer player = _players.Find(p => p.PlayerID == playerId);
        if (player == null)
        {
            return;
        }

        RemovePlayer(player);
        _disconnectPlayer(playerId, reason);
    }

    public void ProcessGameMods()
    {
        // Modifications queued for a game come from the game database; a game run here has none queued.
    }

    public void LogMessageToServer(string error)
    {
        LogMessageToServer(error, null, null);
    }

    public void LogMessageToServer(string error, Exception exception)
    {
        LogMessageToServer(error, exception, null);
    }

    public void LogMessageToServer(string error, Exception exception, Dictionary<string, string> extraData)
    {
        Log.LogError(LogCategory.GameServer, "{0} {1}", error, exception);
        if (extraData != null)
        {
            foreach (KeyValuePair<string, string> data in extraData)
            {
                Log.LogError(LogCategory.GameServer, "  {0}: {1}", data.Key, data.Value);
            }
        }
    }

    public void ZeroOutPrinceLevel(Player player)
    {
        LogMessageToServer("ZeroOutPrinceLevel needs the prince database: " + player.PrinceID);
    }

    PrinceDescription FindPrinceDescription(string princeID)
    {
        foreach (PlayerDescription playerDescription in _playerDescriptions.Values)
        {
            PrinceDescription princeDesc = playerDescription.GetPrinceDescriptionByID(princeID);
            if (princeDesc != null)
            {
                return princeDesc;
            }
        }
        return null;
    }

    bool HasAccessToRecipe(string princeID, string goodKey, string goodSubKey, int goodLevel)
    {
        // Legacy check for old game versions
        if ((int)Game.GameDescription.Version < 679)
        {
            return true;
        }

        PrinceDescription princeDesc = FindPrinceDescription(princeID);
        GoodDescPackage goodDescPackage = Game.Config.GoodDescMgr.LookupGoodsDescPackage(goodKey);
        if (princeDesc == null || goodDescPackage == null)
        {
            return false;
        }

        return goodDescPackage.HasAccessToRecipe(princeDesc, Game.Config, Game, goodSubKey, goodLevel);
    }

    void FillResourcesFromPrinceDesc(Player player, HashSet<string> resources)
    {
        PrinceDescription princeDesc = FindPrinceDescription(player.PrinceID);
        if (princeDesc != null)
        {
            resources.UnionWith(princeDesc.ResourcesInGame);
        }
    }

    void OnPrinceKicked(string princeID)
    {
        PrinceDescription princeDesc = FindPrinceDescription(princeID);
        if (princeDesc != null)
        {
            DisconnectPlayer(princeDesc.PlayerID, "Kicked");
        }
    }

    void OnGoldenGoodDrop(string princeID, string goodKey, int dropIndex)
    {
        PrinceDescription princeDesc = FindPrinceDescription(princeID);
        if (princeDesc == null)
        {
            return;
        }

        // The client fetches its golden goods table again when told of a new one.
        Message message = Message.Create("GoldenGoodGiven");
        message.Add(goodKey);
        message.Add(dropIndex);
        _sendToPlayer(princeDesc.PlayerID, message);
    }

    void OnGoalRewarded(string princeID, string[] playerRewards, int goldReward)
    {
        // The gold reaches the player as the server's own action, done here and sent to the clients.
        Player player = Game.GetPlayerByPrinceID(princeID);
        if (player == null)
        {
            return;
        }

        DoPlayerAction(new PlayerActionGoalRewarded(player, goldReward));
    }

    // The player named (by the property of its stored player) is invited to the seat: the invite is stored, and the seat shows
    // it pending; a name no player has is told to the inviter.
    void Invite(string princeID, string property, string value, string invitedName, int invitedPlayerIndex)
    {
        DatabaseObject[] found = LoadRange(PlayerTable, property, value);
        if (found.Length == 0)
        {
            PlayerActionInviteError error = new PlayerActionInviteError(value, "We could not find a player with the " + (property == "Email" ? "email " : "name ") + value + ".", princeID);
            error.MarkAsAuthorized(null);
            SendPlayerAction(error);
            return;
        }

        PlayerDescription inviter = _playerDescriptions[FindPrinceDescription(princeID).PlayerID];
        GameInviteDescription invite = new GameInviteDescription(Game.GameDescription.GameID, inviter.PlayerID, inviter.DisplayName, found[0].Key);
        DatabaseObject inviteObj = new DatabaseObject();
        invite.CopyToDatabaseObject(inviteObj);
        invite.CopyFromDatabaseObject(DatabaseCreate(InviteTable, inviteObj));
        DoPlayerAction(new PlayerActionSetInvitation(invitedPlayerIndex, invite.InviteID, princeID, invitedName, invite.InviteExpires));
    }

    void OnCancelGameInvite(string princeID, int invitedPlayerIndex)
    {
        if (DatabaseDelete != null)
        {
            DatabaseDelete(InviteTable, Game.Players[invitedPlayerIndex].Invitation);
        }
        DoPlayerAction(new PlayerActionSetInvitation(invitedPlayerIndex, string.Empty, string.Empty, string.Empty, DateTime.MinValue));
    }

    // A seat whose invite was declined is free again, and its inviter told (an observer server's world only shows).
    void FreeDeclinedSeats()
    {
        if (IsObserver)
        {
            return;
        }

        foreach (GameInviteDescription invite in LoadInvites("GameID", Game.GameDescription.GameID))
        {
            Player seat = Array.Find(Game.Players, p => p.Invitation == invite.InviteID);
            if (invite.Status == GameInviteDescription.InviteStatus.DECLINED && seat != null)
            {
                DoPlayerAction(new PlayerActionInviteResponse(seat.PlayerIndex, false));
            }
        }
    }

    List<GameInviteDescription> LoadInvites(string property, string value)
    {
        List<GameInviteDescription> invites = new List<GameInviteDescription>();
        foreach (DatabaseObject inviteObj in LoadRange(InviteTable, property, value))
        {
            GameInviteDescription invite = new GameInviteDescription();
            invite.CopyFromDatabaseObject(inviteObj);
            invites.Add(invite);
        }
        return invites;
    }

    DatabaseObject[] LoadRange(string table, string property, object value)
    {
        return DatabaseLoadRange == null ? new DatabaseObject[0] : DatabaseLoadRange(table, property, value);
    }

    // An action of the server's own: done in its game, as in the players', and sent to them.
    void DoPlayerAction(PlayerAction action)
    {
        action.MarkAsAuthorized(null);
        action.DoAction(Game, false);
        SendPlayerAction(action);
    }
}
