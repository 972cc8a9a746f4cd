/*
 * Shows a hint that an object can be rotated, anchored on one of the local player's rotatable
 * objects. A rotation newer than the last check counts as a satisfied reset and moves the cycle
 * stamp to the newest rotatable object. After that, only objects created at or after that cycle
 * qualify.
 */
using LanleVo.Simulation;

public class HintEventGeneralRotating : HintEvent
{
	public sealed override string Key
	{
		get { return "GeneralRotating"; }
	}

	private float _lastTimeChecked;
	private TerrainObject _current;
	private int _lastCycleStampCheck = -1;

	public HintEventGeneralRotating(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		var rotateTime = gameInstance.GameInputMgr.LastRotationTime;
		if (rotateTime > _lastTimeChecked)
		{
			// The frame time is stored instead of rotateTime, so a later rotation counts only if
			// its LastRotationTime comes after this moment.
			_lastTimeChecked = UnityEngine.Time.time;
			Reset(ResetType.Satisfied);

			var list = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.FindAll(delegate(WorldObject wo)
				{
					return wo.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex &&
						   wo.CycleCreated >= _lastCycleStampCheck &&
						   !wo.IsTutorialObject &&
						   wo.WODesc.CanRotate;
				});

			// Keeps the highest CycleCreated, and ties keep the first object found: cycles 5, 9, 9
			// select the first 9.
			WorldObject newest = null;
			foreach (var worldObject in list)
			{
				if (newest == null)
				{
					newest = worldObject;
				}
				else if (worldObject.CycleCreated > newest.CycleCreated)
				{
					newest = worldObject;
				}
			}

			if (newest != null)
			{
				_lastCycleStampCheck = newest.CycleCreated;
			}

			return false;
		}
		
		// The cached object remains the target while it is Alive, without rechecking the cycle
		// stamp.
		if (_current != null)
		{
			if (_current.WorldObjectState == WorldObjectState.Alive)
			{
				return true;
			}

			_current = null;
		}

		// Ghosts are excluded here but not in the stamp search above. A first match that is not a
		// TerrainObject casts to null, and the check then fails.
		var terrainObject =
			gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(wo =>
				wo.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex && !wo.IsGhost
				&& wo.CycleCreated >= _lastCycleStampCheck && !wo.IsTutorialObject && wo.WODesc.CanRotate) as TerrainObject;

		if (terrainObject == null)
		{
			return false;
		}

		_current = terrainObject;
		return true;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return _current.GameObject;
	}
}
