/*
 * Final step: when it begins, it asks the game instance to launch the next required content or
 * return to the main menu. It never sets HasCompleted.
 */
using System;

[Serializable]
public class TutorialEventFinished : TutorialEvent
{
    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.Begin(gameInstance, tutorialMgr);
        gameInstance.LaunchNextRequiredOrReturnToMainMenu();
    }
}
