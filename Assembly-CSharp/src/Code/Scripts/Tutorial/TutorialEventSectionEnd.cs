/*
 * Reports the end of the section named Key to the tutorial manager and completes at once; a null
 * Key is passed through as is and shows as <unset> in the description.
 */
using System;
using JetBrains.Annotations;

[Serializable]
public class TutorialEventSectionEnd : TutorialEvent {
    [UsedImplicitly]
    public string Key;

    public override string GetAutoDescription() {
        return string.Format("Section End: {0}", Key ?? "<unset>");
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        tutorialMgr.SetSectionEnded(Key);

        HasCompleted = true;
    }
}
