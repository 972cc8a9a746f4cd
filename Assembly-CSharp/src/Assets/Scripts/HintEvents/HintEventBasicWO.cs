/*
 * Generic hint that tracks one world object of type T which the local player controls, has a scene
 * object and passes the subclass's IsValid. The cached object is rechecked with IsValid alone, and
 * all world objects are searched again once it fails.
 */
using LanleVo.Simulation;
using UnityEngine;

public abstract class HintEventBasicWO<T> : HintEvent where T : WorldObject
{
	public abstract bool IsValid(T wo, GameInstance gameInstance, GameUI gameUI);
	private WorldObject _current;

	public HintEventBasicWO(HintDescMgr hintDescMgr)
		: base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		if (_current == null || !IsValid(_current as T, gameInstance, gameUI))
		{
			_current = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(wo =>
				wo is T && IsPlayerControlledObject(wo, gameInstance) && wo.GameObject != null && IsValid(wo as T, gameInstance, gameUI));
		}

		return _current != null;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return _current.GameObject;
	}
}
