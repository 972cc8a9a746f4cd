/*
 * Builds the REQUESTGAMEINIT request from a prince id and a win-state flag.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SRSRequestGameInit : ServerRequestSend
{
	readonly string _princeID;
    readonly bool _winState;
		
	public SRSRequestGameInit(string princeID, bool winState)
	{
		_princeID = princeID;
        _winState = winState;
	}
		
	public string type { get { return "REQUESTGAMEINIT"; } }

	public bool copyToMessage(Message message)
    {
		message.Add(_princeID);
        message.Add(_winState);
        return true;
	}
}
