/*
 * Step that shows a hint prompt attached to the first ant of an ant node. Begin finds the node at
 * HomeX, HomeY, or at the last focus location when UseFocsLocIfAvailable is set. Process waits
 * until the node's first ant has moved, pauses if AutoPauseCycle is set, and shows the prompt on
 * that ant. If the ant stops being alive after the prompt starts, the step forgets it and waits
 * for the next first ant. The DoAutoPause override never pauses at begin, so any pause happens
 * only once the ant moves.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventHintPromptAnt : TutorialEventHintPromptBase
{
    [UsedImplicitly] public int HomeX;
    [UsedImplicitly] public int HomeY;
    /// <summary>
    /// Takes the last entry in FocusLocs whatever its key, and only when the list is not empty.
    /// </summary>
    [UsedImplicitly] public bool UseFocsLocIfAvailable;

    private WOAntNode _antNode;
    private WOAnt _ant;
    private bool _started = false;

    public override string GetAutoDescription()
    {
        return String.Format("Ant Prompt: ({0}, {1})  {2}", HomeX, HomeY, LargeText);
    }

    [UsedImplicitly]
    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        base.DoOffsetLocFixups(offsetX, offsetY);
        HomeX += offsetX;
        HomeY += offsetY;
    }

    public override void Reset()
    {
        base.Reset();
        _antNode = null;
        _ant = null;
        _started = false;
    }

    /// <summary>
    /// Does not call base.Begin, so the mouseover disabling and analytics event of the hint-prompt
    /// base do not run for this step.
    /// </summary>
    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        WorldLoc homeLoc = new WorldLoc(HomeX, HomeY);
        if (UseFocsLocIfAvailable && tutorialMgr.FocusLocs.Count > 0)
        {
            homeLoc = tutorialMgr.FocusLocs[tutorialMgr.FocusLocs.Count - 1].Loc;
        }

        if (!Block)
        {
            HasCompleted = true;
        }
        if (ClearCurrentPrompts)
        {
            tutorialMgr.ClearPrompts();
        }
        _started = false;
        _antNode = gameInstance.Game.World.GetTerrainObject(homeLoc) as WOAntNode;
        // A missing node, or one with no GameObject, completes the step. Process keeps returning
        // early only when the node itself is null.
        if (_antNode == null || _antNode.GameObject == null)
        {
            HasCompleted = true;
        }
    }


    public override void DoAutoPause(GameInstance gameInstance, bool onoff)
    {
        if (onoff == false)
        {
            UnPauseCycle(gameInstance);
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        if (_antNode == null)
        {
            return;
        }

        if (_started)
        {
            Assert.Test(_ant != null, "_ant != null");
            // If the ant stops being alive, _started resets, so a later call looks for a new first
            // ant and shows the prompt again.
            if (_ant.WorldObjectState != WorldObjectState.Alive)
            {
                _ant = null;
                _started = false;
            }
            return;
        }

        _ant = _antNode.GetFirstAnt();
        if (_ant == null || _ant.GameObject == null)
        {
            _ant = null;
            return;
        }

        // Waits until the ant has moved before pausing or prompting.
        if (!_ant.HasMoved)
        {
            return;
        }
        if (AutoPauseCycle)
        {
            PauseCycle(gameInstance);
        }
        _started = true;
        // Bounce distance, timing and delay are all 0. No global click override is installed here,
        // so a blocking prompt completes only through its callback.
        tutorialMgr.ShowPrompt(this, HintStyle, LargeText, SmallText, ClickText,
            HintPromptAnchor, _ant.GameObject, Offset,
            0, 0, 0,
            () => { _started = false; this.HasCompleted = true; }, Block); 
    }
}
