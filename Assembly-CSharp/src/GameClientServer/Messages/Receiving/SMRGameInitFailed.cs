/*
 * Reads a failed game init: the game id, a JoinGameResult name and a reason, from slots 0 to 2 in
 * the order SMSGameInitFailed writes them.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRGameInitFailed : ServerMessageReceive
{
	public SMRGameInitFailed() { }
	public string GameID { get; private set; }
	public JoinGameResult Result { get; private set; }
	public string Reason { get; private set; }

	public void process(Message msg, GameInstance gameInstance)
	{
        GameID = msg.GetString(0);
		try
		{
			Result = (JoinGameResult) Enum.Parse(typeof(JoinGameResult), msg.GetString(1));
		}
		catch (Exception ex)
		{
			// A result name that cannot be parsed falls back to Unknown.
			Result = JoinGameResult.Unknown;
		}
		Reason = msg.GetString(2);
	}
}
