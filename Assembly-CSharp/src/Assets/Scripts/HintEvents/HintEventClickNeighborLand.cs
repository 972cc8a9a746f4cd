/*
 * Shows a hint after the player clicks an invalid location on land owned by another player.
 * CheckValid returns true only when the same invalid click location is seen on two checks in a
 * row. GetAnchorObject lazily creates a world-UI marker at that spot, and Reset destroys it.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventClickNeighborLand : HintEvent
{
	private GameObject _anchorObject;
	private WorldLoc _lastLoc;

	public HintEventClickNeighborLand(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	public sealed override string Key
	{
		get
		{
			return "ClickNeighborLand";
		}
	}

	public override void Reset(ResetType resetType)
	{
		base.Reset(resetType);

		// Destroying the marker on every reset means the next display builds a new one at the
		// current location.
		if (_anchorObject != null)
		{
			Object.Destroy(_anchorObject);
			_anchorObject = null;
		}
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		var loc = gameInstance.GameInputMgr.LastInvalidClickLoc;
		if (loc == null)
		{
			_lastLoc = null;
			return false;
		}
		
		var ownerIndex = gameInstance.Game.World.CreepGrid.GetPlayerIndex((int)loc.X, (int)loc.Y);
		// A click on the player's own land or on an unowned cell (negative owner index) clears the
		// remembered location, so the sequence starts over.
		if(ownerIndex == gameInstance.LocalPlayer.PlayerIndex || ownerIndex < 0)
		{
			_lastLoc = null;
			return false;
		}

		// The first sighting only remembers the location. The same invalid click read on two
		// consecutive ticks makes the second tick return true.
		if (_lastLoc != null && loc.Equals(_lastLoc))
		{
			return true;
		}

		_lastLoc = loc;
		return false;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		if (_anchorObject != null)
		{
			return _anchorObject;
		}

		var loc = _lastLoc;
		if (loc == null)
		{
			return null;
		}

		_anchorObject = new GameObject("DynamicHintAnchor");
		_anchorObject.layer = LayerMask.NameToLayer("WorldUI");

		var globalScreen = CameraController.WorldToGlobalScreen(loc);
		_anchorObject.transform.position = new Vector3(globalScreen.x, globalScreen.y, globalScreen.z - 100f);
		
		return _anchorObject;
	}
}
