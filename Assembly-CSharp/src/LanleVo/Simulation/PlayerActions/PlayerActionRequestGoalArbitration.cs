/*
 * Declares a request/result pair of actions that carry no payload. A player's request goes from
 * client to server only. The result is built with no player, is relayed from the server to
 * clients, and may only be initiated by the server. Both DoAction methods only run the base step
 * and assert server authorization, so nothing in these classes changes game state for arbitration.
 */
namespace LanleVo.Simulation
{
	class PlayerActionRequestGoalArbitration : PlayerAction
	{
        public PlayerActionRequestGoalArbitration(Player player) : base(player) { }

		public PlayerActionRequestGoalArbitration()
		{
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
			get { return PlayerActionType.RequestGoalArbitration; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			// Not relayed, so only the server sees the request.
			get { return PlayerActionProcessingFlag.ClientToServer; }
		}

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Assert.Test(IsServerAuthorized);
        }

        public override bool CanDoAction(Game game)
        {
            // There is no condition, so every request passes validation.
            return true;
        }
	}

    class PlayerActionRequestGoalArbitrationResult : PlayerAction
    {
        /// <summary>
        /// No player is attached because the server originates the result.
        /// </summary>
        public PlayerActionRequestGoalArbitrationResult() : base(null) { }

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
            get { return PlayerActionType.RequestGoalArbitrationResult; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Assert.Test(IsServerAuthorized);
        }
    }
}
