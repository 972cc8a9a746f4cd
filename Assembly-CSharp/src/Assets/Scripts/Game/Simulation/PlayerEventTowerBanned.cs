/*
 * Covers voting to demolish a tower at a location. TowerBanVote reuses all of TowerBanned's data
 * and client logic and reports only a different type. ProcessOnClient warns the owner while votes
 * are pending, or tells every player once the tower is banned. It then queues a processed action
 * for this event, either at once or when the popup is dismissed.
 */
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventTowerBanVote : PlayerEventTowerBanned
	{
		public PlayerEventTowerBanVote()
		{
		}

		public PlayerEventTowerBanVote(WorldLoc towerLoc, int playerIndex)
			: base(towerLoc, playerIndex)
		{
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.TowerBanVote;
			}
		}
	}

	public class PlayerEventTowerBanned : PlayerEvent
	{
		public PlayerEventTowerBanned()
		{
		}

		public PlayerEventTowerBanned(WorldLoc towerLoc, int playerIndex)
		{
			Loc = towerLoc.Clone();
			PlayerIndex = playerIndex;
		}

		public WorldLoc Loc
		{
			get;
			set;
		}
		public int PlayerIndex
		{
			get;
			set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.TowerBanned;
			}
		}

		/// <summary>
		/// Also matches TowerBanVote events, since that type derives from this class; any such
		/// event at the same cell counts.
		/// </summary>
		public override bool IsSuperceded(PlayerEvent otherEvent)
		{
			// If the player has already processed a tower banned event for this location, then forget about it, because this event
			//  got queued up (maybe due to a lag issue with messages)
			if (otherEvent is PlayerEventTowerBanned &&
				(otherEvent as PlayerEventTowerBanned).Loc.IsSameCell(Loc))
			{
				return true;
			}
			return false;
		}

		public override void Process(Game game, Player player)
		{
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			// Every path below queues the processed action, either directly or from the popup
			// callback.
			InFlight = true;

			if( player.IsEventSuperceded(this) )
			{
				// Someone is attempting to approve this vote even though a ban has already occurred
				Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, this));
				return;
			}

			string title = null;
			string msg = null;
			// Text is produced only when the tower still stands, is a WOTower owned by this
			// player, that player is the one named by PlayerIndex, and at least one vote is
			// against it; otherwise title and msg stay null.
			if (Type == EventType.TowerBanVote)
			{
				TerrainObject towerObject = game.World.GetTerrainObject(Loc);
				if (towerObject != null && towerObject is WOTower && towerObject.PlayerIndex == player.PlayerIndex)
				{
					WOTower towerOwned = towerObject as WOTower;
					if( (player.PlayerIndex == PlayerIndex) &&
						(towerOwned.VotesAgainst.Count > 0) )
					{
						title = "Tower warning!";
						msg = string.Format("{0} princes have voted to demolish your Tower! {1} votes will demolish the Tower.", 
							towerOwned.VotesAgainst.Count, 3);
					}
				}
			}
			else
			{
				title = "Tower demolished!";
				// The owner gets a generic message; other players see the owner's display name,
				// which needs the player lookup to succeed.
				if( player.PlayerIndex == PlayerIndex )
					msg = "The other princes have voted to demolish your Tower!";
				else
				{
					Player towerPlayer = game.GetPlayerByIndex(PlayerIndex);
					Assert.Test(towerPlayer != null, "towerPlayer != null");
					msg = string.Format("The princes have voted to demolish {0}'s Tower!", towerPlayer.DisplayName);
				}
			}
				
			// With nothing to show, the event is reported processed at once.
			if (title == null && msg == null)
			{
				Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, this));
				return;
			}
			else
			{
				// The camera moves to the tower before the popup appears.
				Globals.GameInstance.MasterRenderMgr.CameraController.FocusOnWorldLoc(Loc, true);
				PopupManager.ShowMessageBox(title, msg, () => { Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, this));}, PopupPriority.High, "Ok");
			}
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			// The location and then the player index follow the base ID; Load creates a fresh
			// WorldLoc before reading into it.
			Loc.Save(serializer);
			serializer.Add(PlayerIndex);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			Loc = new WorldLoc();
			Loc.Load(serializer);
			PlayerIndex = serializer.GetInt();
		}
	}
}
