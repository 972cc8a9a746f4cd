/*
 * Decodes a batch of player actions from the server and hands each one to the action queue
 * manager. Two static fields, shared by all instances, hold the last message id and game id, so
 * ids can be checked to rise within one game. Actions are read in the layout SMSPlayerAction
 * writes: message id, count, then each action's type followed by its data.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRPlayerAction : ServerMessageReceive
{
	public SMRPlayerAction() { }
	/// <summary>
	/// Id of the previous action message; it is compared only while the game id matches
	/// _lastGameID.
	/// </summary>
	private static int _lastActionMsgID = -1;
	private static string _lastGameID = string.Empty;
	/// <summary>
	/// Clears the remembered game id, which process compares with the current game's id before
	/// checking order.
	/// </summary>
	public static void ResetGameID()
	{
		_lastGameID = string.Empty;
	}

	public void process(Message msg, GameInstance gameInstance)
	{
		// Messages that arrive before game processing is ready are dropped, not queued.
		if (!gameInstance.GameProcessing.IsReady)
		{
			return;
		}
		try
		{
			var serializer = new ByteSerializer(msg.GetByteArray(0), false);
			// The version is fixed here rather than read from the data, matching the version
			// SMSPlayerAction writes with.
			serializer.SaveVersion = SaveVersion.ReduceGameBinary;
			serializer.BeginRead();

			// first extract action message id, in case we need to verify order
			var newActionMsgID = serializer.GetInt();
			// Within one game, message ids must strictly rise: after 41, a 41 or a 40 fails the
			// assertion.
			if (gameInstance.Game.GameDescription.GameID == _lastGameID)
			{
				Assert.Test((newActionMsgID > _lastActionMsgID), "newActionMsgID > _lastActionMsgID", false, 
				            (details, dumpList) =>
				            	{
				            		details["lastID"] = _lastActionMsgID.ToString();
				            		details["actionID"] = newActionMsgID.ToString();
				            	});
			}
			// The id is recorded whatever the check found, so the next message is compared against
			// this one.
			_lastGameID = gameInstance.Game.GameDescription.GameID;
			_lastActionMsgID = newActionMsgID;

			// how many actions are in the message?
			var numActions = serializer.GetInt();
			// Tracks the ActionID of the last immediate local action in this message only, so
			// those ids must rise: 5 then 7 passes, 7 then 6 fails.
			var lastActionID = -1;
			for (var i = 0; i < numActions; ++i)
			{
				var actionType = (PlayerActionType)serializer.GetInt();
				var action = PlayerAction.CreatePlayerAction(actionType);
				Assert.Test(action != null, "action != null");

				// Each action has its own try, so a failure while loading or queueing one is
				// logged and the loop moves on to the next action.
				try
				{
					action.Load(serializer);

					Assert.Test(gameInstance.PlayerActionQueueMgr != null,
						"gameInstance.PlayerActionQueueMgr != null");
					var isImmediate = (action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ImmediateClientProcess) == PlayerActionProcessingFlag.ImmediateClientProcess;
					var isLocal = (gameInstance.LocalPlayer != null && action.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex);
					if (isImmediate && isLocal)
					{
						Assert.Test(lastActionID < action.ActionID, "ActionID Failure in SMRPlayerAction", false, 
						            (details, dumpList) => 
						            {
						            	details["lastID"] = lastActionID.ToString();
						            	details["actionID"] = action.ActionID.ToString();
					            	});
						lastActionID = action.ActionID;
					}
					// Every loaded action is queued; the flags only decide whether the ActionID
					// check runs.
					gameInstance.PlayerActionQueueMgr.AddPlayerActionFromServer(action);
				}
				catch (Exception ex)
				{
					Globals.ConnectionMgr.LogErrorOnServer(ex.Message, 
					                                       "During SMRPlayerAction process: " + action.ActionType.ToString(), 
					                                       ex.StackTrace);
				}
			}
		}
		catch (Exception ex)
		{
			// The outer catch covers reading the header and the count, and the message is then
			// abandoned after logging.
			Globals.ConnectionMgr.LogErrorOnServer(ex.Message,
			                                       "During SMRPlayerAction process",
			                                       ex.StackTrace);
		}
	}
}
