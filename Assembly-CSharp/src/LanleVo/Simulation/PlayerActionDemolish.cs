/*
 * Bans a watchtower at a location, carrying the tower's object ID, its owner's index and an expiry
 * time. CanDoAction checks that a WOTower with the matching ID stands there. DoAction makes the
 * owner pick up the resource at the location and records a banned-tower area that lasts until the
 * expiry. On the server, DoServerAction returns a tower-banned event for every active human.
 * PlayerActionDemolishVote creates this action once a tower has enough votes against it.
 */
using System;
using System.Collections.Generic;


namespace LanleVo.Simulation
{
	internal class PlayerActionDemolish : PlayerAction
	{
		
		/// <summary>
		/// Stays -1 unless set by the constructor or Load.
		/// </summary>
		private int _objectID = -1;

		
		private int _towerPlayerIndex = -1;

		public PlayerActionDemolish(Player player, WorldLoc loc, int objectID, int playerIndex, DateTime expireTime) : base(player)
		{
			Loc = loc.Clone();
			_objectID = objectID;
			_towerPlayerIndex = playerIndex;
			ExpireTime = expireTime;
		}

		public PlayerActionDemolish()
		{
		}

		public WorldLoc Loc { get; private set; }

		
		private DateTime ExpireTime { get; set; }

		
		public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
		{
			base.BuildDebugDictionary(dictionary);
			dictionary["Loc"] = string.Format("({0},{1})", Loc.X, Loc.Y);
			dictionary["ObjectID"] = _objectID.ToString();
			dictionary["TowerPlayerIndex"] = _towerPlayerIndex.ToString();
			// Shows only the time of day of the expiry, not the date.
			dictionary["ExpireTime"] = ExpireTime.ToShortTimeString();

        }

        
        public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(Loc.X);
			serializer.Add(Loc.Y);
		    serializer.Add(_objectID);
            serializer.Add(_towerPlayerIndex);
			// ToBinary keeps the DateTime kind, so FromBinary in Load restores the same UTC or
			// local value.
			serializer.Add(ExpireTime.ToBinary());
		}

		
		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
			Loc = new WorldLoc(x, y);
		    _objectID = serializer.GetInt();
            _towerPlayerIndex = serializer.GetInt();
			ExpireTime = DateTime.FromBinary(serializer.GetLong());
		}

		
		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.Demolish; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get
			{
				return PlayerActionProcessingFlag.ServerRelayToClients;
			}
		}

		
		public override void UndoAction(Game game)
		{
		}

		
		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo is WOTower, "wo is WOTower");
			Assert.Test(wo.ObjectID == _objectID, "wo.ObjectID == _objectID");
			Assert.Test(wo.PlayerIndex == _towerPlayerIndex, "wo.ObjectID == _objectID");

			WOTower tower = wo as WOTower;
			// If the object is not a tower or its ID no longer matches, the action does nothing.
			if (tower == null || tower.ObjectID != _objectID)
				return;

			// The tower owner is looked up, not the acting player; when the action comes from a
			// vote, the acting player is null.
			Player player = game.GetPlayerByIndex(tower.PlayerIndex);
			player.PickupResource(game, Loc);
			// The ban radius is one less than the tower's creep radius; for example, a creep
			// radius of 5 gives a ban radius of 4.
			player.AddBannedTower(Loc, tower.CreepRadius-1, ExpireTime);
		}

		public override List<PlayerAction> DoServerAction(
			Game game,
			GameProcessingServer gameProcessing,
			ServerMessageDaemon server)
		{
			List<PlayerAction> otherPlayerActions = new List<PlayerAction>();
			foreach (Player player in game.Players)
			{
				// Each active human, including the tower's owner, gets the event.
				if (!player.IsActiveHuman)
					continue;
				otherPlayerActions.Add(
					new PlayerActionAddPlayerEvent(
						player, new PlayerEventTowerBanned(Loc, _towerPlayerIndex)));
			}
			return otherPlayerActions;
		}


		/// <summary>
		/// Only the presence of a tower and its object ID are checked here; the owner index is not.
		/// </summary>
		public override bool CanDoAction(Game game)
		{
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
			if (wo.ObjectID != _objectID)
			{
				FailureReason = string.Format("Incorrect objectID: {0}, {1}", wo.ObjectID, _objectID);
				return false;
			}
			return true;
		}
	}
}
