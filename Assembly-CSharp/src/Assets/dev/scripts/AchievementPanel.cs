/*
 * Window listing achievements in a scroll list. Showing it empties the list, and the done button
 * hides the Achievements sub-window.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

#pragma warning disable 649

public class AchievementPanel : WindowWithOverlay {
    [UsedImplicitly]
    public GameObject AchievementEntryPrototype;

    [UsedImplicitly]
    public UIScrollList ScrollList;

    private List<string> _achievements;

    public override void OnShow() {
        base.OnShow();
        ScrollList.ClearList(true);
    }

    public void OnDoneButtonClicked() {
        Globals.WindowMgr.HideSubWindow("Achievements");
    }
}
