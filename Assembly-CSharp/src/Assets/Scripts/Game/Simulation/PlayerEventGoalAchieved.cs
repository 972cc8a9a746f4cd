/*
 * Handles a completed goal. Process passes its single reward, if it has one, to the goal-reward
 * trigger with zero gold, then increments the player's change counter. Save writes the group goal
 * key before the reward, and Load reads them in that order.
 */
using System;
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventGoalAchieved : PlayerEvent
	{
		public PlayerEventGoalAchieved()
		{
		}

		public PlayerEventGoalAchieved(string reward, string groupGoalKey)
		{
			Reward = reward;
			GroupGoalKey = groupGoalKey;
		}

		public string Reward
		{
			get;
			private set;
		}

		public string GroupGoalKey
		{
			get;
			private set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.GoalAchieved;
			}
		}

		public override void Process(Game game, Player player)
		{
			// A null or empty reward skips the trigger, but the counter is still incremented.
			if (!string.IsNullOrEmpty(Reward))
			{
				game.TriggerOnGoalRewarded(player.PrinceID, new string[]
				                                            {
					                                            Reward
				                                            }, 0);
			}

			player.ChangeCounter++;
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(GroupGoalKey);
			serializer.Add(Reward);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			GroupGoalKey = serializer.GetString();
			Reward = serializer.GetString();
		}
	}
}
