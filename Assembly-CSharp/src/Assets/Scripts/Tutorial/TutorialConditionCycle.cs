/*
 * Satisfied when the game's cycle counter across phases exactly equals CycleCount, checked on each
 * Process call.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TutorialConditionCycle : TutorialCondition
{
	[UsedImplicitly] public int CycleCount;

	public override string GetAutoDescription()
	{
		return string.Format("Cycle Count: {0}", CycleCount);
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (gameInstance.Game.CurrCycleIncrementAcrossPhases == CycleCount)
		{
			HasBeenSatisified = true;
		}
	}
}
