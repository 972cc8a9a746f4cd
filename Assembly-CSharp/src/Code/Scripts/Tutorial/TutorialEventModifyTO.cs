/*
 * Sets Lock and LockRotation on one terrain object, found either at LocX/LocY or, when FocusLocKey
 * is non-empty, through the focus location with that key. It acts once in Begin and completes even
 * when no object is found, unlike placement events that wait for the object to appear.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventModifyTO : TutorialEvent {
    [UsedImplicitly]
    public int LocX;

    [UsedImplicitly]
    public int LocY;

    [UsedImplicitly]
    public string FocusLocKey;

    [UsedImplicitly]
    public bool Lock;

    [UsedImplicitly]
    public bool LockRotation;

    public override string GetAutoDescription() {
        return string.Format("Modify TO: ({0}, {1}) {2}", LocX, LocY, FocusLocKey ?? string.Empty);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
        LocX += offsetX;
        LocY += offsetY;
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        TerrainObject to = null;
        // A non-empty FocusLocKey takes precedence, and the stored cell is then ignored.
        if (string.IsNullOrEmpty(FocusLocKey) == true) {
            WorldLoc loc = new WorldLoc(LocX, LocY);
            to = gameInstance.Game.World.GetTerrainObject(loc);
        } else {
            TutorialMgrFocusLoc focusLoc = tutorialMgr.FocusLocs.Find(loc => loc.Key == FocusLocKey);
            if (focusLoc != null) {
                // A focus location whose object is null, or is not a terrain object, leaves this
                // null, so nothing is changed.
                to = focusLoc.WorldObject as TerrainObject;
            }
        }

        if (to != null) {
            to.SetLocked(Lock);
            to.SetLockedRotation(LockRotation);
        }

        HasCompleted = true;
    }
}
