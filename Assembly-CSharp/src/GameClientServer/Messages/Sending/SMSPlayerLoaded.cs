/*
 * Builds the PLAYERLOADED message, which holds only the result's enum name.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSPlayerLoaded : ServerMessageSend
{
	readonly JoinGameResult _result;

	public SMSPlayerLoaded(JoinGameResult result)
	{
		_result = result;
	}

	public string type { get { return "PLAYERLOADED"; } }

	public bool copyToMessage(Message message)
	{
		message.Add(_result.ToString());
		return true;
	}
}
