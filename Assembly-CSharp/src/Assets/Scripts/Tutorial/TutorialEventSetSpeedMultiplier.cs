/*
 * Tutorial step that queues a set-speed command for the local player, with SpeedMultiplier as its
 * one text parameter, and completes without waiting for the command to be applied.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventSetSpeedMultiplier : TutorialEvent
{
	[UsedImplicitly] public int SpeedMultiplier = 1;
	public override String GetAutoDescription()
	{
		return String.Format("SpeedMultiplier: {0}", SpeedMultiplier);
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		PlayerActionTutorialCommand playerActionTc = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetSpeed);
		// The multiplier is sent as text, e.g. 1 becomes "1".
		playerActionTc.AddParam(SpeedMultiplier.ToString());
		gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(playerActionTc);
		HasCompleted = true;
	}
}
