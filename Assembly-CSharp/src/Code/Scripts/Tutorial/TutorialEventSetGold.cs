/*
 * Sets the local player's gold to Gold by queuing a SetGold tutorial command, and completes at
 * once.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventSetGold : TutorialEvent {
    [UsedImplicitly]
    public int Gold;

    public override string GetAutoDescription() {
        return string.Format("Set Gold: {0}", Gold);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        PlayerActionTutorialCommand command = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetGold);
        // Invariant culture keeps the number formatted the same on every machine, e.g. 1500 is
        // sent as "1500".
        command.AddParam(Gold.ToString(CultureInfo.InvariantCulture));
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(command);

        HasCompleted = true;
    }
}
