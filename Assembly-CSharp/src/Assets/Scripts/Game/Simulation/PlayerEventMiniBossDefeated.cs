/*
 * Handles a mini boss being beaten at a fort. Process raises a Captured mini-boss event for the
 * terrain object at the fort location. ProcessOnClient shows a popup whose Ok button queues a
 * processed action for this event. Save writes the boss key, the fort location, a totem count and
 * then each totem location, and Load reads them in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventMiniBossDefeated : PlayerEvent
	{
		public PlayerEventMiniBossDefeated()
		{
		}

		public PlayerEventMiniBossDefeated(string bossKey, WorldLoc fortLoc, List<WorldLoc> totemLocs)
		{
			BossKey = bossKey;
			FortLoc = fortLoc;
			// Builds a new list, so later adds to or removals from the caller's list leave this
			// one unchanged; a null totemLocs throws here.
			IceTotemLocs = new List<WorldLoc>();
			foreach (WorldLoc location in totemLocs)
			{
				IceTotemLocs.Add(location);
			}
		}

		public string BossKey
		{
			get;
			private set;
		}

		public WorldLoc FortLoc
		{
			get;
			private set;
		}

		public List<WorldLoc> IceTotemLocs
		{
			get;
			private set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.MiniBossDefeated;
			}
		}

		public override void Process(Game game, Player player)
		{
			player.ChangeCounter++;

			TerrainObject terrainObjectToModify = game.World.GetTerrainObject(FortLoc);

			// With no object at the fort location, no capture event is raised, but the counter has
			// already been incremented.
			if (terrainObjectToModify != null)
			{
				game.TriggerOnMiniBossEvent(player.PrinceID, terrainObjectToModify.WODesc.Key, MiniBossEvent.Captured);
			}
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			// The event is reported processed only from the popup callback, after the player
			// dismisses the message.
			InFlight = true;
			BossDesc miniBossDesc = Globals.GameInstance.Game.Config.BossDescMgr.LookupBossDesc(BossKey);
			PopupManager.ShowMessageBox("" + miniBossDesc.DisplayName + " defeated!",
				"The " + miniBossDesc.DisplayName + " was defeated!",
				() => { Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
					new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, this)); },
					PopupPriority.High, "Ok");
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(BossKey);

			FortLoc.Save(serializer);

			// The count comes before the locations so Load knows how many to read; e.g. two totems
			// write 2 followed by two location records.
			serializer.Add(IceTotemLocs.Count);

			foreach (WorldLoc location in IceTotemLocs)
			{
				location.Save(serializer);
			}
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			BossKey = serializer.GetString();

			FortLoc = new WorldLoc();
			FortLoc.Load(serializer);

			int numTotems = serializer.GetInt();

			IceTotemLocs = new List<WorldLoc>();
			for (int i = 0; i < numTotems; i++)
			{
				WorldLoc location = new WorldLoc();
				location.Load(serializer);
				IceTotemLocs.Add(location);
			}
		}
	}
}
