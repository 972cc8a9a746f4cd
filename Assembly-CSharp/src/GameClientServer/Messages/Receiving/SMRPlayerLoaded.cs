/*
 * Reads the JoinGameResult name from slot 0, with Unknown for names that do not parse.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRPlayerLoaded : ServerMessageReceive
{
	public SMRPlayerLoaded() { }
	public JoinGameResult Result { get; private set; }

	public void process(Message msg, GameInstance gameInstance)
	{
		try
		{
			Result = (JoinGameResult) Enum.Parse(typeof(JoinGameResult), msg.GetString(0));
		}
		catch (Exception ex)
		{
			Result = JoinGameResult.Unknown;
		}
	}
}
