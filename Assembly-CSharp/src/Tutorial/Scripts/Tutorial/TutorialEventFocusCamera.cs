/*
 * Step that moves the camera to a cell, given either directly by X and Y or through a named focus
 * location. With BlockEvents set, the step completes when the camera's focus callback fires.
 * Otherwise it completes immediately in Begin while the camera moves. If no target can be
 * resolved, it completes without moving the camera.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventFocusCamera : TutorialEvent
{
    /// <summary>
    /// Used only when FocusLocKey is empty.
    /// </summary>
    [UsedImplicitly] public int X;
    [UsedImplicitly] public int Y;
    [UsedImplicitly] public string FocusLocKey;
    [UsedImplicitly] public bool BlockEvents = true;

    public override string GetAutoDescription()
    {
        if (String.IsNullOrEmpty(FocusLocKey))
        {
            return String.Format("Focus Cam: ({0}, {1})", X, Y);
        }

        return String.Format("Focus Cam: {0}", FocusLocKey);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        base.DoOffsetLocFixups(offsetX, offsetY);
        X += offsetX;
        Y += offsetY;
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.Begin(gameInstance, tutorialMgr);
        if (!BlockEvents)
        {
            HasCompleted = true;
        }

        WorldLoc targetLoc = null;
        if (String.IsNullOrEmpty(FocusLocKey))
        {
            targetLoc = new WorldLoc(X, Y);
        }
        else
        {
            // Uses the first entry with the key. It prefers the current location of the entry's
            // world object, and falls back to the entry's stored Loc when there is no object or
            // the object has no location.
            TutorialMgrFocusLoc tutFocusLoc = tutorialMgr.FocusLocs.Find(focusLoc => focusLoc.Key == FocusLocKey);
            if (tutFocusLoc != null)
            {
                if (tutFocusLoc.WorldObject != null)
                {
                    targetLoc = tutFocusLoc.WorldObject.Loc;
                }

                if (targetLoc == null)
                {
                    targetLoc = tutFocusLoc.Loc;
                }
            }
        }

        // A key with no match, or with no usable location, ends the step at once.
        if (targetLoc == null)
        {
            HasCompleted = true;
            return;
        }

        gameInstance.CameraController.FocusOnWorldLoc(targetLoc, true, () =>
            {
                if (BlockEvents)
                {
                    HasCompleted = true;
                }
            });

    }
}
