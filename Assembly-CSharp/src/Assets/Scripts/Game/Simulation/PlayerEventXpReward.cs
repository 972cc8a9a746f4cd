/*
 * Applies an XP reward. Process raises the game's XP reward trigger and increments the change
 * counter. For events loaded from some older saves, it also grants the stored loot through the
 * goal-reward trigger. Load handles three save formats, and Save writes only the base ID and the
 * reward struct. HandleMentorXpReward sends loot and XP requests and queues the processed and
 * game-end actions after both callbacks have run.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class PlayerEventXpReward : PlayerEvent
	{
		private const SaveVersion LootAwardedSaveVersion = (SaveVersion)91;

		private XPReward _xpReward;
		/// <summary>
		/// Set only by Load, when a loot list was read from a save in the range from
		/// LootAwardedSaveVersion up to V_24_STAR; events built in code leave it false.
		/// </summary>
		private bool _triggerLoot;

		public PlayerEventXpReward()
		{
		}

		public PlayerEventXpReward(XPReward xpReward)
		{
			_xpReward = xpReward;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.XpReward;
			}
		}

		public XPReward GetXpReward()
		{
			return _xpReward;
		}

		public override void Process(Game game, Player player)
		{
			game.TriggerOnRewardXpEvent(_xpReward);
			if (_triggerLoot)
			{
				game.TriggerOnGoalRewarded(player.PrinceID, _xpReward.LootAwarded.ToArray(), 0);
			}
			player.ChangeCounter++;
		}

		/// <summary>
		/// The two requests may complete in either order. Whichever callback runs second raises the
		/// count to 2 and queues both actions.
		/// </summary>
		private void HandleMentorXpReward(Game game, string princeId)
		{
			// Wait until all of the requests are handled.
			int numHandled = 0;

			// Each callback ignores its status argument, so a failed request still counts toward
			// the two.
			Globals.ConnectionMgr.GainLootForGame(game.GameDescription.GameID, _xpReward.RewardKey,
			                                      delegate(bool status, string s)
			                                      {
				                                      ++numHandled;
				                                      if (numHandled == 2)
				                                      {
					                                      Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
						                                      new PlayerActionPlayerEventProcessed(
							                                      Globals.GameInstance.LocalPlayer, this));
					                                      Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
						                                      new PlayerActionGameEndProcessed(
							                                      Globals.GameInstance.LocalPlayer));
				                                      }
			                                      });

			Globals.ConnectionMgr.GainXpForGame(princeId, _xpReward.RewardKey, delegate(bool status, string s)
			                                                                   {
				                                                                   ++numHandled;
				                                                                   if (numHandled == 2)
				                                                                   {
					                                                                   Globals.GameInstance.
						                                                                   PlayerActionQueueMgr.
						                                                                   AddLocalPlayerAction
						                                                                   (
							                                                                   new
								                                                                   PlayerActionPlayerEventProcessed
								                                                                   (
								                                                                   Globals.
									                                                                   GameInstance.
									                                                                   LocalPlayer,
								                                                                   this));
					                                                                   Globals.GameInstance.
						                                                                   PlayerActionQueueMgr.
						                                                                   AddLocalPlayerAction
						                                                                   (
							                                                                   new
								                                                                   PlayerActionGameEndProcessed
								                                                                   (
								                                                                   Globals.
									                                                                   GameInstance.
									                                                                   LocalPlayer));
				                                                                   }
			                                                                   });
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			if (Globals.ConnectionMgr == null)
			{
				return;
			}

			if (Globals.ConnectionMgr.PlayerDescription == null)
			{
				return;
			}
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			_xpReward.Save(serializer);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_xpReward = new XPReward();
			// Saves from before the struct existed hold one string here. It is read to keep the
			// read position correct and then dropped, so the reward keeps a freshly constructed
			// XPReward's state.
			if (serializer.SaveVersion < SaveVersion.V_20_XPRewardStruct)
			{
				serializer.GetString();
			}
			else
			{
				_xpReward.Load(serializer);
			}

			// Example: a save in this range with a count of 2 reads two item strings into
			// LootAwarded and sets the loot flag; saves at V_24_STAR or later skip this block.
			if (serializer.SaveVersion < SaveVersion.V_24_STAR && serializer.SaveVersion >= LootAwardedSaveVersion)
			{
				int count = serializer.GetInt();
				List<string> loot = new List<string>(count);
				for (int i = 0; i < count; i++)
				{
					loot.Add(serializer.GetString());
				}
				_xpReward.LootAwarded = loot;
				_triggerLoot = true;
			}
		}
	}
}
