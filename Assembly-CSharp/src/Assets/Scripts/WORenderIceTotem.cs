/*
 * Ties the renderer to its ice tower world object: it reports whether the tower is satisfied and
 * manages one beam, placed above the tower's first good slot, which can be restarted or faded.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;

// Renders an ice totem (ice tower); the hints light a beam over the one the player should deliver to.
public class WORenderIceTotem : WORenderStatic
{
	public GameObject Beam;
	private BeamRender _beamObj;

	public bool HasBeenSatisfied()
	{
		WOIceTower tower = WorldObjectProxy.WorldObject as WOIceTower;
		return tower != null && tower.IsSatiated();
	}

	public void PlayBeamAnim(bool pulse)
	{
		if(Beam == null)
			return;

		// The beam is created once and parented to the good render node; later calls only move and
		// restart it.
		if(_beamObj == null)
		{
			var go = Instantiate(Beam) as GameObject;
			if(go == null)
				return;

			_beamObj = go.GetComponent<BeamRender>();
			if(_beamObj == null)
				return;

			_beamObj.transform.parent = WorldObjectProxy.GetGoodRenderNode(0).transform;
		}

		WorldLoc offset = WorldObjectProxy.GetGoodOffset(0);
		// Sits 32 units above the first good's screen-space position.
		_beamObj.transform.localPosition = GoodRender.OffsetToScreenSpace(offset) + new Vector3(0, 32, 0);
		_beamObj.SetStartTime(DateTime.UtcNow, pulse);
	}

	public void FadeOutBeam()
	{
		if(_beamObj != null)
		{
			_beamObj.FadeOutImmediately();
		}
	}
}
