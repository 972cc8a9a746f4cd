/*
 * Builds the ADDPLAYERRESULT message: result name, prince id, vault overflow flag and new-join
 * flag, in the slot order SMRAddPlayerResult reads.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSAddPlayerResult : ServerMessageSend
{
	readonly JoinGameResult _result;
    readonly string _princeID;
    readonly bool _vaultOverflow;
    readonly bool _newJoin;

	public SMSAddPlayerResult(string princeID, JoinGameResult result, bool vaultOverflow = false, bool newJoin = false)
	{
        _princeID = princeID;
		_result = result;
        _vaultOverflow = vaultOverflow;
        _newJoin = newJoin;
	}

	public string type { get { return "ADDPLAYERRESULT"; } }

	public bool copyToMessage(Message message)
    {

		// The result is sent as its enum name, which the reader parses back with Enum.Parse.
		message.Add(_result.ToString());
	    message.Add(_princeID);
        message.Add(_vaultOverflow);
        message.Add(_newJoin);
        return true;
	}
}
