using System;

namespace LanleVo.Simulation
{
	class PlayerActionPlayerEventProcessed : PlayerAction
	{
		int _eventID;
		PlayerEvent.EventType _eventType;

		public PlayerActionPlayerEventProcessed(Player player, PlayerEvent playerEvent)
			: base(player)
		{
			_eventID = playerEvent.PlayerEventID;
			_eventType = playerEvent.Type;
		}

		public PlayerActionPlayerEventProcessed()
		{
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_eventID);
			serializer.Add((int)_eventType);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_eventID = serializer.GetInt();
			_eventType = (PlayerEvent.EventType)serializer.GetInt();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.PlayerEventProcessed; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients; }
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			bool result = player.GetPlayerEventByID(_eventID) != null;

			// Since the clients don't delete the events when they're processed on the server, they
			// can submit duplicate processing requests (since it happens before the async request is submitted).
			// This is okay and we'll just ignore it.
			if (!result)
			{
				if (game.GameIsOver)
				{
					result = true;
				}
				else
				{
					FailureReason = string.Format("PlayerEventID doesn't exist: {0}, {1}", _eventID, _eventType);
					return false;
				}
			}
			return result;
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);

			Assert.Test(IsServerAuthorized);

			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);

			player.ProcessPlayerEvent(game, _eventID, _eventType);
		}
	}
}
