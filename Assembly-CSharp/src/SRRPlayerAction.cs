/*
 * Applies a batch of player actions sent by a client and relays the accepted ones. The payload is
 * an int count followed, for each action, by an int type and that action's own serialized data,
 * all read in order from one serializer. An action is refused if its player index does not belong
 * to the sender's prince outside edit mode, or if CanDoAction fails. A server-only type ends the
 * whole batch. Accepted actions, and any follow-up actions they spawn, go through ProcessAction.
 * Buffering wraps the batch and is stopped in finally on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleVo.Simulation;
using PlayerIOClient;

class SRRPlayerAction : ServerRequestReceive
{
    public SRRPlayerAction() : base() { }

    public override void Process(ServerMessageDaemon server,
        Game game,
        GameProcessingServer gameProcessing,
        LanleVoPlayer lanleVoPlayer,
        Message msg)
    {
        server.StartPlayerActionBuffering();

        try
        {
            ByteSerializer ser = new ByteSerializer(msg.GetByteArray(0), false);

            ser.SaveVersion = SaveVersion.ReduceGameBinary;

            ser.BeginRead();

            string from = lanleVoPlayer.PlayerID;

            int count = ser.GetInt();

            for (int i = 0; i < count; ++i)
            {
                PlayerActionType actionType = (PlayerActionType)ser.GetInt();

                PlayerAction action = PlayerAction.CreatePlayerAction(actionType);

                Assert.Test(action != null);

                Assert.Test(
                    (action.PlayerActionProcessingFlags &
                    PlayerActionProcessingFlag.ServerInitiatedOnly) !=
                    PlayerActionProcessingFlag.ServerInitiatedOnly,
                    "(action.PlayerActionProcessingFlags & " +
                    "PlayerActionProcessingFlag.ServerInitiatedOnly) != " +
                    "PlayerActionProcessingFlag.ServerInitiatedOnly");

                // Check to see if the client is sending server-only actions.
                if( ( action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ServerInitiatedOnly ) == PlayerActionProcessingFlag.ServerInitiatedOnly)
                {
                    Console.WriteLine(
                        "Received and rejected illegal message from {0}: {1}",
                        from,
                        actionType);

                    // A server-only type abandons the rest of the batch, not just this action;
                    // finally still stops buffering.
                    return;
                }

                action.MapDescMode = server.MapDescMode;

                action.Load(ser);

                bool knownPlayerIndex = true;

                Player matchedPlayer = Array.Find(game.Players, player =>
                    player.PlayerIndex == action.PlayerIndex);

                // The last-action time is recorded for any matched player, even if the action is
                // refused below.
                if (matchedPlayer != null)
                {
                    matchedPlayer.MarkLastPlayerActionTime();
                }

                // Validate
                if (!game.IsEditMode)
                {
                    // In edit mode any index is accepted; otherwise the index must match a player
                    // whose prince belongs to the sending player.
                    knownPlayerIndex = matchedPlayer != null && server.IsPrinceOfPlayer(matchedPlayer.PrinceID, from);
                }

                if (!knownPlayerIndex || !action.CanDoAction(game))
                {
                    // Only actions the client applied immediately get a refusal reply, and only
                    // when their player exists; other refused actions are dropped without a reply.
                    if ((action.PlayerActionProcessingFlags &
                        PlayerActionProcessingFlag.ImmediateClientProcess) ==
                        PlayerActionProcessingFlag.ImmediateClientProcess)
                    {
                        Player player = game.GetPlayerByIndex(
                            action.PlayerIndex);

                        if (player != null)
                        {
                            // Buffering is paused around the refusal and the logging, then resumed
                            // for the rest of the batch.
                            server.StopPlayerActionBuffering();

                            // goldsync

                            int goldSync = -1;

                            // goldSync stays -1 unless the failure reason mentions the currency
                            // check; then it carries the player's current gold floored at 0, so -5
                            // gives 0 and 120 gives 120.
                            if (action.FailureReason != null &&
                                action.FailureReason.Contains(
                                "Dubious Currency Set"))
                            {
                                goldSync = player.CurrencySetPlayer.GetGold() > 0 ? 
                                    player.CurrencySetPlayer.GetGold() : 0;
                            }

                            server.SendServerMessage(
                                new SMSPlayerActionRefused(
                                    action.PlayerIndex,
                                    action.ActionID,
                                    action.FailureReason,
                                    goldSync),
                                from);

                            try
                            {
                                // The exception is thrown and caught at once so the log receives
                                // an exception object along with the message.
                                throw new Exception(string.Format("Info...PlayerAction rejected: {0} Reason: {1}",
                                    action.ActionType.ToString(),
                                    knownPlayerIndex ? action.FailureReason ?? "unknown" : "Illegal PlayerIndex"));
                            }
                            catch (Exception e)
                            {
                                Dictionary<string, string> dataMap =
                                    new Dictionary<string, string>();

                                dataMap["PlayerID"] = from ?? string.Empty;

                                dataMap["GameID"] = game.GameDescription.GameID ?? string.Empty;

                                // GoldOffset is the gold the action carried minus the player's
                                // current gold; 150 and 100 give 50.
                                dataMap["GoldOffset"] = string.Format(
                                    "{0}",
                                    action.CurrencySet.GetGold() -
                                        player.CurrencySetPlayer.GetGold());

                                action.BuildDebugDictionary(dataMap);

                                server.LogMessageToServer(
                                    e.Message,
                                    e,
                                    dataMap);
                            }

                            server.StartPlayerActionBuffering();
                        }
                    }
                }
                else
                {
                    ProcessAction(
                        server,
                        game,
                        gameProcessing,
                        action);
                }

                // The counter rises for every action read, whether refused or not.
                game.PlayerActionChangeCounter++;
            }
        }
        catch (Exception e)
        {
            Dictionary<string, string> dataMap = new Dictionary<string, string>();
            server.LogMessageToServer("SRRPlayerActionException: " + e.Message, e, dataMap);
        }
        finally
        {
            server.StopPlayerActionBuffering();
        }
    }

    /// <summary>
    /// Authorizes and applies an action and relays it when flagged. It then runs the action's
    /// server side and recursively processes each follow-up that passes CanDoServerAction, depth
    /// first. Follow-ups skip the prince check, and those that fail are dropped.
    /// </summary>
    private void ProcessAction(
        ServerMessageDaemon server,
        Game game,
        GameProcessingServer gameProcessing,
        PlayerAction action)
    {
        Player player = game.GetPlayerByIndex(action.PlayerIndex);

        action.MarkAsAuthorized(player);

        action.DoAction(game, false);

        if ((action.PlayerActionProcessingFlags &
            PlayerActionProcessingFlag.ServerRelayToClients) ==
            PlayerActionProcessingFlag.ServerRelayToClients)
        {
            // The player's currency is copied in after DoAction, so relayed clients receive the
            // post-action amounts.
            action.CopyCurrencyFromPlayer(player);
            server.SendPlayerAction(action);
        }

        List<PlayerAction> serverActions = action.DoServerAction(
            game,
            gameProcessing,
            server);

        if (serverActions != null && serverActions.Count > 0)
        {
            foreach (PlayerAction serverAction in serverActions)
            {
                if (serverAction.CanDoServerAction(game))
                {
                    ProcessAction(
                        server,
                        game,
                        gameProcessing,
                        serverAction);
                }
            }
        }
    }
}
