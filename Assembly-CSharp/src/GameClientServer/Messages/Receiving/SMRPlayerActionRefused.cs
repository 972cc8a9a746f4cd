/*
 * Reads a refused action from slots 0 to 3: player index, last action id, reason and gold reset
 * amount. Only the local player's refusal is passed to the queue manager.
 */
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRPlayerActionRefused : ServerMessageReceive
{
	public SMRPlayerActionRefused() { }
	public void process(Message msg, GameInstance gameInstance)
	{
		var idx = (uint)0;
		var playerIndex = msg.GetInt(idx++);
		var lastActionID = msg.GetInt(idx++);
		var reason = msg.GetString(idx++);
		var resetGoldAmt = msg.GetInt(idx++);

		// LocalPlayer is read without a null check, so it must be set when this message arrives.
		if (playerIndex != gameInstance.LocalPlayer.PlayerIndex)
		{
			return;
		}

		gameInstance.PlayerActionQueueMgr.AddPlayerActionRefused(playerIndex, lastActionID, reason, resetGoldAmt);
	}
}
