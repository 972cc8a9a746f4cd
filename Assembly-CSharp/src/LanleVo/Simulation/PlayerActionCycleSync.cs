/*
 * Sends the game's current cycle increment, counted across phases, from the server to clients,
 * together with the index of the player who asked for it. The flags mark it as server-initiated
 * only. Both ints are saved and loaded in the same order. DoAction passes them to the game's
 * cycle-sync trigger.
 */
namespace LanleVo.Simulation
{
	class PlayerActionCycleSync : PlayerAction
	{
		private int _currCycleIncrement;

		/// <summary>
		/// -1 when the sync was not requested by a player; otherwise the requester's index.
		/// </summary>
		private int _requestBy;

		public PlayerActionCycleSync()
		{
		}

		public PlayerActionCycleSync(Game game, int requestByPlayerIndex)
		{
			// The increment is captured when the action is built, not when it is applied.
			_currCycleIncrement = game.CurrCycleIncrementAcrossPhases;
			_requestBy = requestByPlayerIndex;
		}

		public PlayerActionCycleSync(Game game)
		{
			_currCycleIncrement = game.CurrCycleIncrementAcrossPhases;
			_requestBy = -1;
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.CycleSync; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_currCycleIncrement);
			serializer.Add(_requestBy);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_currCycleIncrement = serializer.GetInt();
			_requestBy = serializer.GetInt();
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			game.TriggerOnCycleSync(_currCycleIncrement, _requestBy);
		}

		public override bool CanDoAction(Game game)
		{
			return true;
		}
	}
}
