/*
 * Instant step: Begin clears the tutorial manager's prompts and marks itself complete straight
 * away, so nothing happens in Process.
 */
using System;
using JetBrains.Annotations;

[Serializable]
public class TutorialEventClearPrompts : TutorialEvent
{
    public override string GetAutoDescription()
    {
        return "Clear Prompts";
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.Begin(gameInstance, tutorialMgr);
        tutorialMgr.ClearPrompts();
        this.HasCompleted = true;
    }
}
