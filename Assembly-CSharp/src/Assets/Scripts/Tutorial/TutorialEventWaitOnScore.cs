/*
 * Step that completes once the local player's CycleScore reaches Score. The manager calls Process
 * until then, e.g. Score 50 passes at 50 or more.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventWaitOnScore : TutorialEvent
{
	[UsedImplicitly] public int Score;
	public override String GetAutoDescription()
	{
		return String.Format("Wait for score: {0}", Score);
	}
	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (gameInstance.LocalPlayer.CycleScore >= Score)
			HasCompleted = true;
	}
}
