/*
 * Shows the tutorial section-picker window and finishes once it is closed. Begin resets the
 * started flag and clears static tutorial info. The first Process call opens the window unless
 * another sub-window is already showing, and later calls complete as soon as no sub-window is
 * showing.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventSectionPicker : TutorialEvent {
    private bool _started;

    public bool ForceNoAutoAdvance;

    public override string GetAutoDescription() {
        return string.Format("Section Picker");
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        _started = false;
        tutorialMgr.ClearStaticInfo();
        HasCompleted = true;
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Process(gameInstance, tutorialMgr);

        if (_started == true) {
            // wait for the window to close
            if (Globals.WindowMgr.ShowingSubWindow() == false) {
                HasCompleted = true;
            }
        } else {
            _started = true;

            // If a sub-window is already open, no picker is opened, but _started is already set,
            // so the event still waits for that window to close.
            if (Globals.WindowMgr.ShowingSubWindow() == true) {
                return;
            }

            TutorialWindow win = Globals.WindowMgr.ShowSubWindow("TutorialWindow") as TutorialWindow;
            Assert.Test(win != null, "win != null");
            win.Setup();
        }
    }
}
