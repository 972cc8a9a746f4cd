/*
 * Holds a private list of reward keys. Process and ProcessOnClient do nothing, so the list only
 * passes through Save and Load as a count followed by each key.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class PlayerEventWorldsEnd : PlayerEvent
	{
		/// <summary>
		/// Starts with an empty list so Save also works on an instance made by Create that was
		/// never loaded.
		/// </summary>
		public PlayerEventWorldsEnd()
		{
			Rewards = new List<string>();
		}

		public PlayerEventWorldsEnd(List<string> rewards)
		{
			Rewards = rewards;
		}

		private List<string> Rewards
		{
			get;
			set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.WorldsEnd;
			}
		}

		public override void Process(Game game, Player player)
		{}

		public override void ProcessOnClient(Game game, Player player)
		{
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(Rewards.Count);

			foreach (string reward in Rewards)
			{
				serializer.Add(reward);
			}
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			int numRewards = serializer.GetInt();

			Rewards = new List<string>(numRewards);
			for (int i = 0; i < numRewards; i++)
			{
				Rewards.Add(serializer.GetString());
			}
		}
	}
}
