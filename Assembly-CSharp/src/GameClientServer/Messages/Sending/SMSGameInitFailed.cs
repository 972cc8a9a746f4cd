/*
 * Builds the GAMEINITFAILED message from the game id, result name and reason, in the order
 * SMRGameInitFailed reads them.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSGameInitFailed : ServerMessageSend
{
	readonly string _gameID;
	readonly JoinGameResult _result;
	readonly string _reason;

	public SMSGameInitFailed(string gameID, JoinGameResult result, string reason)
	{
		_gameID = gameID;
		_result = result;
		_reason = reason;
	}

	public string type { get { return "GAMEINITFAILED"; } }

	public bool copyToMessage(Message message)
	{
        message.Add(_gameID);
		message.Add(_result.ToString());
		// A null reason is sent as an empty string, so slot 2 always holds a string.
		message.Add(_reason ?? string.Empty);
		return true;
	}
}
