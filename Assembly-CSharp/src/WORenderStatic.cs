/*
 * Keeps a static world object's sprite in step with the object behind its WorldObjectProxy. Each
 * Update moves the GameObject to the object's screen position, plays the idle animation for its
 * rotation, and enables the main sprite only while the object is alive. PlayAnim drives the main
 * and shadow sprites together.
 */
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

//-----------------------------------------------------------------
public class WORenderStatic : MonoBehaviour, GameTextParser
{
	//-----------------------------------------------------------------
	[UsedImplicitly]
	public Mouseover Mouseover;
	public WorldObjectProxy WorldObjectProxy;
	public PackedSprite Sprite;
	public PackedSprite ShadowSprite;
	bool _lastMouseoverIsActive;
	//-----------------------------------------------------------------
	protected int Rotation = -1;

	//-----------------------------------------------------------------
	public string ParseText(string orig, string key, Game game, out string caption)
	{
		// The caption is never set here. The original text comes back unless the object is a
		// TerrainObject with UseDialogInfo set, in which case null is returned.
		caption = null;
		if (WorldObjectProxy == null || WorldObjectProxy.WorldObject == null)
		{
			return orig;
		}

		var wo = WorldObjectProxy.WorldObject as TerrainObject;
		if (wo == null)
		{
			return orig;
		}

		if (!wo.UseDialogInfo)
		{
			return orig;
		}

		return null;
	}

	//-----------------------------------------------------------------
	[UsedImplicitly]
	public virtual void Reset()
	{
		// Picks up the proxy and the sprites on children named main and shadow; a missing child
		// leaves its field unchanged.
		WorldObjectProxy = gameObject.GetComponent<WorldObjectProxy>();

		Transform main = transform.Find("main");
		if (main != null)
		{
			Sprite = main.GetComponent<PackedSprite>();
		}
		Transform shadow = transform.Find("shadow");
		if (shadow != null)
		{
			ShadowSprite = shadow.GetComponent<PackedSprite>();
		}
	}

	//-----------------------------------------------------------------
	[UsedImplicitly]
	public virtual void Start()
	{
		//set initial rotation
		if (WorldObjectProxy.WorldObject != null)
		{
			SetRotation(WorldObjectProxy.WorldObject.Rotation);
		}
	}

	//-----------------------------------------------------------------
	public virtual void Update()
	{
		// Start and Update dereference WorldObjectProxy, so it must be assigned; only a missing
		// world object is tolerated.
		if (WorldObjectProxy.WorldObject == null)
			return;

		//allow the rotation to swivel
		SetRotation(WorldObjectProxy.WorldObject.Rotation);
		SetPosition();

		//should we hide the sprite?
		if (Sprite != null)
		{
			Sprite.enabled = WorldObjectProxy.WorldObject.WorldObjectState == WorldObjectState.Alive;
		}
	}

	//-----------------------------------------------------------------
	public virtual void OnMouseEnter()
	{
	}

	//-----------------------------------------------------------------
	public virtual void OnMouseLeave()
	{
	}

	//-----------------------------------------------------------------
	public virtual void SetRotation(int rotation)
	{
		// Rotation starts at -1, so the first call plays. Caching it stops the idle animation from
		// restarting every frame. With no Sprite nothing is cached, so a later call retries.
		if (Rotation == rotation)
			return;

		if (Sprite == null)
			return;

		Rotation = rotation;
		// Invariant culture keeps the suffix as plain digits; for example, rotation 2 gives
		// idle_2.
		string animName = "idle_" + rotation.ToString(CultureInfo.InvariantCulture);
		PlayAnim(animName, false);
	}

	//-----------------------------------------------------------------
	protected virtual Vector3 GetPosition()
	{
		if (WorldObjectProxy.TerrainObject == null || WorldObjectProxy.TerrainObject.Loc == null)
		{
			return Vector3.zero;
		}
		return CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc);
	}

	//-----------------------------------------------------------------
	protected void SetPosition()
	{
		gameObject.transform.position = GetPosition();
	}
	
	//-----------------------------------------------------------------
	public void PlayAnim(string anim, bool pause = false, bool reverse = false)
	{
		if( Sprite != null )
		{
			// A main sprite without the animation ends the call before the shadow is touched. The
			// shadow plays only when the main sprite is absent or also has the animation.
			if( Sprite.GetAnim(anim) == null )
			{
				return;
			}
			
			if( reverse )
			{
				Sprite.PlayAnimInReverse(anim);
			}
			else
			{
				Sprite.PlayAnim(anim);
			}

			if( pause )
			{
				Sprite.PauseAnim();
			}
		}
		
		if( ShadowSprite != null && ShadowSprite.GetAnim(anim) != null )
		{
			if( reverse )
			{
				ShadowSprite.PlayAnimInReverse(anim);
			}
			else
			{
				ShadowSprite.PlayAnim(anim);
			}

			if( pause )
			{
				ShadowSprite.PauseAnim();
			}
		}
	}
}
