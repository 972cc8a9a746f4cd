/*
 * Starts a tutorial section by putting the game into a known state in Begin. It clears focus
 * locations, selection and highlights, and queues commands that remove post-load objects and set
 * gold, starting spells and cycle lengths. It also switches the active player, sets the starting
 * cycle, hints, recipedia, UI visibility and camera lock, and recalculates creep. It completes in
 * the same call. IsCleared and IsAvailable are plain settable flags; MarkCleared only sets
 * IsCleared.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventSectionMarker : TutorialEvent {
    public bool IsCleared { get; set; }
    public bool IsAvailable { get; set; }

    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public string Title;

    [UsedImplicitly]
    public string SubTitle;

    [UsedImplicitly]
    public int StartingCycle;

    [UsedImplicitly]
    public bool UseInfiniteDay;

    [UsedImplicitly]
    public bool UseHints;

    [UsedImplicitly]
    public bool UseRecipedia;

    [UsedImplicitly]
    public bool VaultButtonVisible;

    [UsedImplicitly]
    public bool GoalAreaVisible;

    [UsedImplicitly]
    public bool LockCameraInput;

    [UsedImplicitly]
    public bool ShowOutsideOfEditor;

    [UsedImplicitly]
    public int PlayerIndex = 1;    // may be unneeded, but keeping it around for now. It gets sent to the server as part of the tutorial command

    [UsedImplicitly]
    public int Gold = 200000;

    [UsedImplicitly]
    public List<string> StartingPlans = new List<string>();

    [UsedImplicitly]
    public bool UpperLeftVisible = true;

    [UsedImplicitly]
    public int NumTicksInNightCycle = 20;

    [UsedImplicitly]
    public int NumTicksInDayCycle = 300;

    public void MarkCleared() {
        IsCleared = true;
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Reset() {
        base.Reset();
    }

    public override string GetAutoDescription() {
        return string.Format("Section Mark: {0}", Key ?? "<unset>");
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        // do a bunch of reset actions to make sure we are in a good state
        tutorialMgr.ClearFocusLocs();
        // Passing null clears the resource panel selection.
        tutorialMgr.GameUI.ResourcePanel.SetSelectedByWODesc(null);

        // remove set up or post load objects
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.ClearPostLoadObjects));

        // The gold command is built before SwitchPlayer and the spells and cycle-length commands
        // after it, so each captures gameInstance.LocalPlayer as it is at that moment.
        PlayerActionTutorialCommand command = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetGold);
        command.AddParam(Gold.ToString());
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(command);

        Globals.GameInstance.SwitchPlayer(PlayerIndex);

        PlayerActionTutorialCommand commandTwo = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetSpells);
        // hack, should let the command have a more natural serialization thing going
        commandTwo.AddParam(PlayerActionTutorialCommand.SetSpellsType.Replace.ToString());
        // With no starting plans, the command carries only the Replace mode.
        foreach (string plan in StartingPlans) {
            commandTwo.AddParam(plan);
        }
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(commandTwo);

        PlayerActionTutorialCommand commandThree = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetCycleLengths);
        // Night length goes first and day second; with the defaults the parameters are "20" then
        // "300".
        commandThree.AddParam(NumTicksInNightCycle.ToString());
        commandThree.AddParam(NumTicksInDayCycle.ToString());
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(commandThree);

        tutorialMgr.ClearStaticInfo();

        gameInstance.GameProcessing.SetCycle(StartingCycle, UseInfiniteDay);

        gameInstance.Game.World.ClearTutorialHighlightLocs();

        gameInstance.HintMgr.SetActive(UseHints);

        gameInstance.GameInputMgr.RecipediaOnHarvestableClick = UseRecipedia;

        tutorialMgr.GameUI.SetUIVisibility(GameUI.GameUIType.UpperLeft, null, UpperLeftVisible);

        tutorialMgr.GameUI.SetUIVisibility(GameUI.GameUIType.VaultButton, null, VaultButtonVisible);

        // The grid is reset and the object-side creep state cleared before flagging and updating,
        // so creep is rebuilt from scratch in this call instead of carrying over.
        gameInstance.Game.World.CreepGrid.ResetForFullRecalc();
        gameInstance.Game.WorldObjectsMgr.ClearForFullCreepRecalc();
        gameInstance.Game.World.CreepGrid.NeedsUpdate = true;
        gameInstance.Game.World.CreepGrid.Update(gameInstance.Game);

        // The score updater holds its own Game, whose creep grid is flagged and updated separately
        // here, without the reset step.
        gameInstance.GameProcessing.ScoreUpdater.Game.World.CreepGrid.NeedsUpdate = true;
        gameInstance.GameProcessing.ScoreUpdater.Game.World.CreepGrid.Update(gameInstance.GameProcessing.ScoreUpdater.Game);

        gameInstance.GameInputMgr.LockCameraInput = LockCameraInput;

        // Key also serves as the analytics key for this section.
        tutorialMgr.SetAnaylticsKey(Key);

        HasCompleted = true;
    }
}
