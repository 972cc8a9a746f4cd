/*
 * Sends a joining client the game state it should start from. An empty prince ID marks an observer
 * or editor and is allowed only on observer servers. Otherwise the prince must own a player, whose
 * join action is applied now and broadcast after the init message. The state is the stored
 * end-of-game snapshot for those who should see the finished game, or else a fresh serialization
 * of config and game. Failures are reported to the client with a JoinGameResult and end the
 * request.
 */
using System.Text;
using LanleVo.Simulation;
using PlayerIOClient;

class SRRRequestGameInit : ServerRequestReceive
{
    public SRRRequestGameInit() : base() { }

    static void SendGameInitFailed(
        ServerMessageDaemon server, string gameID, string playerID,
        JoinGameResult result, string reason)
    {
        SMSGameInitFailed gameInitFailed = new SMSGameInitFailed(gameID, result, reason);

        server.SendServerMessage(gameInitFailed, playerID);
    }

    public override void Process(ServerMessageDaemon server,
        Game game,
        GameProcessingServer gameProcessing,
        LanleVoPlayer lanleVoPlayer,
        Message msg)
    {
        PlayerActionPlayerJoined actionPlayerJoined = null;

        string princeID = msg.GetString(0);

        bool isPlayingSpecificPlayer = msg.GetBoolean(1);

        string playerID = lanleVoPlayer.PlayerID;

        // First need to find the player associated with this prince.
        int playerIndex = -1;


        // An empty string is treated the same as null.
        if ( string.IsNullOrEmpty( princeID ) )
        {
            // null princeID is used by observers and editors
            if (!server.IsObserver)
            {
                SendGameInitFailed(
                    server, game.GameDescription.GameID, playerID,
                    JoinGameResult.ObserverRequestOnNonObserverServer,
                    "Observer request on non-observer server");
                return;
            }

            // observers don't have players
        }
        else
        {
            Player joiningPlayer = game.GetPlayerByPrinceID(princeID);

            if (joiningPlayer == null)
            {
                SendGameInitFailed(
                    server, game.GameDescription.GameID, playerID,
                    JoinGameResult.ExpectedPrinceNotFoundInGame,
                    "PrinceID not found in game.");
                return;
            }

            // Save off for comparison with EventEnd player index later.
            playerIndex = joiningPlayer.PlayerIndex;

            actionPlayerJoined = new PlayerActionPlayerJoined(
                joiningPlayer);

            actionPlayerJoined.MarkAsAuthorized(joiningPlayer);

            actionPlayerJoined.DoAction(game, false);

        }

        // Online status is refreshed only on non-observer servers, after the join has been
        // applied.
        if (!server.IsObserver)
        {
            server.UpdateOnlineStatusForPlayers();
        }

        bool forceToEndGameState = false;

        byte[] gameBinary = null;

        // The end state is used when the game is over and either the joining player has a
        // BossDefeated event or an observer server is showing a specific player.
        if (game.GameIsOver && 
            ((playerIndex >= 0 && game.Players[playerIndex].HasPlayerEvent(
            PlayerEvent.EventType.BossDefeated)) ||
            (server.IsObserver && isPlayingSpecificPlayer || forceToEndGameState)))
        {
            if (game.GameDescription.GameEndState != null)
            {
                gameBinary = game.GameDescription.GameEndState;
            }
            else
            {
                SendGameInitFailed(
                    server, game.GameDescription.GameID, playerID,
                    JoinGameResult.ExpectedGameEndStateNotFound,
                    "Failed to find game end state.");
                return;
            }
        }
        else
        {
            ByteSerializer ser = new ByteSerializer();
            ser.Add(209);
            // The int 209 header and the config-then-game order match the end-state snapshot; live
            // maps strip for clients, and other modes strip for the server.
            game.Config.Save(ser, server.MapDescMode == MapDescMode.Live ? 
                Config.SaveType.StripForClient : Config.SaveType.StripForServer);

            game.Save(ser, server.MapDescMode == MapDescMode.Live ? 
                Config.SaveType.StripForClient : Config.SaveType.StripForServer);

            gameBinary = ser.GetBytes(false);
        }

        SendGameInit(
            server,
            game,
            playerID,
            actionPlayerJoined,
            gameBinary);
    }

    /// <summary>
    /// The init message is sent before the join action, and ProcessGameMods runs only when a player
    /// joined; observers without a player get a cycle sync marked authorized with no player
    /// instead.
    /// </summary>
    private void SendGameInit(
        ServerMessageDaemon server,
        Game game,
        string playerID,
        PlayerActionPlayerJoined actionPlayerJoined,
        byte[] gameBinary)
    {
        SMSGameInit gameInit = new SMSGameInit(
            game,
            gameBinary);

        server.SendServerMessage(
            gameInit,
            playerID);

        // Send the player joined action if there was one.
        if (actionPlayerJoined != null)
        {
            server.SendPlayerAction(actionPlayerJoined);

            server.ProcessGameMods();
        }
        else
        {
            if (server.IsObserver)
            {
                PlayerActionCycleSync actionCycleSync =
                    new PlayerActionCycleSync(game);
                actionCycleSync.MarkAsAuthorized(null);
                server.SendPlayerAction(actionCycleSync);
            }

        }
    }
}
