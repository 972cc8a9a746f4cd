/*
 * Holds one acknowledgement of a player action: the player index, the action ID and a success
 * flag, all fixed when it is built. copyToMessage appends the three values in that order, and
 * copyFromMessage reads them back in the same order.
 */
using UnityEngine;

public class PlayerActionAck {
	//
	// Data
	//
	private int _playerIndex;
	private int _actionID;
	private bool _success;

	//
	// Constructor
	//
	public PlayerActionAck(int playerIndex, int actionID, bool success) {
		_playerIndex = playerIndex;
		_actionID = actionID;
		_success = success;
	} // PlayerActionAck

	//
	// Helper accessors
	//
	public int playerIndex {
		get { return _playerIndex; }
	}

	public int actionID {
		get { return _actionID; }
	}

	public bool success {
		get { return _success; }
	}

	public void copyToMessage(PlayerIOClient.Message msg) {
		msg.Add(_playerIndex);
		msg.Add(_actionID);
		msg.Add(_success);
	} // copyToMessage

	/// <summary>
	/// Returns the offset just past the values it read, e.g. offset 5 reads entries 5, 6 and 7 and
	/// returns 8, so the caller can keep reading from there.
	/// </summary>
	public uint copyFromMessage(PlayerIOClient.Message msg, uint offset) {
		_playerIndex = msg.GetInt(offset++);
		_actionID = msg.GetInt(offset++);
		_success = msg.GetBoolean(offset++);
		return offset;
	} // copyFromMessage
}
