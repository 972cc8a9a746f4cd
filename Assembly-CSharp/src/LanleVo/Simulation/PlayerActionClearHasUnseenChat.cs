/*
 * Clears the acting player's unseen-chat flag. It carries nothing beyond the base data, so Save
 * and Load only call the base class. It always passes CanDoAction and is processed at once on the
 * client. DoAction does nothing when the player index finds no player.
 */
namespace LanleVo.Simulation
{
	public class PlayerActionClearHasUnseenChat : PlayerAction
	{
		public PlayerActionClearHasUnseenChat(Player player) : base(player)
		{
		}

		public PlayerActionClearHasUnseenChat()
		{
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

		public WorldLoc Loc
		{
			// This action has no location, so Loc always returns null.
			get { return null; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.ClearHasUnseenChat; }
		}

		public override void UndoAction(Game game)
		{
		}

		public override bool CanDoAction(Game game)
		{
			return true;
		}

		public override void DoAction(Game game, bool isRollback)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			if (player != null)
			{
				player.SetHasUnseenChat(false);
            }
		}
	}
}
