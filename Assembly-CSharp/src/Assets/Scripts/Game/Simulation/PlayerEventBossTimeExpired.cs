/*
 * Handles the time limit running out against a boss. Process does nothing, while ProcessOnClient
 * ends the game as a loss and opens the Defeat panel bound to this event. Only the boss key is
 * saved after the base ID.
 */
using System;

namespace LanleVo.Simulation
{
	public class PlayerEventBossTimeExpired : PlayerEvent
	{
		public PlayerEventBossTimeExpired()
		{
		}

		public PlayerEventBossTimeExpired(string bossKey)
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
				return PlayerEvent.EventType.BossTimeExpired;
			}
		}

		public override void Process(Game game, Player player)
		{
		}

		public override void ProcessOnClient(Game game, Player player)
		{
			// The loss and the counter increment happen before the open-window check, so they take
			// effect even when no Defeat panel is shown.
			game.EndGame(false);
			player.ChangeCounter++;

			// If we're already showing some window then bail out, someone is probably just trying to lose the game once for us
			if (Globals.WindowMgr.CurrSubWindow != null)
			{
				return;
			}

			if (Globals.WindowMgr.ShowSubWindow("Defeat"))
			{
				Assert.Test(Globals.WindowMgr.CurrSubWindow != null);
				InFlight = true;
				UnityEngine.GameObject defeatObject = Globals.WindowMgr.CurrSubWindow.GameObject;
				DefeatPanel defeatPanel = defeatObject.GetComponent<DefeatPanel>();
				defeatPanel.SetupEvent(this);
			}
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
