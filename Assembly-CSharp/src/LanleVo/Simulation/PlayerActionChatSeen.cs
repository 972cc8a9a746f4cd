/*
 * Records how far a player has read a chat object at a world location. The action carries the
 * location and an update increment. Save writes X, Y and the increment, and Load reads them back
 * in that order. CanDoAction accepts it only when a WOChat sits at the location. DoAction looks
 * the object up again and stores the increment for the acting player. The server relays it to
 * clients, and clients also process it at once.
 */
namespace LanleVo.Simulation
{
	public class PlayerActionChatSeen : PlayerAction
	{
		private WorldLoc _loc;
		private int      _updateIncrement;

		public PlayerActionChatSeen(Player player, WorldLoc loc, int updateIncrement) : base(player)
		{
			_loc = loc;
			_updateIncrement = updateIncrement;
		}

		public PlayerActionChatSeen()
		{
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

		public WorldLoc Loc
		{
			get { return _loc; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_loc.X);
			serializer.Add(_loc.Y);
			serializer.Add(_updateIncrement);
		}

		/// <summary>
		/// The read order must match Save (X, Y, increment); the location is rebuilt only after all
		/// three values are read.
		/// </summary>
		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
            _updateIncrement = serializer.GetInt();
			_loc = new WorldLoc(x, y);
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.ChatSeen; }
		}

		/// <summary>
		/// Undo leaves the stored increment in place; nothing is reverted.
		/// </summary>
		public override void UndoAction(Game game)
		{
		}

		public override bool CanDoAction(Game game)
		{
			TerrainObject wo = game.World.GetTerrainObject(_loc);
			if (wo == null || !(wo is WOChat))
				return false;

			return true;
		}

		public override void DoAction(Game game, bool isRollback)
		{
			// The object is looked up again here instead of trusting CanDoAction, so a missing or
			// non-chat object makes this a silent no-op.
			WOChat wo = game.World.GetTerrainObject(_loc) as WOChat;
			if (wo == null)
				return;

		    wo.SetPlayerSeenUpdateIncrement(PlayerIndex, _updateIncrement);
		}
	}
}
