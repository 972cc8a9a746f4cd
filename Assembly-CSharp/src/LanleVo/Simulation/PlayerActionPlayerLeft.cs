/*
 * Marks a player as offline when the server relays that they left. DoAction asserts server
 * authorization and then clears IsOnline. Validation is only a range check on the index and does
 * not look at what kind of player it is.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionPlayerLeft : PlayerAction
    {
    	public PlayerActionPlayerLeft (Player player)
			: base(player)
        {
			Assert.Test(player != null, "player != null");
		}

		public PlayerActionPlayerLeft ()
		{
		}

		public override bool CanDoAction(Game game)
        {
            // Index 0 is refused, and so is any index at or past the array length. With four
            // players, only 1, 2 and 3 pass.
            if(PlayerIndex <= 0 || PlayerIndex >= game.Players.Length)
            {
                FailureReason = string.Format("PlayerIndex out of range: {0}", PlayerIndex);
                return false;
            }
            return true;
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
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
            get { return PlayerActionType.PlayerLeft; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            Assert.Test(IsServerAuthorized);

            // CanDoAction checks only the range, not whether a player exists, so the null assert
            // below still guards the dereference.
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);
            player.IsOnline = false;
        }

    }
}
