/*
 * Takes, clears or recovers a player's snapshot. Take and Clear run in DoAction, which the client
 * processes at once. Recover does nothing there and is handled by DoServerAction, which returns
 * the actions that restore the snapshot. The flags include only immediate client processing, with
 * no relay to other clients.
 */
namespace LanleVo.Simulation
{
	using System.Collections.Generic;

	public class PlayerActionSnapshot : PlayerAction
	{
        public enum SnapshotAction
        {
            Take,
            Clear,
            Recover
        }

        /// <summary>
        /// The value is saved as an int, so the order of the enum members sets the values sent:
        /// Take is 0, Clear is 1, Recover is 2.
        /// </summary>
        private SnapshotAction _action;

        public PlayerActionSnapshot(Player player, SnapshotAction action) : base(player)
		{
            _action = action;
		}

		public PlayerActionSnapshot()
		{
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

        public override void Save(Serializer serializer)
		{
			base.Save(serializer);
            serializer.Add((int)_action);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
            _action = (SnapshotAction)serializer.GetInt();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.Snapshot; }
		}

		public override bool CanDoAction(Game game)
		{
		    return true;
		}

		public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            // PlayerIndex must be a valid index into Players here.
            Player player = game.Players[PlayerIndex];

            if(_action == SnapshotAction.Clear)
            {
                player.Snapshot.ClearScreenshot();
            }
            else if(_action == SnapshotAction.Take)
            {
                player.Snapshot.TakeScreenshot(game, player);
            }
		}

		// The server puts a recovered snapshot back: the pickups, placements and altar recipes that restore it, which it does and relays.
		public override List<PlayerAction> DoServerAction(Game game, GameProcessingServer gameProcessing, ServerMessageDaemon server)
		{
			Player player = game.Players[PlayerIndex];
			// For Take and Clear this returns null.
			return _action == SnapshotAction.Recover ? player.Snapshot.RecoverSnapshot(game, player) : null;
		}
	}
}
