/*
 * Handles loot dropped by a boss or mini boss. Process passes the item keys and the gold to the
 * goal-reward trigger and increments the change counter. ProcessOnClient opens the BossLootNotice
 * panel bound to this event unless a sub-window is already showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventMiniBossLootDropped : PlayerEvent
	{
		public PlayerEventMiniBossLootDropped()
		{
		}

		public PlayerEventMiniBossLootDropped(string bossKey, List<string> loot, int goldDropped)
		{
			BossKey = bossKey;
			Loot = new List<string>();
			foreach (string item in loot)
			{
				// The assert flags any crowns item, and the check below drops it from Loot
				// whenever execution continues.
				Assert.Test(!item.StartsWith(LootEntry.AddCrowns), "!item.StartsWith(LootEntry.AddCrowns)");
				if (item.StartsWith(LootEntry.AddCrowns))
				{
					continue;
				}
				Loot.Add(item);
			}
			Gold = goldDropped;
		}

		public string BossKey
		{
			get;
			private set;
		}

		public List<string> Loot
		{
			get;
			private set;
		}

		public int Gold
		{
			get;
			private set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.BossLootDropped;
			}
		}

		public override void Process(Game game, Player player)
		{
			game.TriggerOnGoalRewarded(player.PrinceID, Loot.ToArray(), Gold);
			player.ChangeCounter++;
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			if (Globals.WindowMgr.CurrSubWindow != null)
			{
				return;
			}

			if (Globals.WindowMgr.ShowSubWindow("BossLootNotice"))
			{
				Assert.Test(Globals.WindowMgr.CurrSubWindow != null);
				InFlight = true;
				GameObject lootObject = Globals.WindowMgr.CurrSubWindow.GameObject;
				BossLootNotice lootPanel = lootObject.GetComponent<BossLootNotice>();
				lootPanel.SetupLoot(game, this);
			}
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(BossKey);
			// Layout is boss key, loot count, each item, then gold; Load reads them in the same
			// order.
			serializer.Add(Loot.Count);

			foreach (string str in Loot)
			{
				serializer.Add(str);
			}
			
			serializer.Add(Gold);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			BossKey = serializer.GetString();

			int count = serializer.GetInt();
			Loot = new List<string>(count);
			for (int i = 0; i < count; i++)
			{
				Loot.Add(serializer.GetString());
			}

			// Saves older than V_9_GoldDrops have no gold value, so Gold stays at its default of
			// 0.
			if (serializer.SaveVersion >= SaveVersion.V_9_GoldDrops)
			{
				Gold = serializer.GetInt();
			}
		}
	}
}
