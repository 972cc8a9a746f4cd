/*
 * Builds the VERSIONMISMATCH message with no payload; the type alone tells the receiver what to
 * do.
 */
using PlayerIOClient;
using LanleVo.Simulation;
	
internal class SMSVersionMismatch : ServerMessageSend
{
	public SMSVersionMismatch() { }

	public string type { get { return "VERSIONMISMATCH"; } }

	public bool copyToMessage(Message message)
    {
        return true;
	}
}
