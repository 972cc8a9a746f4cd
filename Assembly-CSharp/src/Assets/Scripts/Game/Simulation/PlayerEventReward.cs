/*
 * Grants a list of goal rewards. Process copies the reward keys into an array for the goal-reward
 * trigger with zero gold and increments the player's change counter; ProcessOnClient shows
 * nothing. Save writes the group goal key, the reward count and each key, and Load reads them back
 * in that order.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class PlayerEventReward : PlayerEvent
	{
		public PlayerEventReward()
		{
		}

		public PlayerEventReward(List<string> rewards, string groupGoalKey)
		{
			// Keeps a reference to the caller's list, so later changes the caller makes to that
			// list show up here.
			Rewards = rewards;
			GroupGoalKey = groupGoalKey;
		}

		public List<string> Rewards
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
				return PlayerEvent.EventType.GoalReward;
			}
		}

		public override void Process(Game game, Player player)
		{
			List<string> prizes = new List<string>();
			foreach (string prize in Rewards)
			{
				prizes.Add(prize);
			}

			game.TriggerOnGoalRewarded(player.PrinceID, prizes.ToArray(), 0);
			player.ChangeCounter++;
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			// If we're already showing some window then bail out, someone is probably just trying to win the game once for us
			if (Globals.WindowMgr.CurrSubWindow != null)
			{
				return;
			}
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(GroupGoalKey);
			serializer.Add(Rewards.Count);

			foreach (string reward in Rewards)
			{
				serializer.Add(reward);
			}
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			GroupGoalKey = serializer.GetString();
			int numRewards = serializer.GetInt();

			Rewards = new List<string>(numRewards);
			for (int i = 0; i < numRewards; i++)
			{
				Rewards.Add(serializer.GetString());
			}
		}
	}
}
