/*
 * Buys a named resource for the acting player. CanDoAction delegates to the player's
 * CanMakePurchase. DoAction asserts server authorization and then calls MakePurchase, and the
 * server relays the action to clients. SendAnalyticEvents reports the purchase, using the resource
 * name as the event.
 */
namespace LanleVo.Simulation
{
	class PlayerActionPurchase : PlayerAction
	{
		string _resource;

		public PlayerActionPurchase(Player player, string resource)
			: base(player)
		{
            _resource = resource;
		}

		public PlayerActionPurchase()
		{
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_resource);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_resource = serializer.GetString();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.Purchase; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients; }
		}

		public override void SendAnalyticEvents(Game game)
		{
			// The resource string itself is the tracked event name, under subtypes "store" and
			// "purchase".
			KontagentApi.Instance.TrackCustomEvent(_resource, new KontagentApi.CustomEventParams { subtype1 = "store", subtype2 = "purchase" }, string.Empty);
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);

            Assert.Test(IsServerAuthorized);

			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			player.MakePurchase(game, _resource);
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			// The callback lets CanMakePurchase set this action's FailureReason when it refuses
			// the purchase.
			return player.CanMakePurchase(game, _resource, failureReason => FailureReason = failureReason);
		}
	}
}
