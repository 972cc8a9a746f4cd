/*
 * Records that a boss was met. Process only increments the player's change counter, the client
 * step does nothing, and the boss key is the only field saved after the base ID.
 */
using System;
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventBossEncountered : PlayerEvent
	{
		public PlayerEventBossEncountered()
		{
		}

		public PlayerEventBossEncountered(string bossKey)
		{
			BossKey = bossKey;
		}

		public string BossKey
		{
			get;
			private set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.BossEncountered;
			}
		}

		public override void Process(Game game, Player player)
		{
			player.ChangeCounter++;
		}

		public override void ProcessOnClient(Game game, Player player)
		{
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(BossKey);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			BossKey = serializer.GetString();
		}
	}
}
