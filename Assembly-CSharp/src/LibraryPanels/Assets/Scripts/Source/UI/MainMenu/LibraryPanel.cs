/*
 * Library window: showing it increments the LibraryOpened tutorial counter before the base show
 * and the tabs' OnShow, and the Done button hides the "Market" sub-window.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Object = UnityEngine.Object;
using JetBrains.Annotations;

public class LibraryPanel : WindowWithOverlay
{
    [UsedImplicitly]
    public LibraryTabs Tabs;

    public override void OnShow()
    {
        Globals.ConnectionMgr.IncrementPlayerOptionTutorialState("LibraryOpened");
        base.OnShow();

        Tabs.OnShow();
    }

    [UsedImplicitly]
    public void OnDoneButtonClicked()
    {
        Globals.WindowMgr.HideSubWindow("Market");
    }
}
