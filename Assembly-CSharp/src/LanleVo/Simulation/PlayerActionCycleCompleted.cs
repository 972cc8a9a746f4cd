/*
 * Carries the results of a completed cycle: a list of per-player entries (prince ID, score,
 * previous score) plus a number of cycles to credit. Save writes the credit count, then the list
 * length, then each entry's three fields; Load reads them back in that order and rebuilds the
 * list. After server authorization, DoAction hands the action to the game through
 * AddPlayerActionCycleCompleted. DoActionPostCycle resets the game's cycle accumulators and tick
 * counter; it is a separate public step that DoAction does not call.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	/// <summary>
	/// One player's result for the cycle; the parameterless constructor exists for Load, which then
	/// fills all three properties.
	/// </summary>
	public class PlayerCycleCompletedInfo
	{
		public PlayerCycleCompletedInfo()
		{
		}

		public PlayerCycleCompletedInfo(string princeID, int score, int prevScore)
		{
			PrinceID = princeID;
			Score = score;
			PrevScore = prevScore;
		}

		public string PrinceID { get; private set; }

		public int Score { get; private set; }

		public int PrevScore { get; private set; }

		public void Save(Serializer serializer)
		{
			serializer.Add(PrinceID);
			serializer.Add(Score);
			serializer.Add(PrevScore);
		}

		public void Load(Serializer serializer)
		{
			PrinceID = serializer.GetString();
			Score = serializer.GetInt();
			PrevScore = serializer.GetInt();
		}
	}


	public class PlayerActionCycleCompleted : PlayerAction
	{
		private List<PlayerCycleCompletedInfo> _infos;

		private int _numCyclesToCredit;

		/// <summary>
		/// Passing null means the action has no acting player.
		/// </summary>
		public PlayerActionCycleCompleted(List<PlayerCycleCompletedInfo> infos, int numCyclesToCredit)
			: base(null)
		{
			_infos = infos;
			_numCyclesToCredit = numCyclesToCredit;
		}

		public PlayerActionCycleCompleted()
		{
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_numCyclesToCredit);
			// The list given to the constructor is held by reference, so any later change to it is
			// saved too; it must not be null here.
			serializer.Add(_infos.Count);
			foreach (PlayerCycleCompletedInfo info in _infos)
			{
				info.Save(serializer);
			}
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_numCyclesToCredit = serializer.GetInt();
			_infos = new List<PlayerCycleCompletedInfo>();
			int count = serializer.GetInt();
			for (int i = 0; i < count; i++)
			{
				PlayerCycleCompletedInfo info = new PlayerCycleCompletedInfo();
				info.Load(serializer);
				_infos.Add(info);
			}
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.CycleCompleted; }
		}

		public void DoActionPostCycle(Game game)
		{
			// The accumulators are updated first and the tick count is zeroed afterwards.
			game.UpdateCycleAccums(false);
			game.CycleTicksAccum = 0;
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			Assert.Test(IsServerAuthorized);
			game.AddPlayerActionCycleCompleted(this);
		}
	}
}
