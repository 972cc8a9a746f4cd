/*
 * A server-initiated grant of gold to one player, with the amount saved and loaded as an int.
 * CanDoAction requires the player to exist and be an active human. After server authorization,
 * DoAction adds the amount to that player.
 */
namespace LanleVo.Simulation
{
	public class PlayerActionGrantGold : PlayerAction
	{
		private int _goldAmount;

		public PlayerActionGrantGold(Player player, int goldAmount) : base(player)
		{
			_goldAmount = goldAmount;
		}

		public PlayerActionGrantGold()
		{
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			if (player == null || !player.IsActiveHuman)
			{
				FailureReason = "Not a valid player";
				return false;
			}
			return true;
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
		}
		
		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_goldAmount);
		}

		
		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_goldAmount = serializer.GetInt();
		}

		
		public override PlayerActionType ActionType
		{
			get {return PlayerActionType.GrantGold;}
		}
		
		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
            Assert.Test(IsServerAuthorized);
            // The player is taken by position in game.Players, which relies on PlayerIndex
            // matching that position; any amount, zero or negative included, is passed straight to
            // AddActualGold.
            game.Players[PlayerIndex].CurrencySetPlayer.AddActualGold(_goldAmount);
		}
	}
}
