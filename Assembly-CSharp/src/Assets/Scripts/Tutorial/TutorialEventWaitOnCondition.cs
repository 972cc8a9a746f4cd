/*
 * Step with no action of its own: it completes at once, so the manager moves on only when its
 * conditions and minimum timing are met.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventWaitOnCondition : TutorialEvent
{
	public override String GetAutoDescription()
	{
		return String.Format("Wait on Condition");
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		HasCompleted = true;
	}
}
