/*
 * Step that shows one hint prompt, either at a cell or attached to a world object. Begin resolves
 * the target from the last focus location with FocusLocKey, or from X and Y. When AnchorOnObject
 * is set, Begin also picks the object to follow. A missing target completes the step immediately.
 * Process shows the prompt once: at once for a cell, or when the anchor object has a GameObject
 * and a location. On every call Process also updates the prompt's OK button and may pause once
 * conditions are met.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
// ReSharper disable InconsistentNaming

[Serializable]
public class TutorialEventHintPrompt : TutorialEventHintPromptBase
{
    [UsedImplicitly] public int X;
    [UsedImplicitly] public int Y;
    [UsedImplicitly] public bool AnchorOnObject;
    [UsedImplicitly] public string FocusLocKey;
    /// <summary>
    /// When true, the camera is moved to the prompt's location as the prompt starts.
    /// </summary>
    [UsedImplicitly] public bool PanCamera = false;

    /// <summary>
    /// Ensures the prompt is shown only once after each Begin.
    /// </summary>
    private bool _started = false;
    private WorldObject _anchorObject;
    private WorldLoc _loc;
    private HintPrompt _hintPrompt;
    /// <summary>
    /// Ensures the pause-on-conditions check pauses the game only once after each Begin.
    /// </summary>
    private bool _hasPausedCycle = false;

    public override string GetAutoDescription()
    {
        return String.Format("Prompt: ({0}, {1})  {2}", X, Y, LargeText);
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
        _started = false;
        _hasPausedCycle = false;
        _loc = new WorldLoc(X, Y);
        _anchorObject = null;
        if (!String.IsNullOrEmpty(FocusLocKey))
        {
            // FindLast means that when keys are duplicated, the most recently added entry wins.
            TutorialMgrFocusLoc focusLoc = tutorialMgr.FocusLocs.FindLast(mgrFocusLoc => mgrFocusLoc.Key == FocusLocKey);
            {
                if (focusLoc == null)
                {
                    this.HasCompleted = true;
                    return;
                }
                // If the focus location has no WorldObject, _anchorObject stays null and Process
                // shows the prompt at the X, Y cell instead.
                if (AnchorOnObject)
                {
                    _anchorObject = focusLoc.WorldObject;
                }
                else
                {
                    _loc = focusLoc.Loc;
                }
            }
        }
        else
        {
            // Without a key, anchoring uses the terrain object at (X, Y). If there is no object or
            // it has no GameObject, the step completes.
            if (AnchorOnObject)
            {
                TerrainObject to = gameInstance.Game.World.GetTerrainObject(_loc);
                if (to == null || to.GameObject == null)
                {
                    this.HasCompleted = true;
                    return;
                }
                _anchorObject = to;
            }
        }
    }

    /// <summary>
    /// After the base cleanup, pauses if conditions are met and this step has not already paused.
    /// </summary>
    public override void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.End(gameInstance, tutorialMgr);

        if (PauseOnConditionsMet && HasMetConditions && !_hasPausedCycle)
        {
            PauseCycle(gameInstance);
            _hasPausedCycle = true;
        }
    }


    /// <summary>
    /// Asserts it runs at most once per Begin. When Block is off, the step completes as soon as the
    /// prompt starts.
    /// </summary>
    private void SetStarted(GameInstance gameInstance, TutorialMgr tutorialMgr, WorldLoc loc)
    {
        Assert.Test(!_started, "!_started");
        _started = true;
        if (ClearCurrentPrompts)
        {
            tutorialMgr.ClearPrompts();
        }
        if (!Block)
        {
            this.HasCompleted = true;
        }

        if (PanCamera)
        {
            gameInstance.CameraController.FocusOnWorldLoc(loc, true);
        }
        
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
    { 
        
        if (_hintPrompt != null)
        {
            // The OK button is enabled when all conditions are met, or when clicking is not gated
            // on them.
            _hintPrompt.SetOKEnabled(HasMetConditions || DisallowClickUntilConditionsMet == false);
        }

        if (PauseOnConditionsMet && HasMetConditions && !_hasPausedCycle)
        {
            PauseCycle(gameInstance);
            _hasPausedCycle = true;
        }

        // Once started, only the OK-button and pause checks above run.
        if (_started)
        {
            return;
        }

        if (_anchorObject != null)
        {
            // Until the anchor has a GameObject and a location, each call returns without showing
            // anything.
            if (_anchorObject.GameObject != null && _anchorObject.Loc != null)
            {
                SetStarted(gameInstance, tutorialMgr, _anchorObject.Loc);
                // The bounce distance passed to ShowPrompt is 0 when UseBounce is off.
                this.SetupForGlobalClick(gameInstance);
                _hintPrompt = tutorialMgr.ShowPrompt(this, HintStyle, LargeText, SmallText, ClickText, 
                    HintPromptAnchor, _anchorObject.GameObject, Offset, UseBounce ? BounceDistance : 0, BounceTiming, BounceDelay, () => { this.HasCompleted = true; }, Block);
            }
        }
        else
        {
            SetStarted(gameInstance, tutorialMgr, _loc);
            this.SetupForGlobalClick(gameInstance);
            _hintPrompt = tutorialMgr.ShowPrompt(this, HintStyle, LargeText, SmallText, ClickText, 
                HintPromptAnchor, _loc, Offset, UseBounce ? BounceDistance : 0, BounceTiming, BounceDelay, () => { this.HasCompleted = true; }, Block);
        }
    }
}
