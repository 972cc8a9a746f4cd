/*
 * Handles a boss being beaten. Process does nothing; ProcessOnClient ends the game as a win, sends
 * a map_won analytics event and shows the map's completion dialogs, then the Victory panel bound
 * to this event. In edit mode or map testing, only the dialogs are shown. Save writes the boss key
 * and the goals-completed count.
 */
using System;
using UnityEngine;

namespace LanleVo.Simulation
{
	public class PlayerEventBossDefeated : PlayerEvent
	{
		public PlayerEventBossDefeated()
		{
		}

		public PlayerEventBossDefeated(string bossKey, int numGoalsCompleted)
		{
			BossKey = bossKey;
			GoalsCompleted = numGoalsCompleted;
		}

		public string BossKey
		{
			get;
			private set;
		}

		public int GoalsCompleted
		{
			get;
			private set;
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return EventType.BossDefeated;
			}
		}

		public override void Process(Game game, Player player)
		{
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			if (game.IsEditMode || game.MapTesting)
			{
				InFlight = true;
				Globals.GameInstance.ShowDialogs(
					game.MapDesc.CompletionDialogs,
					() => { }); // noop
				return;
			}

			// Message handling is paused before the open-window check below, so it stays paused
			// even when that check returns early.
			Globals.GameInstance.GameInstanceMessageHandler.PauseGameMessages = true;

			// If we're already showing some window then bail out, someone is probably just trying to win the game once for us
			if (Globals.WindowMgr.CurrSubWindow != null)
			{
				return;
			}

			// Rolls back pending local actions and blocks new ones before the game is marked won.
			Globals.GameInstance.PlayerActionQueueMgr.UndoLocalActions(false);
			Globals.GameInstance.PlayerActionQueueMgr.SetAllowPlayerActions(false);

			game.EndGame(true);
			player.ChangeCounter++;

			// True when the map is one of the required maps; used only to tag the analytics
			// subtype as tutorial or normal.
			bool tutorial = game.Config.MapDescMgr.IsRequiredMap(null, game.GameDescription.MapShortDesc.Key);

			KontagentApi.Instance.TrackCustomEvent("map_won",
				new KontagentApi.CustomEventParams
				{
					subtype1 = "map",
					subtype2 = tutorial ? "tutorial" : "normal",
					subtype3 = game.GameDescription.MapShortDesc.Key,
				}, string.Empty);

			InFlight = true;
			// Sub-windows stay blocked while the completion dialogs run. The callback unblocks
			// them just before it opens Victory.
			Globals.WindowMgr.DisallowSubWindows = true;

			Globals.GameInstance.ShowDialogs(
				game.MapDesc.CompletionDialogs,
				() =>
			    {
					Globals.WindowMgr.DisallowSubWindows = false;
					if (Globals.WindowMgr.ShowSubWindow("Victory"))
					{
						Assert.Test(Globals.WindowMgr.CurrSubWindow != null);
						GameObject victoryObject = Globals.WindowMgr.CurrSubWindow.GameObject;
						VictoryPanel victoryPanel = victoryObject.GetComponent<VictoryPanel>();
						victoryPanel.SetupEvent(this);
					}
				});			
		} // ProcessOnClient

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(BossKey);
			serializer.Add(GoalsCompleted);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			BossKey = serializer.GetString();
			// Older saves have no count here, so it is set to 0 to keep the read position correct.
			if (serializer.SaveVersion >= SaveVersion.V_14_SoulMines)
			{
				GoalsCompleted = serializer.GetInt();
			}
			else
			{
				GoalsCompleted = 0;
			}
		}
	}
}
