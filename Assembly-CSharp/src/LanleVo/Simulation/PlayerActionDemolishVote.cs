/*
 * Records one player's vote on demolishing another player's watchtower. The vote adds the voter's
 * index to the tower's VotesAgainst list or removes it. Before changing the list, DoAction stores
 * whether the voter was already in it, so UndoAction can put that state back. On the server, three
 * or more votes produce a PlayerActionDemolish that expires two hours later, measured in UTC;
 * fewer votes send the owner a ban-vote event. CanDoAction rejects an empty location, a non-tower
 * and a vote on one's own tower.
 */
using System;
using System.Collections.Generic;


namespace LanleVo.Simulation
{
	internal class PlayerActionDemolishVote : PlayerAction
	{
		public PlayerActionDemolishVote(Player player, WorldLoc loc, bool demolish) : base(player)
		{
			Loc = loc.Clone();
			Demolish = demolish;
		}

		public PlayerActionDemolishVote()
		{
		}

		public WorldLoc Loc { get; private set; }

		public bool Demolish { get; private set; }

		/// <summary>
		/// Whether the voter was in VotesAgainst before DoAction ran; it is saved and loaded so a
		/// reloaded action can still be undone.
		/// </summary>
		public bool SavedVote { get; private set; }

		public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
		{
			base.BuildDebugDictionary(dictionary);
			dictionary["Loc"] = string.Format("({0},{1})", Loc.X, Loc.Y);
			dictionary["Demolish"] = Demolish.ToString();
        }


        public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(Loc.X);
			serializer.Add(Loc.Y);
			serializer.Add(Demolish);
			serializer.Add(SavedVote);
		}


		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
			Loc = new WorldLoc(x, y);
			Demolish = serializer.GetBoolean();
			SavedVote = serializer.GetBoolean();
		}


		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.DemolishVote; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

		/// <summary>
		/// Undo restores the list from SavedVote, not from Demolish. If a listed voter (SavedVote
		/// true) voted false, DoAction removed them and undo adds them back.
		/// </summary>
		public override void UndoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			// When the tower is gone there is nothing to restore, so undo quietly returns.
			if (wo == null)
				return;
			Assert.Test(wo.PlayerIndex != PlayerIndex, "wo.PlayerIndex != PlayerIndex");
			Assert.Test(wo is WOTower, "wo is WOTower");
			WOTower tower = wo as WOTower;
			if (SavedVote)
			{
				if (!tower.VotesAgainst.Contains(PlayerIndex))
					tower.VotesAgainst.Add(PlayerIndex);
			}
			else
			{
				tower.VotesAgainst.Remove(PlayerIndex);
			}
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo.PlayerIndex != PlayerIndex, "wo.PlayerIndex != PlayerIndex");
			Assert.Test(wo is WOTower, "wo is WOTower");
			// This must be read before the list changes below; otherwise undo would restore the
			// new state.
			SavedVote = (wo as WOTower).VotesAgainst.Contains(PlayerIndex);
			WOTower tower = wo as WOTower;
			if (Demolish)
			{
				// The Contains check keeps each voter in the list only once, so repeated demolish
				// votes do not inflate the count.
				if (!tower.VotesAgainst.Contains(PlayerIndex))
					tower.VotesAgainst.Add(PlayerIndex);
			}
			else
			{
				tower.VotesAgainst.Remove(PlayerIndex);
			}
		}

		public override List<PlayerAction> DoServerAction(
			Game game,
			GameProcessingServer gameProcessing,
			ServerMessageDaemon server)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo is WOTower, "wo is WOTower");
			WOTower tower = wo as WOTower;
			Assert.Test(tower != null, "tower != null");

			List<PlayerAction> otherPlayerActions = new List<PlayerAction>();
			// The threshold uses whatever the list holds when this runs; for example, three
			// distinct voters trigger demolition and two only notify the owner.
			if (tower.VotesAgainst.Count >= 3)
			{
				// The expiry comes from the server's current UTC time plus two hours, so every
				// client receives the same value.
				DateTime expireTime = DateTime.UtcNow.AddHours(2);
				// The demolish action gets no acting player; the tower's own owner index and ID
				// are passed so its checks match this tower.
				otherPlayerActions.Add(new PlayerActionDemolish(null, Loc, tower.ObjectID, tower.PlayerIndex, expireTime));
			}
			else
			{
				otherPlayerActions.Add(
					new PlayerActionAddPlayerEvent(
						game.GetPlayerByIndex(tower.PlayerIndex),
						new PlayerEventTowerBanVote(tower.Loc, tower.PlayerIndex)));
			}
			return otherPlayerActions;
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			if (wo == null)
			{
				FailureReason = string.Format("No wo at location: ({0}, {1})", Loc.X, Loc.Y);
				return false;
			}
			if (!(wo is WOTower))
			{
				FailureReason = string.Format("Not a watchtower: ({0},{1})", Loc.X, Loc.Y);
				return false;
			}
			if (wo.PlayerIndex == player.PlayerIndex)
			{
				FailureReason = string.Format("Can't vote for your own tower: {0}, {1}", wo.PlayerIndex, player.PlayerIndex);
				return false;
			}
			return true;
		}
	}
}
