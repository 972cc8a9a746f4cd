/*
 * A client's request for a cycle sync. Its own DoAction does only base work. On the server,
 * DoServerAction builds a PlayerActionCycleSync with the current increment and the requester's
 * index, marks it authorized, sends it out and returns no further actions.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	class PlayerActionCycleSyncRequest : PlayerAction
	{
		public PlayerActionCycleSyncRequest(Player player) : base(player)
		{
		}

		public PlayerActionCycleSyncRequest()
		{
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.CycleSyncRequest; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ClientToServer; }
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
		}

		public override List<PlayerAction> DoServerAction(Game game, GameProcessingServer gameProcessing, ServerMessageDaemon server)
		{
			Assert.Test(server != null, "server != null");
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");
			PlayerActionCycleSync action = new PlayerActionCycleSync(game, PlayerIndex);
			// The sync action is server-initiated only, so it is marked authorized before the
			// server sends it.
			action.MarkAsAuthorized(null);
			server.SendPlayerAction(action);
			return null;
		}

		public override bool CanDoAction(Game game)
		{
			return true;
		}
	}
}
