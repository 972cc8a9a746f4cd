/*
 * Becomes valid when the input manager reports an equal empty-resource placement location on two
 * consecutive checks. The hint anchors to an object created at that location's screen position,
 * and a reset destroys that object.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventPlaceEmptyResource : HintEvent {
	GameObject _anchorObject;
	WorldLoc _lastLoc;

	public HintEventPlaceEmptyResource(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "PlaceEmptyResource"; } }

	public override void Reset(HintEvent.ResetType resetType) {
		base.Reset(resetType);
		if(_anchorObject != null) {
			UnityEngine.Object.Destroy(_anchorObject);
			_anchorObject = null;
		}
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		var loc = gameInstance.GameInputMgr.LastPlaceEmptyResource;
		if(loc == null) {
			_lastLoc = null;
			return false;
		}

		// A check that sees a new location only records it; the next check that sees an equal
		// location returns true.
		if(_lastLoc != null && loc.Equals(_lastLoc)) { return true; }
		_lastLoc = loc;
		return false;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		// The anchor is built once and reused until Reset destroys it, so it stays at the first
		// location even if the location changes later.
		if(_anchorObject != null) { return _anchorObject; }

		var loc = _lastLoc;
		if(loc == null) { return null; }

		_anchorObject = new GameObject("DynamicHintAnchor");
		_anchorObject.layer = LayerMask.NameToLayer("WorldUI");
		Vector3 pos = CameraController.WorldToGlobalScreen(loc, 0f);

		_anchorObject.transform.position = new Vector3(pos.x, pos.y, pos.z - 100f);

		return _anchorObject;
	}
}
