/*
 * Tutorial step that records a section-start analytics event and opens a message box. It completes
 * only when the box invokes its callback, so the manager stays on this step until then.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventShowDialog : TutorialEvent
{
	[UsedImplicitly] public String Caption = "Caption";
	[UsedImplicitly] public String Body = "Body";
	[UsedImplicitly] public String OK = "OK";
	public override String GetAutoDescription()
	{
		return String.Format("Dialog: {0}", Caption);
	}
	public override void DoOffsetLocFixups(int offsetX, int offsetY)
	{
		base.DoOffsetLocFixups(offsetX, offsetY);
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);
		// Each call uses up one analytics index, so successive dialogs report key_0, key_1 and so
		// on.
		tutorialMgr.EmitAnalyticsEvent();
		PopupManager.ShowMessageBox(Caption, Body, () => HasCompleted = true, PopupPriority.Normal, OK);
	}
}
