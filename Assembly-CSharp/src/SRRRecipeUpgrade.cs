/*
 * Answers a recipe upgrade request. It reads a recipe key, the requesting and upgrading player IDs
 * and a team number from the message, then sends an SMSRecipeUpgrade with the IDs and team back to
 * the sender only.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

class SRRRecipeUpgrade : ServerRequestReceive
{
    public SRRRecipeUpgrade() : base() { }

    public override void Process(ServerMessageDaemon server,
        Game game,
        GameProcessingServer gameProcessing,
        LanleVoPlayer lanleVoPlayer,
        Message msg)
    {
        try
        {
            string recipeKey = msg.GetString(0);

            string requestingPlayerID = msg.GetString(1);

            string upgradingPlayerID = msg.GetString(2);

            int team = msg.GetInt(3);

            string fromPlayerID = lanleVoPlayer.PlayerID;

            SMSRecipeUpgrade recipeUpgradeResult = new SMSRecipeUpgrade(
                requestingPlayerID, upgradingPlayerID, team);

            server.SendServerMessage(recipeUpgradeResult, fromPlayerID);
        }
        catch (Exception ex)
        {
            // Any exception while reading or sending is logged with an empty data map and not
            // rethrown.
            System.Collections.Generic.Dictionary<string, string> dataMap =
                new System.Collections.Generic.Dictionary<string, string>();

            server.LogMessageToServer(
                       "SRRRecipeUpgradeException: " + ex.Message,
                       ex,
                       dataMap);
        }
    }
}
