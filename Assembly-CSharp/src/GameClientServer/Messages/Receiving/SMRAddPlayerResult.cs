/*
 * Reads the add-player reply from message slots 0 to 3, in the order SMSAddPlayerResult writes
 * them: a JoinGameResult name, a prince id and two flags.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;


internal class SMRAddPlayerResult : ServerMessageReceive
{
	public SMRAddPlayerResult() { }
	public JoinGameResult Result { get; private set; }
	public string PrinceID { get; private set; }
	public bool VaultOverflow { get; private set; }
	public bool NewJoin { get; private set; }


	public void process(Message msg, GameInstance gameInstance)
	{
		try
		{
			Result = (JoinGameResult) Enum.Parse(typeof(JoinGameResult), msg.GetString(0));
		}
		catch (Exception ex)
		{
			// A result name that does not parse becomes Unknown instead of throwing.
			Result = JoinGameResult.Unknown;
		}
		PrinceID = msg.GetString(1);
		VaultOverflow = msg.GetBoolean(2);
		NewJoin = msg.GetBoolean(3);
	}
}
