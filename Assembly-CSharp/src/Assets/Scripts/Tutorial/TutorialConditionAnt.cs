/*
 * Satisfied when an ant taken from a focus location has moved, optionally onto the cell of a
 * destination terrain object. Begin looks up the ant or its home by AntOrHomeFocusLocKey and the
 * destination by DestFocusLocKey. Process then checks on each call.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class TutorialConditionAnt : TutorialCondition
{
	[UsedImplicitly] public string AntOrHomeFocusLocKey;
	[UsedImplicitly] public string DestFocusLocKey;
	private WOAntNode _antHome;
	private WOAnt _ant;
	private TerrainObject _destTO;

	public override string GetAutoDescription()
	{
		return String.Format("AntOrHomeFocusLocKey: {0} DestFocusLoc: {1}", AntOrHomeFocusLocKey, DestFocusLocKey);
	}

	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);

		_ant = null;
		_destTO = null;
		_antHome = null;

		TutorialMgrFocusLoc focusLoc = tutorialMgr.FocusLocs.Find(loc => loc.Key == AntOrHomeFocusLocKey);
		if (focusLoc == null)
			return;

		// Both casts run, so the focus object may be either an ant home or an ant.
		_antHome = focusLoc.WorldObject as WOAntNode;
		_ant = focusLoc.WorldObject as WOAnt;
		if (_ant == null && _antHome == null)
			return;

		TutorialMgrFocusLoc destFocus = tutorialMgr.FocusLocs.Find(loc => loc.Key == DestFocusLocKey);
		if (destFocus == null)
			return;

		// A missing destination, or one that is not a terrain object, leaves _destTO null, and
		// then any move satisfies the step.
		_destTO = destFocus.WorldObject as TerrainObject;
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (_ant == null && _antHome == null)
			return;

		if (_antHome == null && _ant != null && _ant.WorldObjectState != WorldObjectState.Alive)
			return;

		if (_antHome != null)
		{
			// With a home, the ant is read again on each call, so whichever ant is first at that
			// moment is the one checked.
			_ant = _antHome.GetFirstAnt();
		}

		if (_ant == null)
			return;

		if (!_ant.HasMoved)
			return;

		if (_destTO == null || _ant.Loc.IsSameCell(_destTO.Loc))
		{
			Loc = _ant.Loc;
			WorldObject = _ant;
			HasBeenSatisified = true;
		}
	}
}
