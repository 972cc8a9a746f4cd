/*
 * Runs the game at SpeedMultiplier until the cross-phase cycle counter equals CycleCount, then
 * restores speed 1, pauses and completes.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventPauseAtCycleCount : TutorialEvent {
    [UsedImplicitly]
    public int CycleCount;

    [UsedImplicitly]
    public int SpeedMultiplier = 1;

    public override string GetAutoDescription() {
        return string.Format("Pause at {0} with Speed = {1}", CycleCount, SpeedMultiplier);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        // If the counter is already at the target, finish at once without changing speed or
        // pausing.
        if (gameInstance.Game.CurrCycleIncrementAcrossPhases == CycleCount) {
            HasCompleted = true;
        } else {
            gameInstance.Game.SpeedMultiplier = SpeedMultiplier;
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        // The test is equality, not >=, so completion needs a frame where the counter is exactly
        // CycleCount.
        if (gameInstance.Game.CurrCycleIncrementAcrossPhases == CycleCount) {
            gameInstance.Game.SpeedMultiplier = 1;
            gameInstance.Game.Paused = true;
            HasCompleted = true;
        }
    }
}
