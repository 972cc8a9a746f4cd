/*
 * Satisfied when a named sub-window becomes the current one, or stops being current, depending on
 * ConditionType.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TutorialConditionUI : TutorialCondition
{
	public enum ConditionTypeEnum
	{
		Shown,
		Hidden
	}

	[UsedImplicitly] public string SubWindowName;
	[UsedImplicitly] public ConditionTypeEnum ConditionType;

	public override string GetAutoDescription()
	{
		return string.Format("UI {0}: {1}", ConditionType, SubWindowName);
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (ConditionType == ConditionTypeEnum.Shown)
		{
			// With no current sub-window, Shown cannot be met on this call.
			if (Globals.WindowMgr.CurrSubWindow == null)
				return;

			if (Globals.WindowMgr.CurrSubWindow.Name == SubWindowName)
			{
				HasBeenSatisified = true;
			}
		}
		else if (ConditionType == ConditionTypeEnum.Hidden)
		{
			// Hidden is met when no sub-window is open or when a differently named one is current.
			if (Globals.WindowMgr.CurrSubWindow == null)
			{
				HasBeenSatisified = true;
			}
			else
			{
				if (Globals.WindowMgr.CurrSubWindow.Name != SubWindowName)
				{
					HasBeenSatisified = true;
				}
			}
		}
	}
}
