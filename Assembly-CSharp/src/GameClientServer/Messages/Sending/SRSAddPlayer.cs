/*
 * Builds the ADDPLAYER request: the player description's own data, then the prince id.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SRSAddPlayer : ServerRequestSend
{
	readonly PlayerDescription _playerDescription;
    readonly string _princeID;

	public SRSAddPlayer(PlayerDescription playerDescription, string princeID)
	{
		_playerDescription = playerDescription;
		_princeID = princeID;
	}

	public string type { get { return "ADDPLAYER"; } }

    public bool copyToMessage(Message message)
    {
		// The description fills its slot first, and the receiver reads the prince id from the slot
		// after it.
		_playerDescription.CopyToMessage(message);
	    message.Add(_princeID);
        return true;
    }
}
