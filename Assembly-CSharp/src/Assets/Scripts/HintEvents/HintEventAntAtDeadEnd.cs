/*
 * Shows a hint when one of the local player's ants has moved and is stuck at a dead end, and
 * anchors the hint on that ant's scene object. The last matching ant is checked first, and all
 * world objects are searched only when it no longer qualifies.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventAntAtDeadEnd : HintEvent
{
	public sealed override string Key
	{
		get { return "AntAtDeadEnd"; }
	}

	private WOAnt _currentAnt;

	public HintEventAntAtDeadEnd(HintDescMgr hintDescMgr)
		: base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		System.Predicate<WorldObject> p = wo =>
			wo != null &&
			IsPlayerControlledObject(wo, gameInstance) &&
			wo is WOAnt &&
			(wo as WOAnt).HasMoved &&
			(wo as WOAnt).StuckAtDeadEnd() &&
			(wo as WOAnt).GameObject != null;

		if (p(_currentAnt))
		{
			return true;
		}

		_currentAnt = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(p) as WOAnt;
		return _currentAnt != null;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return _currentAnt.GameObject;
	}
}
