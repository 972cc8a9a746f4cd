/*
 * Resets the day cycle by queuing a ResetCycle tutorial command as a local player action and
 * completes immediately; the reset happens when the queue runs, not during Begin.
 */
using System;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventResetCycle : TutorialEvent {
    public override string GetAutoDescription() {
        return "Reset Cycle";
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        PlayerActionTutorialCommand command = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.ResetCycle);
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(command);

        HasCompleted = true;
    }
}
