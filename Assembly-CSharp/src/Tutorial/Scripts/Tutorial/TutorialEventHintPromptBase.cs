/*
 * Shared settings and click handling for hint prompt steps: text, anchor, style, offset, bounce,
 * and whether the prompt blocks progress. Begin disables mouseovers and emits an analytics event
 * through the tutorial manager. End runs the base cleanup and re-enables mouseovers. For blocking
 * prompts, SetupForGlobalClick sends clicks anywhere to OnClicked and registers a cleanup that
 * removes the override.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventHintPromptBase : TutorialEvent
{
    [UsedImplicitly] public string LargeText = string.Empty;
    [UsedImplicitly] public string SmallText = string.Empty;
    [UsedImplicitly] public string ClickText = "(click to continue)";
    [UsedImplicitly] public HintPromptAnchor HintPromptAnchor;

    [UsedImplicitly] public TutorialMgr.HintStyle HintStyle;
    [UsedImplicitly] public UnityEngine.Vector2 Offset;
    [UsedImplicitly] public bool UseBounce;
    /// <summary>
    /// Used only when UseBounce is on. Subclasses pass 0 otherwise.
    /// </summary>
    [UsedImplicitly] public int BounceDistance = 25;
    [UsedImplicitly] public float BounceTiming = 0.25f;
    [UsedImplicitly] public float BounceDelay = 4.0f;
    /// <summary>
    /// When false, subclasses mark the step complete as soon as the prompt is set up, and no global
    /// click override is installed.
    /// </summary>
    [UsedImplicitly] public bool Block = true;
    /// <summary>
    /// When true, neither a click nor the OK button completes the step until every condition is
    /// satisfied.
    /// </summary>
    [UsedImplicitly] public bool DisallowClickUntilConditionsMet = false;
    [UsedImplicitly] public bool ClearCurrentPrompts = true;
    [UsedImplicitly] public bool PauseOnConditionsMet = false;

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        Globals.MouseoverMgr.DisableMouseovers();
        tutorialMgr.EmitAnalyticsEvent();
    }

    public override void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.End(gameInstance, tutorialMgr);
        Globals.MouseoverMgr.EnableMouseovers();
    }

    protected void SetupForGlobalClick(GameInstance gameInstance)
    {
        if (Block)
        {
            gameInstance.GameInputMgr.SetClickOverride(this.OnClicked);
            AddCleanupAction(() => gameInstance.GameInputMgr.SetClickOverride(null));
        }
    }

    private void OnClicked(WorldLoc loc, bool rightClick)
    {
        if (!rightClick)
        {
            // Only left clicks count, and only when conditions are met or clicking is not gated on
            // them.
            if (HasMetConditions || this.DisallowClickUntilConditionsMet == false)
            {
                this.HasCompleted = true;
            }
        }
    }
}
