/*
 * Counts resource pickups made with the pickup0 button selected and without a right click, and
 * becomes valid at five. The count lives in a handler attached to the local player on the first
 * check that has a player. A pickup under another button, or by right click, sets the count back
 * to zero. The hint anchors to an object placed at the screen position of the last counted pickup.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventRightClickPickup : HintEvent {
	const int COUNTER_THRESHOLD = 5;

	/// <summary>
	/// Keeps the handler to one attachment per instance; Reset leaves this flag set.
	/// </summary>
	bool _hasInstalledCallback = false;
	WorldLoc _lastLoc;
	int _pickupCounter = 0;
	GameObject _anchorObject;

	public HintEventRightClickPickup(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "RightClickPickup"; } }

	public override void Reset(HintEvent.ResetType resetType) {
		base.Reset(resetType);
		_lastLoc = null;
		_pickupCounter = 0;
		if(_anchorObject != null) {
			UnityEngine.Object.Destroy(_anchorObject);
			_anchorObject = null;
		}
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(gameInstance.LocalPlayer == null) { return false; }

		if(!_hasInstalledCallback) {
			gameInstance.LocalPlayer.AddResourcePickedUpHandler((to, loc, woDesc, cost, num) => {
				if(gameUI.GetSelectedResourceButton() != "pickup0") { _pickupCounter = 0; _lastLoc = null; return; }
				if(gameInstance.GameInputMgr.LastClickWasRightClick) { _pickupCounter = 0; _lastLoc = null; return; }
				// Counting stops at the threshold, so the stored location stays that of the fifth
				// counted pickup.
				if(_pickupCounter < COUNTER_THRESHOLD) {
					_lastLoc = loc.Clone();
					_pickupCounter++;
				}
			});
			_hasInstalledCallback = true;
		}

		return _pickupCounter >= COUNTER_THRESHOLD;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		if(_lastLoc == null) { return null; }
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
