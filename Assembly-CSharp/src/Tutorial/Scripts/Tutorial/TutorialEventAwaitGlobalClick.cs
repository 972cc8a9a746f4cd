/*
 * Tutorial step that completes on the first left click anywhere after TimeBeforeClickAllowed
 * seconds have passed since the step began.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventAwaitGlobalClick : TutorialEvent
{
    public float TimeBeforeClickAllowed = 4f;

    public override string GetAutoDescription()
    {
        return "Await Global Click";
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.Process(gameInstance, tutorialMgr);

        // For example, with StartTime 10 clicks count from 14. After that point, every Process
        // call installs the override again and adds another cleanup action, and each of those
        // actions sets the override back to null at End.
        if (Time.time >= StartTime + TimeBeforeClickAllowed)
        {
            gameInstance.GameInputMgr.SetClickOverride(OnClicked);
            AddCleanupAction(() => gameInstance.GameInputMgr.SetClickOverride(null));
        }
    }

    private void OnClicked(WorldLoc loc, bool rightClick)
    {
        // Right clicks are ignored.
        if (!rightClick)
        {
            this.HasCompleted = true;
        }
    }
}
