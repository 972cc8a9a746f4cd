/*
 * Tutorial step that, on begin, asks the manager's GameUI to show or hide the element picked by
 * UIType and UIKey, then completes immediately.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventSetUIVisibility : TutorialEvent
{
	[UsedImplicitly] public GameUI.GameUIType UIType;
	[UsedImplicitly] public String UIKey;
	[UsedImplicitly] public bool Visible;
	public override String GetAutoDescription()
	{
		return String.Format("Set UI Visibility {0} ({1}): {2}", UIType, UIKey, Visible);
	}
	public override void DoOffsetLocFixups(int offsetX, int offsetY)
	{
		base.DoOffsetLocFixups(offsetX, offsetY);
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);
		// The manager's GameUI property finds the UI by tag on first use and asserts that it
		// exists.
		tutorialMgr.GameUI.SetUIVisibility(UIType, UIKey, Visible);
		HasCompleted = true;
	}
}
