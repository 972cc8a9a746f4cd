/*
 * Satisfied by a good-tracking event from the local player that matches Type and, when it is set,
 * GoodKey. Begin subscribes OnGoodTrackingEvent and End unsubscribes it. Process does nothing
 * because the handler does all the work.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialConditionGood : TutorialCondition
{
	[Serializable]
	public enum FocusLocAssignment
	{
		UseFromLoc,
		UseToLoc
	}
	
	[UsedImplicitly] public GoodTrackingEvent Type;
	[UsedImplicitly] public string GoodKey;
	[UsedImplicitly] public FocusLocAssignment FocusLocAssignmentType;
	[UsedImplicitly] public bool UseTutorialWOs;
	[UsedImplicitly] public bool UseToLoc;
	[UsedImplicitly] public int ToLocX;
	[UsedImplicitly] public int ToLocY;

	public override string GetAutoDescription()
	{
		return string.Format("Good {0} {1}", Type, GoodKey);
	}

	private void OnGoodTrackingEvent(Player player, GoodTrackingEvent eventType, GoodDesc goodDesc,
		WorldObject woFrom, WorldObject woTo, int amt)
	{
		if (HasBeenSatisified)
			return;

		// Each object that is present must match UseTutorialWOs; a null source or destination
		// skips its own check.
		if (woFrom != null && woFrom.IsTutorialObject != UseTutorialWOs)
			return;

		if (woTo != null && woTo.IsTutorialObject != UseTutorialWOs)
			return;

		if (eventType != Type)
			return;

		// With UseToLoc set, only events whose destination sits on cell (ToLocX, ToLocY) count.
		if (UseToLoc)
		{
			if (woTo == null)
				return;

			if (woTo.Loc == null)
				return;

			if (!woTo.Loc.IsSameCell(new WorldLoc(ToLocX, ToLocY)))
				return;
		}

		// The focus target is taken before the GoodKey check, so an event for another good of the
		// same type still updates Loc and WorldObject.
		switch (FocusLocAssignmentType)
		{
			case FocusLocAssignment.UseFromLoc:
				if (woFrom != null)
				{
					Loc = woFrom.Loc;
					WorldObject = woFrom;
				}
				break;
			case FocusLocAssignment.UseToLoc:
				if (woTo != null)
				{
					Loc = woTo.Loc;
					WorldObject = woTo;
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		// Set if this is the half of the equation that we want to do the focus mgr
		if (String.IsNullOrEmpty(GoodKey) || GoodKey == goodDesc.Key)
		{
			// An empty GoodKey accepts any good. Once the step is satisfied, later events return
			// at the top of the handler.
			HasBeenSatisified = true;
		}
	}

	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);
		gameInstance.LocalPlayer.AddGoodTrackingHandler(OnGoodTrackingEvent);
	}

	public override void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.End(gameInstance, tutorialMgr);
		gameInstance.LocalPlayer.RemoveGoodTrackingHandler(OnGoodTrackingEvent);
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
	}
}
