/*
 * Base for events queued for a player. Each subclass reports its EventType, applies its effect in
 * Process, may show UI in ProcessOnClient, and extends Save and Load after the base handles the
 * event ID. Create turns a stored type back into an empty instance of the matching subclass, ready
 * for Load. A callback set with SetOnProcessed is run by PostProcess.
 */
using System;

namespace LanleVo.Simulation
{
	public abstract class PlayerEvent
	{
		public enum EventType
		{
			GoalAchieved,
			GoalReward,
			ShowTutorialCity,
			WorldsEnd,
			BossTimeExpired,
			BossEncountered,
			BossDefeated,
			BossLootDropped,
			IceTotemSatisfied,
			MiniBossEncountered,
			MiniBossDefeated,
			MiniBossLootDropped,
			TowerBanVote,
			TowerBanned,
			XpReward,
		}

		public enum EventPriority
		{
			Low,
			Normal,
			High,
		}

		/// <summary>
		/// PostProcess clears this before invoking it, so a second PostProcess does nothing unless
		/// a new callback is set, and a callback that sets another one does not lose it.
		/// </summary>
		private Action _onProcessed;

		public abstract EventType Type { get; }
		public abstract void Process(Game game, Player player);

		protected PlayerEvent()
		{
		}

		public int PlayerEventID
		{
			get;
			private set;
		}

		/// <summary>
		/// Subclasses set this in ProcessOnClient when they show a dialog, popup or panel for the
		/// event.
		/// </summary>
		public bool InFlight
		{
			get;
			set;
		}

		public void PostProcess()
		{
			if (_onProcessed != null)
			{
				Action onProcessed = _onProcessed;
				_onProcessed = null;
				onProcessed();
			}
		}

		public void SetOnProcessed(Action onProcessed)
		{
			_onProcessed = onProcessed;
		}

		public virtual void ProcessOnClient(Game game, Player player)
		{
		}

		/// <summary>
		/// The default is that no other event replaces this one; the tower-ban events override it
		/// to match on location.
		/// </summary>
		public virtual bool IsSuperceded(PlayerEvent otherEvent)
		{
			return false;
		}

		public void SetPlayerEventID(int id)
		{
			PlayerEventID = id;
		}

		/// <summary>
		/// Subclasses call the base first, so the ID is always the first field, and Load must read
		/// fields in the same order they were written.
		/// </summary>
		public virtual void Save(Serializer serializer)
		{
			serializer.Add(PlayerEventID);
		}

		public virtual void Load(Serializer serializer)
		{
			PlayerEventID = serializer.GetInt();
		}

		/// <summary>
		/// Both BossLootDropped and MiniBossLootDropped produce PlayerEventMiniBossLootDropped,
		/// whose Type reports BossLootDropped. A value outside the enum returns null.
		/// </summary>
		public static PlayerEvent Create(EventType type)
		{
			switch (type)
			{
				case EventType.GoalReward:
					return new PlayerEventReward();
				case EventType.ShowTutorialCity:
					return new PlayerEventShowTutorialCity();
				case EventType.WorldsEnd:
					return new PlayerEventWorldsEnd();
				case EventType.GoalAchieved:
					return new PlayerEventGoalAchieved();
				case EventType.BossDefeated:
					return new PlayerEventBossDefeated();
				case EventType.BossEncountered:
					return new PlayerEventBossEncountered();
				case EventType.BossLootDropped:
					return new PlayerEventMiniBossLootDropped();
				case EventType.BossTimeExpired:
					return new PlayerEventBossTimeExpired();
				case EventType.IceTotemSatisfied:
					return new PlayerEventIceTotemSatisfied();
				case EventType.MiniBossDefeated:
					return new PlayerEventMiniBossDefeated();
				case EventType.MiniBossEncountered:
					return new PlayerEventMiniBossEncountered();
				case EventType.MiniBossLootDropped:
					return new PlayerEventMiniBossLootDropped();
				case EventType.TowerBanVote:
					return new PlayerEventTowerBanVote();
				case EventType.TowerBanned:
					return new PlayerEventTowerBanned();
				case EventType.XpReward:
					return new PlayerEventXpReward();
				default:
					return null;
			}
		}

	}
}
