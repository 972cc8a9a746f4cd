/*
 * Becomes valid after four road placements in a row, all of one road type, each joined to the one
 * before and each placed without shift. The hint anchors to the last such road. A handler attached
 * on the first check with a local player keeps the count. A non-path placement or a shift
 * placement clears the count. A new road type, or a road not joined to the last one, restarts the
 * count at 1.
 */
using UnityEngine;
using System;
using LanleVo.Simulation;

public class HintEventShiftDrag : HintEvent {
	const int CounterThreshold = 4;
	bool _hasInstalledCallback = false;
	WORoad _lastRoad;
	int _placementCounter;
	GameObject _anchor;

	public HintEventShiftDrag(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "ShiftDrag"; } }

	public override void Reset(HintEvent.ResetType resetType) {
		base.Reset(resetType);
		_lastRoad = null;
		_placementCounter = 0;
		_anchor = null;
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {

		if(gameInstance.LocalPlayer == null) { return false; }

		// A last road that is no longer alive is forgotten, so the anchor is not taken from a
		// removed road.
		if(_lastRoad != null && _lastRoad.WorldObjectState != WorldObjectState.Alive) { _lastRoad = null; }

		if(!_hasInstalledCallback) {
			gameInstance.LocalPlayer.AddResourcePlacedHandler((to, loc, woDesc, cost, num) => {
				if(woDesc.Type != "wotype_path") { _placementCounter = 0; _lastRoad = null; _anchor = null; return; }
				if(gameInstance.GameInputMgr.ShiftDownOnLastPlace) { _placementCounter = 0; _lastRoad = null; _anchor = null; return; }
				var road = to as WORoad;

				if(_lastRoad == null) {
					_lastRoad = road;
					_placementCounter = 1;
					_anchor = null;
					return;
				}

				if(_lastRoad.WODesc.Key != woDesc.Key) {
					_lastRoad = road;
					_placementCounter = 1;
					_anchor = null;
					return;
				}

				// For example, three joined placements give a count of 3. A fourth placed apart
				// restarts the count at 1, but it still becomes the last road.
				if(!road.MovementConnect.ConnectsTo(_lastRoad.MovementConnect)) {
					_placementCounter = 1;
					_anchor = null;
				} else {
					_placementCounter++;
				}
				_lastRoad = road;
			});
			_hasInstalledCallback = true;
		}

		return _placementCounter >= CounterThreshold;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		if(_lastRoad == null) { return null; }
		// The anchor is fixed to the road held at the first request and kept until the handler or
		// Reset clears it.
		if(_anchor == null) {
			_anchor = _lastRoad.GameObject;
		}
		return _anchor;
	}
}
