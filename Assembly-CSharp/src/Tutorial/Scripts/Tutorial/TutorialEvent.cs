/*
 * Base class for a serialized tutorial step: it sets up the game when the step starts and restores
 * it when the step ends. InternalBegin applies the shared settings and then records StartTime.
 * Those settings are player input blocking, auto-pause, mouseovers, hints, static text, the helper
 * arrow and highlighted cells. InternalEnd undoes the pause, mouseover, hint and input changes.
 * Subclasses override Begin, Process and End, and report completion by setting HasCompleted. End
 * runs, then clears, any cleanup actions registered during the step. Conditions are driven through
 * BeginConditions, ProcessConditions and EndConditions, and HasMetConditions reports whether every
 * one is satisfied.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

[Serializable]
public class TutorialEvent : TutorialEntry
{
    /// <summary>
    /// When false, player actions are switched off in InternalBegin and switched back on in
    /// InternalEnd.
    /// </summary>
    [UsedImplicitly] public bool AllowLocalPlayerActions;
    /// <summary>
    /// When true, the game is paused at begin and unpaused at end. When false, DoAutoPause unpauses
    /// in both cases.
    /// </summary>
    [UsedImplicitly] public bool AutoPauseCycle = true;
    /// <summary>
    /// Seconds after StartTime before HasCompletedMinTiming turns true.
    /// </summary>
    [UsedImplicitly] public float MinTiming;
    [UsedImplicitly] public bool EnableHints;
    [UsedImplicitly] public bool EnableMouseovers;
    /// <summary>
    /// HasMetConditions needs every entry satisfied. An empty list counts as met, because
    /// TrueForAll returns true on an empty list.
    /// </summary>
    [UsedImplicitly] public List<TutorialCondition> Conditions = new List<TutorialCondition>();
    [UsedImplicitly] public StaticTextOperation StaticTextOperation;
    [UsedImplicitly] public string BigStaticText;
    [UsedImplicitly] public string SmallStaticText;
    [UsedImplicitly] public SetHelperArrowAction HelpArrowAction;
    /// <summary>
    /// Cell coordinates for the helper arrow, used when HelpArrowAction is Set. DoOffsetLocFixups
    /// shifts them.
    /// </summary>
    [UsedImplicitly] public int HelpArrowX;
    [UsedImplicitly] public int HelpArrowY;
    [UsedImplicitly] public SetHighlightLocAction HighlightLocAction;
    /// <summary>
    /// In InternalBegin each entry is cast to int cell coordinates, which truncates toward zero, so
    /// (3.7, 2.2) becomes cell (3, 2).
    /// </summary>
    [UsedImplicitly] public List<Vector2> HighlightLocs = new List<Vector2>();
    
    /// <summary>
    /// Set from Time.time as the last step of InternalBegin. It stays 0 until then.
    /// </summary>
    public float StartTime { get; private set; }
    public bool HasCompleted { get; protected set; }
    /// <summary>
    /// For example, with StartTime 10 and MinTiming 2.5 this is true from Time.time 12.5 onward.
    /// With MinTiming 0 it is true as soon as the step has begun.
    /// </summary>
    public bool HasCompletedMinTiming
    {
        get { return Time.time >= StartTime + MinTiming; }
    }
   

    /// <summary>
    /// On top of the base reset, this clears HasCompleted so the step can run again.
    /// </summary>
    public override void ClearManagerHasHandled()
    {
        base.ClearManagerHasHandled();
        HasCompleted = false;
    }

    /// <summary>
    /// Actions registered while the step runs. DoCleanup runs them once and discards them when End
    /// is called.
    /// </summary>
    private readonly List<System.Action> _cleanupActions = new List<System.Action>();

    public void AddCleanupAction(System.Action action)
    {
        _cleanupActions.Add(action);
    }

    /// <summary>
    /// Shifts the stored cell coordinates by a map offset. Overrides call this base so the helper
    /// arrow moves along with their own coordinates.
    /// </summary>
    public virtual void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        HelpArrowX += offsetX;
        HelpArrowY += offsetY;
    }

    private void DoCleanup()
    {
        // Actions run in the order they were added. The list is cleared afterwards, so a second
        // End does not run them again.
        foreach (System.Action a in _cleanupActions)
        {
            a();
        }

        _cleanupActions.Clear();
    }
    

    public bool HasMetConditions
    {
        get { return this.Conditions.TrueForAll(condition => condition.HasBeenSatisified); }
    }

    /// <summary>
    /// Besides the base reset, clears completion and resets each condition so the step can be
    /// replayed.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        this.HasCompleted = false;
        foreach (TutorialCondition c in this.Conditions)
        {
            c.Reset();
        }
    }

    public void PauseCycle(GameInstance gameInstance)
    {
        gameInstance.Game.Paused = true;
    }

    public void UnPauseCycle(GameInstance gameInstance)
    {
        gameInstance.Game.Paused = false;
    }
    
    public void SetAllowLocalPlayerActions(GameInstance gameInstance, bool onoff)
    {
        gameInstance.PlayerActionQueueMgr.SetAllowPlayerActions(onoff);
    }

    /// <summary>
    /// With AutoPauseCycle off the game is unpaused whatever onoff says. Otherwise true pauses and
    /// false unpauses. Subclasses override this to skip the pause at begin.
    /// </summary>
    public virtual void DoAutoPause(GameInstance gameInstance, bool onoff)
    {
        if (AutoPauseCycle == false)
        {
            UnPauseCycle(gameInstance);
            return;
        }

        if (onoff)
        {
            PauseCycle(gameInstance);
        }
        else
        {
            UnPauseCycle(gameInstance);
        }
    }

    public virtual void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
    }

    /// <summary>
    /// Overrides must call this base, or the registered cleanup actions never run.
    /// </summary>
    public virtual void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        DoCleanup();
    }

    public virtual void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
    }

    /// <summary>
    /// Applies the step's shared settings. An enum value outside the listed cases throws
    /// ArgumentOutOfRangeException, and StartTime is then left unchanged. StartTime is set last, so
    /// timing checks count from after all setup.
    /// </summary>
    public void InternalBegin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        if (AllowLocalPlayerActions == false)
        {
            SetAllowLocalPlayerActions(gameInstance, false);
        }

        DoAutoPause(gameInstance, true);

        if (EnableMouseovers == false)
        {
            Globals.MouseoverMgr.DisableMouseovers();
        }

        // Hints follow EnableHints here, and InternalEnd always turns them off.
        gameInstance.HintMgr.SetActive(EnableHints);

        switch (StaticTextOperation)
        {
            case StaticTextOperation.Nothing:
                break;
            case StaticTextOperation.Set:
                // Set passes both texts, while Add passes only BigStaticText.
                tutorialMgr.SetStaticInfo(BigStaticText, SmallStaticText);
                break;
            case StaticTextOperation.Add:
                tutorialMgr.AddStaticInfo(BigStaticText);
                break;
            case StaticTextOperation.Clear:
                tutorialMgr.ClearStaticInfo();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (HelpArrowAction)
        {
            case SetHelperArrowAction.Nothing:
                break;
            case SetHelperArrowAction.Clear:
                gameInstance.MasterRenderMgr.ClearHelperArrow();
                break;
            case SetHelperArrowAction.Set:
                gameInstance.MasterRenderMgr.SetHelperArrow(new LanleVo.Simulation.WorldLoc(HelpArrowX, HelpArrowY));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (HighlightLocAction)
        {
            case SetHighlightLocAction.Nothing:
                break;
            case SetHighlightLocAction.Set:
                // Set clears the current highlights first, so it replaces them. Add keeps the
                // existing ones.
                gameInstance.Game.World.ClearTutorialHighlightLocs();
                foreach (Vector2 v in HighlightLocs)
                {
                    LanleVo.Simulation.WorldLoc loc = new LanleVo.Simulation.WorldLoc((int)v.x, (int)v.y);
                    gameInstance.Game.World.AddTutorialHighlightLoc(loc);
                }
                break;
            case SetHighlightLocAction.Add:
                foreach (Vector2 v in HighlightLocs)
                {
                    LanleVo.Simulation.WorldLoc loc = new LanleVo.Simulation.WorldLoc((int)v.x, (int)v.y);
                    gameInstance.Game.World.AddTutorialHighlightLoc(loc);
                }
                break;
            case SetHighlightLocAction.Clear:
                gameInstance.Game.World.ClearTutorialHighlightLocs();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        this.StartTime = Time.time;

    }

    /// <summary>
    /// Mouseovers are re-enabled even if this step never disabled them. Player actions are restored
    /// only if this step turned them off.
    /// </summary>
    public void InternalEnd(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        DoAutoPause(gameInstance, false);
        Globals.MouseoverMgr.EnableMouseovers();
        gameInstance.HintMgr.SetActive(false);
        
        if (AllowLocalPlayerActions == false)
        {
            SetAllowLocalPlayerActions(gameInstance, true);
        }
    }

    /// <summary>
    /// Forwards Begin to each condition in list order. EndConditions and ProcessConditions below
    /// work the same way.
    /// </summary>
    public void BeginConditions(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        foreach (TutorialCondition c in Conditions)
        {
            c.Begin(gameInstance, tutorialMgr);
        }
    }

    public void EndConditions(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        foreach (TutorialCondition c in Conditions)
        {
            c.End(gameInstance, tutorialMgr);
        }
    }

    public void ProcessConditions(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        foreach (TutorialCondition c in Conditions)
        {
            c.Process(gameInstance, tutorialMgr);
        }
    }
}
