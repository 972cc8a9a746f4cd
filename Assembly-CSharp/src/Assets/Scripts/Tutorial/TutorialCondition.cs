/*
 * Base for tutorial steps that wait for something to happen. Begin starts a step, and subclasses
 * set HasBeenSatisified either in Process or in event handlers. End then applies FocusLocAction to
 * the manager's focus locations, using the Loc and WorldObject that subclasses fill in with
 * whatever satisfied them.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public abstract class TutorialCondition : TutorialEntry
{
	[Serializable]
	public enum FocusLocActionType
	{
		None,
		PreClear,
		Replace,
		Add,
		RemoveByKey,
		RemoveByLoc,
		PostClear
	}

	[UsedImplicitly] public FocusLocActionType FocusLocAction;
	[UsedImplicitly] public string FocusLocKey;

	public WorldLoc Loc { get; protected set; }
	public WorldObject WorldObject { get; protected set; }
	public bool HasBeenSatisified { get; protected set; }
	public override void Reset()
	{
		base.Reset();
		HasBeenSatisified = false;
	}

	public virtual void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		// PreClear is the only action applied at Begin; all the others wait for End.
		if (FocusLocAction == FocusLocActionType.PreClear)
			// Always start by clearing
			tutorialMgr.ClearFocusLocs();

		HasBeenSatisified = false;
	}

	public virtual void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		switch (FocusLocAction)
		{
			case FocusLocActionType.None:
			case FocusLocActionType.PreClear:
				// Nothing to do
				break;

			// Replace clears first, so if neither Loc nor WorldObject was found, the focus list is
			// left empty.
			case FocusLocActionType.Replace:
				tutorialMgr.ClearFocusLocs();
				if (Loc != null || WorldObject != null)
					tutorialMgr.AddFocusLoc(FocusLocKey, Loc, WorldObject);
				break;

			case FocusLocActionType.Add:
				if (Loc != null || WorldObject != null)
					tutorialMgr.AddFocusLoc(FocusLocKey, Loc, WorldObject);
				break;

			case FocusLocActionType.RemoveByKey:
				tutorialMgr.RemoveFocusLoc(FocusLocKey);
				break;

			// Needs Loc; if only WorldObject is set, nothing is removed.
			case FocusLocActionType.RemoveByLoc:
				if (Loc != null)
					tutorialMgr.RemoveFocusLoc(Loc);
				break;

			case FocusLocActionType.PostClear:
				tutorialMgr.ClearFocusLocs();
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public abstract void Process(GameInstance gameInstance, TutorialMgr tutorialMgr);
}
