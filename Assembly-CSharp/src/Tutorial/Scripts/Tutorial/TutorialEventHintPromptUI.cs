/*
 * Step that shows a hint prompt attached to a UI element found by UIType and ResourceKey. Process
 * checks the game UI on each call until the element exists. It then clears prompts if asked, sets
 * up the global click, pauses if AutoPauseCycle is set, and shows the prompt once. _hasShown,
 * cleared in Reset and OnEnable, stops the prompt from showing again. The DoAutoPause override
 * never pauses at begin.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;


[Serializable]
public class TutorialEventHintPromptUI : TutorialEventHintPromptBase
{
    [UsedImplicitly] public GameUI.GameUIType UIType = GameUI.GameUIType.VaultButton;
    [UsedImplicitly] public string ResourceKey = string.Empty;
    
    private bool _hasShown;

    public override string GetAutoDescription()
    {
        return String.Format("UI Prompt: {0} {1}", UIType, ResourceKey);
    }

    public override void Reset()
    {
        base.Reset();
        _hasShown = false;
    }

    [UsedImplicitly]
    public override void OnEnable()
    {
        base.OnEnable();
        _hasShown = false;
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

        if (_hasShown)
        {
            return;
        }

        GameObject obj = null;

        // While the element is missing, the call returns and the next Process tries again.
        obj = tutorialMgr.GameUI.GetUIGameObject(UIType, ResourceKey);

        if (obj == null)
        {
            return;
        }

        if (ClearCurrentPrompts)
        {
            tutorialMgr.ClearPrompts();
        }

        this.SetupForGlobalClick(gameInstance);
        // A non-blocking step completes here, but its prompt is still shown below.
        if (!Block)
        {
            this.HasCompleted = true;
        }

        if (AutoPauseCycle)
        {
            PauseCycle(gameInstance);

        }

        this._hasShown = true;
        tutorialMgr.ShowPrompt(this, HintStyle, LargeText, SmallText, ClickText,
            HintPromptAnchor, obj, Offset,
            UseBounce ? BounceDistance : 0, BounceTiming, BounceDelay,
            () => { this.HasCompleted = true; }, Block); 
        
    }
}
