/*
 * Tutorial step that, on begin, switches every hint event on or off depending on whether its key
 * is in HintKeys, then completes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventSetHints : TutorialEvent
{
	[UsedImplicitly] public List<String> HintKeys = new List<String>();
	public override String GetAutoDescription()
	{
		String result = "Hints: \n";
		foreach (String str in HintKeys)
			result += str.ToString() + "\n";
		return result;
	}
	public override void DoOffsetLocFixups(int offsetX, int offsetY)
	{
		base.DoOffsetLocFixups(offsetX, offsetY);
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);
		foreach (HintEvent he in gameInstance.HintMgr.Events)
		{
			// Every hint is touched, so a key missing from HintKeys deactivates that hint and an
			// empty list switches all hints off.
			he.SetActive(HintKeys.Contains(he.Key));
		}
		HasCompleted = true;
	}
}
