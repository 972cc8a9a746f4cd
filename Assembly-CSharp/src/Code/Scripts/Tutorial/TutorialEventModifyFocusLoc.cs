/*
 * Adds, replaces, removes or clears the tutorial manager's focus locations. Add and Replace
 * register the cell at LocX/LocY under Key, together with whatever terrain object is there. When
 * AntAtLocHome is set and the cell holds an ant node, Begin leaves the event open, and Process
 * polls until the node has an ant, then registers the ant instead. Replace is Add preceded by
 * clearing every existing focus location.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventModifyFocusLoc : TutorialEvent {
    public enum Operation {
        Add,
        Replace,
        Remove,
        Clear,
    }

    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public Operation FocusOperation;

    [UsedImplicitly]
    public int LocX;

    [UsedImplicitly]
    public int LocY;

    [UsedImplicitly]
    public bool AntAtLocHome;

    public override string GetAutoDescription() {
        return string.Format("Focus Loc: {0} ({1},{2}) AntAtLocHome={3}", Key, LocX, LocY, AntAtLocHome);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
        LocX += offsetX;
        LocY += offsetY;
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        // Clearing first and then falling through to the Add branch is what makes Replace swap out
        // all focus locations rather than append to them.
        if (FocusOperation == Operation.Replace) {
            tutorialMgr.ClearFocusLocs();
        }

        switch (FocusOperation) {
            case Operation.Add:
            case Operation.Replace:
                // cache the value, unless we need an antAtLocHome, in which case we need to wait until the ant is home
                WorldLoc newLoc = new WorldLoc(LocX, LocY);
                TerrainObject worldObject = gameInstance.Game.World.GetTerrainObject(newLoc);
                // An empty cell still becomes a focus location, just without an object attached.
                if (worldObject == null) {
                    tutorialMgr.AddFocusLoc(Key, newLoc, null);

                    HasCompleted = true;
                } else if (AntAtLocHome == false) {
                    tutorialMgr.AddFocusLoc(Key, newLoc, worldObject);

                    HasCompleted = true;
                } else {
                    WOAntNode node = worldObject as WOAntNode;
                    // When AntAtLocHome is requested but the object is not an ant node, the event
                    // finishes without adding any focus location; for an ant node it stays open
                    // for Process.
                    if (node == null) {
                        HasCompleted = true;
                    }
                }
                break;
            case Operation.Remove:
                // An empty Key removes by cell; otherwise the key decides and LocX/LocY are
                // ignored.
                if (string.IsNullOrEmpty(Key)) {
                    tutorialMgr.RemoveFocusLoc(new WorldLoc(LocX, LocY));
                } else {
                    tutorialMgr.RemoveFocusLoc(Key);
                }

                HasCompleted = true;

                break;
            case Operation.Clear:
                tutorialMgr.ClearFocusLocs();

                HasCompleted = true;

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        // Process is expected only for an open Add or Replace event with AntAtLocHome set, the one
        // case that Begin leaves incomplete.
        Assert.Test(AntAtLocHome == true);
        Assert.Test(FocusOperation == Operation.Add || FocusOperation == Operation.Replace);

        WorldLoc newLoc = new WorldLoc(LocX, LocY);
        WOAntNode node = gameInstance.Game.World.GetTerrainObject(newLoc) as WOAntNode;
        // If the node has gone since Begin, give up without adding a focus location.
        if (node == null) {
            HasCompleted = true;
            return;
        }

        WOAnt ant = node.GetFirstAnt();
        if (ant == null) {
            // we're still waiting for the ant to be created (i.e. building is complete)
            return;
        }

        tutorialMgr.AddFocusLoc(Key, newLoc, ant);

        HasCompleted = true;
    }
}
