/*
 * Maps a crafting station's CraftingState and rotation to its sprite. Open and closed are posed on
 * the frame equal to the rotation. Crafting plays "craft" plus the rotation, and uncrafting plays
 * the same animation with extra flags. Update acts only when the state or rotation differs from
 * what it last applied. On entering Crafted, a beam is shown once over the first good slot. The
 * day-cycle handler clears that flag at BeginCycle, so the beam can appear again.
 */
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WORenderCraftingStation : WORenderStatic
{
	private CraftingState _lastCraftingState;
	public GameObject Beam;
	private BeamRender _beamObj;
	private bool _beamShown;

	#region Life cycle

	[UsedImplicitly]
	public override void Start()
	{
		base.Start();
		Globals.GameInstance.Game.AddProcessedDayCycleHandler(OnDayCycle);
	}

	[UsedImplicitly]
	public override void Reset()
	{
		base.Reset();
	}

	public override void SetRotation(int rotation)
	{
		// The rotation is handled in Update()
	}

	private void OnDayCycle(Game game)
	{
		if(Globals.GameInstance.GameProcessing.ProcessingPhase == ProcessingPhase.BeginCycle)
		{
			_beamShown = false;
		}
	}

	#endregion // Life cycle

	#region Core

	public override void Update()
	{
		base.Update();

		WOCraftingStation obj = WorldObjectProxy.WorldObject as WOCraftingStation;
		if(obj == null)
		{
			return;
		}

		if(_lastCraftingState == obj.CraftingState && Rotation == obj.Rotation)
		{
			return;
		}

		Rotation = obj.Rotation;
		_lastCraftingState = obj.CraftingState;

		switch(_lastCraftingState)
		{
			case CraftingState.AcceptingInput:
				PoseAnim("open", Rotation);
				break;
			case CraftingState.Crafting:
				PlayAnim("craft" + Rotation.ToString(CultureInfo.InvariantCulture));
				break;
			case CraftingState.Crafted:
				if(!_beamShown)
				{
					if(_beamObj == null)
					{
						_beamObj = (Instantiate(Beam) as GameObject).GetComponent<BeamRender>();
						_beamObj.transform.parent = WorldObjectProxy.GetGoodRenderNode(0).transform;
					}

					WorldLoc offset = WorldObjectProxy.GetGoodOffset(0);
					// Places the beam at the first good's screen offset, raised by 32 units.
					_beamObj.transform.localPosition = GoodRender.OffsetToScreenSpace(offset) + new Vector3(0, 32, 0);
					_beamObj.SetStartTime(System.DateTime.UtcNow, false);
					_beamShown = true;
				}

				PoseAnim("closed", Rotation);
				break;
			case CraftingState.Uncrafting:
				PlayAnim("craft" + Rotation.ToString(CultureInfo.InvariantCulture), false, true);
				break;
		}
	}

	public bool PoseAnim(string anim, int frame)
	{
		if(Sprite != null)
		{
			if(Sprite.GetAnim(anim) != null)
			{
				Sprite.PlayAnim(anim, frame);
				Sprite.PauseAnim();
			}
			else
			{
				// Returns false only when a Sprite exists without the animation, and the shadow is
				// then left untouched.
				return false;
			}
		}
		if(ShadowSprite != null && ShadowSprite.GetAnim(anim) != null)
		{
			ShadowSprite.PlayAnim(anim, frame);
			ShadowSprite.PauseAnim();
		}

		return true;
	}

	#endregion // Core
}
