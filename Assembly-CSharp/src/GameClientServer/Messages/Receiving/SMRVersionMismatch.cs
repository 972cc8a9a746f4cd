/*
 * Shows the new-version popup; the message carries no data, since SMSVersionMismatch adds nothing.
 */
using PlayerIOClient;
using LanleVo.Simulation;
	
internal class SMRVersionMismatch : ServerMessageReceive
{
	public SMRVersionMismatch() { }

	public string type { get { return "VERSIONMISMATCH"; } }

	public void process(Message msg, GameInstance gameInstance)
	{
		PopupManager.ShowNewVersionPopup();
	}
}
