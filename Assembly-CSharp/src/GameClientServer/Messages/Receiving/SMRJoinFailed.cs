/*
 * Reads a join failure: the JoinGameResult name in slot 0, which SMSJoinFailed writes, becomes
 * Result, or Unknown if it does not parse.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRJoinFailed : ServerMessageReceive
{
    public string type { get { return "JOINFAILED"; } }

    public JoinGameResult Result;

    public void process(Message msg, GameInstance gameInstance)
    {
        try
		{
			Result = (JoinGameResult)Enum.Parse(typeof(JoinGameResult), msg.GetString(0));
		}
		catch (Exception ex)
		{
			Result = JoinGameResult.Unknown;
		}
    }
}
