/*
 * Satisfied when, during the cycle equal to CycleCheck, the local player's current score is at
 * least Score. In any other cycle, Process checks nothing.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TutorialConditionScore : TutorialCondition
{
	[UsedImplicitly] public int Score;
	[UsedImplicitly] public int CycleCheck = 1;

	public override string GetAutoDescription()
	{
		return string.Format("Score: {0}", Score);
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (gameInstance.Game.CurrCycleIncrementAcrossPhases == CycleCheck)
		{
			if (gameInstance.GameProcessing.ScoreUpdater.GetCurrentScore(gameInstance.LocalPlayer.PlayerIndex) >=
			    Score)
			{
				HasBeenSatisified = true;
			}
		}
	}
}
