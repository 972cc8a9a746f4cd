/*
 * Builds the ACTIONREFUSED message from the player index, action id, reason and gold reset amount,
 * in the slot order SMRPlayerActionRefused reads them.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSPlayerActionRefused : ServerMessageSend
{
	readonly int _playerIndex;
	readonly int _actionID;
	readonly string _reason;
	readonly int _resetGoldAmount;

	public SMSPlayerActionRefused(int playerIndex, int actionID, string reason, int resetGoldAmount)
	{
		_playerIndex = playerIndex;
		_actionID = actionID;
		_reason = reason;
		_resetGoldAmount = resetGoldAmount;
	}

	public string type { get { return "ACTIONREFUSED"; } }

	public bool copyToMessage(Message message)
	{
		message.Add(_playerIndex);
		message.Add(_actionID);
		// A null reason is sent as "unknown", so the reader always gets a string.
		message.Add(_reason ?? "unknown");
		message.Add(_resetGoldAmount);
		return true;
	}
}
