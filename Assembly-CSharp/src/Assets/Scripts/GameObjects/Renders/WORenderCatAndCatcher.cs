/*
 * Drives the cat-and-catcher sprite from its simulation object on each frame. Update compares the
 * launch flag, catch flag and rotation with the values it last applied, and picks a new animation
 * only when one of them differs. Launch takes priority over catch. When neither is set, PoseAnim
 * freezes "idle" on the frame equal to the rotation.
 */
using System.Globalization;
using JetBrains.Annotations;

public class WORenderCatAndCatcher : WORenderStatic
{
	private bool _lastLaunchAnim;
	private bool _lastCatchAnim;

	[UsedImplicitly]
	public override void Reset()
	{
		base.Reset();
	}

	public override void SetRotation(int rotation)
	{
		// The rotation is handled in Update()
	}

	public override void Update()
	{
		base.Update();

		LanleVo.Simulation.WOCatAndCatcher obj = WorldObjectProxy.WorldObject as LanleVo.Simulation.WOCatAndCatcher;
		if(obj == null)
		{
			return;
		}

		// Returning when nothing changed keeps a running fling or catch animation from restarting
		// on every frame.
		if(_lastLaunchAnim == obj.LaunchAnim && _lastCatchAnim == obj.CatchAnim && Rotation == obj.Rotation)
		{
			return;
		}

		Rotation = obj.Rotation;
		_lastLaunchAnim = obj.LaunchAnim;
		_lastCatchAnim = obj.CatchAnim;

		if(_lastLaunchAnim)
		{
			PlayAnim("fling" + Rotation.ToString(CultureInfo.InvariantCulture));
		}
		else if(_lastCatchAnim)
		{
			PlayAnim("catch" + Rotation.ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			PoseAnim("idle", Rotation);
		}
	}

	/// <summary>
	/// Returns false only when Sprite exists but lacks the animation. The shadow is posed only if
	/// it has an animation with the same name.
	/// </summary>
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
}
