/*
 * Builds the JOINFAILED message with only the result's enum name, read back by SMRJoinFailed.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSJoinFailed : ServerMessageSend
{
	public readonly JoinGameResult Result;

	public SMSJoinFailed(JoinGameResult result)
	{
		Result = result;
	}

	public string type { get { return "JOINFAILED"; } }

	public bool copyToMessage(Message message)
	{
		message.Add(Result.ToString());
		return true;
	}
}
