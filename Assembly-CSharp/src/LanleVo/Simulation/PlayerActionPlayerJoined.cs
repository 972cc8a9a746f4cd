/*
 * Marks a player as online when the server relays that they joined. CanDoAction accepts only an
 * index that resolves to a joinable human player. DoAction asserts server authorization and then
 * sets IsOnline. The action carries nothing beyond what the base class saves, so Save and Load
 * just defer to it.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionPlayerJoined : PlayerAction
    {
    	public PlayerActionPlayerJoined (Player player)
			: base(player)
        {
			Assert.Test(player != null, "player != null");
        }

        public PlayerActionPlayerJoined()
        {
            
        }

        public override bool CanDoAction(Game game)
        {
			Player player = game.GetPlayerByIndex(PlayerIndex);
			// A missing player and a player who is not a joinable human both fail here, and both
			// report the same message.
			if (player == null || !player.IsJoinableHuman)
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
            get { return PlayerActionType.PlayerJoined; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

			Assert.Test(IsServerAuthorized, "IsServerAuthorized");

            Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");

			// This is the only state the action changes.
			player.IsOnline = true;
        }
    }
}
