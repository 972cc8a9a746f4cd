/*
 * Runs one tutorial switch chosen by Command, such as resetting or pausing the day cycle, toggling
 * hints, infinite day or the harvestable-click recipedia, changing the selected resource,
 * switching the active player, clearing post-load objects or locking all current world objects.
 * All the work happens in Begin, and every recognised command completes in that same call. Param
 * is read only by SetPlayerIndex, as an integer, and by SetSelection, as a world-object key.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventMisc : TutorialEvent {
    public enum TutorialEventCommand {
        ResetCycle,
        PauseCycle,
        UnpauseCycle,
        HintsOn,
        HintsOff,
        ClearPostLoadObjects,
        ClearSelection,
        SetSelection,
        SetPlayerIndex,
        RecipediaOnResourcesOn,
        RecipediaOnResourcesOff,
        InfiniteDayOn,
        InfiniteDayOff,
        LockAllCurrentObjects,
    }

    [UsedImplicitly]
    public TutorialEventCommand Command;

    [UsedImplicitly]
    public string Param;

    public override string GetAutoDescription() {
        return Command.ToString();
    }

    /// <summary>
    /// No locations are stored here, so there is nothing to shift beyond the base event.
    /// </summary>
    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        switch (Command) {
            case TutorialEventCommand.ResetCycle:
                gameInstance.GameProcessing.ForceCycleReset();
                break;
            case TutorialEventCommand.PauseCycle:
                PauseCycle(gameInstance);
                break;
            case TutorialEventCommand.UnpauseCycle:
                UnPauseCycle(gameInstance);
                break;
            case TutorialEventCommand.LockAllCurrentObjects:
                gameInstance.Game.WorldObjectsMgr.LockAllCurrent(true);
                break;
            case TutorialEventCommand.InfiniteDayOn:
                tutorialMgr.SetInfiniteDay(true);
                break;
            case TutorialEventCommand.InfiniteDayOff:
                tutorialMgr.SetInfiniteDay(false);
                break;
            case TutorialEventCommand.RecipediaOnResourcesOff:
                gameInstance.GameInputMgr.RecipediaOnHarvestableClick = false;
                break;
            case TutorialEventCommand.RecipediaOnResourcesOn:
                gameInstance.GameInputMgr.RecipediaOnHarvestableClick = true;
                break;
            case TutorialEventCommand.SetPlayerIndex:
                int playerIndex = 0;
                // A Param that is not an integer, e.g. null or "two", is ignored and the player
                // stays the same; the switch goes through the global game instance rather than the
                // one passed in.
                if (int.TryParse(Param, out playerIndex) == true) {
                    Globals.GameInstance.SwitchPlayer(playerIndex);
                }
                break;
            case TutorialEventCommand.HintsOn:
                gameInstance.HintMgr.SetActive(true);
                break;
            case TutorialEventCommand.HintsOff:
                gameInstance.HintMgr.SetActive(false);
                break;
            case TutorialEventCommand.ClearSelection:
                tutorialMgr.GameUI.ResourcePanel.SetSelectedByWODesc(null);
                break;
            case TutorialEventCommand.SetSelection:
                // The key is looked up for the local player's index; an unknown key leaves the
                // current selection as it is.
                WODesc desc = gameInstance.Game.Config.WODescMgr.GetWODesc(Param, gameInstance.LocalPlayer.PlayerIndex);
                if (desc != null) {
                    tutorialMgr.GameUI.ResourcePanel.SetSelectedByWODesc(desc);
                }
                break;
            case TutorialEventCommand.ClearPostLoadObjects: {
                // This command is queued as a player action rather than applied immediately, so it
                // takes effect when the queue is processed.
                gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.ClearPostLoadObjects));
                break;
            }
            default:
                // Only reached for a Command value outside the enum, e.g. an integer cast to it;
                // the exception means HasCompleted is never set.
                throw new ArgumentOutOfRangeException();
        }

        HasCompleted = true;
    }
}
