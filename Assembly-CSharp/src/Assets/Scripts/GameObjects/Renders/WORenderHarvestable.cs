/*
 * Shows a harvestable terrain object as a sprite whose frame tracks how many harvests remain.
 * Start hides the sprites and subscribes to harvest changes. The first Update after the game has
 * synced calls UpdateInternal, reveals the sprites and disables itself, so later refreshes come
 * only from the change handlers. SetNumHarvests turns remaining and max harvests, frozen,
 * harvestable and player index into an animation name and a target frame. The UpdateCurrFrame
 * coroutine then steps the shown frame toward the target one frame at a time, paced by the growth
 * or removal timing.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using WOHarvestable = LanleVo.Simulation.WOHarvestable;

[UsedImplicitly]
public class WORenderHarvestable : MonoBehaviour
{
	[UsedImplicitly] public Mouseover Mouseover;
	[UsedImplicitly] public WorldObjectProxy WorldObjectProxy;
	[UsedImplicitly] public PackedSprite Sprite;
	[UsedImplicitly] public PackedSprite ShadowSprite;
	[UsedImplicitly] public float GrowthTransitionTiming = 0.1f;
	[UsedImplicitly] public float RemovalTransitionTiming = 0.1f;

	private bool _lastMouseoverIsActive = false;
	private string _currAnimName = "";

	/// <summary>
	/// The target is the frame the coroutine moves toward. The current index is the frame reached
	/// so far, and the set index is the frame last pushed to the sprites, so loop passes with no
	/// step skip PlayAnim.
	/// </summary>
	private int _targetAnimationFrameIndex = -1;
	private int _currAnimationFrameIndex = -1;
    private int _currSetAnimationFrameIndex = -1;
	private int _lastHarvestNum = -1;
	private int _lastHarvestMax = 0;
    /// <summary>
    /// Time.time of the last frame step. It is reset to 0 when the coroutine ends, so the first
    /// step of the next transition is not delayed.
    /// </summary>
    private float _lastTime = 0;
    private bool _lastIsFrozen = false;
	private int _lastPlayerIndex = -1;
	private bool _lastIsHarvestable = false;
	/// <summary>
	/// Set on unfreezing, so the sprite is redrawn even when the target frame equals the current
	/// one.
	/// </summary>
	private bool _forceUpdateCurrFrame = false;

	[UsedImplicitly]
	private void Start()
	{
		Assert.Test(WorldObjectProxy != null, "WorldObjectProxy != null");
		LanleVo.Simulation.WOHarvestable harvestable = WorldObjectProxy.TerrainObject as LanleVo.Simulation.WOHarvestable;
		Assert.Test(harvestable != null, "harvestable != null");

		// Listeners
		harvestable.AddOnHarvestableChangedHandler(OnHarvestStateChanged);

		// Hide objects until game load
		gameObject.transform.position = CameraController.WorldToGlobalScreen(harvestable.Loc);
		Sprite.Hide(true);
		if(ShadowSprite != null)
		{
			ShadowSprite.Hide(true);
		}
	}

	[UsedImplicitly]
	private void Update()
	{
		if (WorldObjectProxy == null || WorldObjectProxy.GameInstance == null)
		{
            enabled = false;
            return;
        }

		if (!WorldObjectProxy.GameInstance.HasBeenSynced)
		{
			return;
		}

		UpdateInternal();

		// Show it
		Sprite.Hide(false);
		if(ShadowSprite != null)
		{
			ShadowSprite.Hide(false);
		}

		// After this single synced refresh, further updates come only from OnHarvestStateChanged.
		enabled = false;
	}

	private IEnumerator UpdateCurrFrame()
	{
		// Loop while anims are different
		while(_targetAnimationFrameIndex != _currAnimationFrameIndex || _forceUpdateCurrFrame)
		{
			// Move toward target
			if(_targetAnimationFrameIndex > _currAnimationFrameIndex)
			{
                if (Time.time >= _lastTime + GrowthTransitionTiming)
				{
					_currAnimationFrameIndex++;
                    _lastTime = Time.time;
                }
			}
			else if(_targetAnimationFrameIndex < _currAnimationFrameIndex)
			{
				if (Time.time >= _lastTime + RemovalTransitionTiming)
				{
					_currAnimationFrameIndex--;
                    _lastTime = Time.time;
                }
			}

			// Update if necessary
			if(_currSetAnimationFrameIndex != _currAnimationFrameIndex || _forceUpdateCurrFrame)
			{
				Sprite.PlayAnim(_currAnimName, _currAnimationFrameIndex);
                Sprite.PauseAnim();

                if (ShadowSprite!= null)
                {
                    // default is used for continuous anims
                    UVAnimation anim = ShadowSprite.GetAnim(_currAnimName) ?? ShadowSprite.GetAnim("default");
                    if(anim != null)
                    {
                        ShadowSprite.PlayAnim(anim);
                        ShadowSprite.PauseAnim();
                    }
                }

                _currSetAnimationFrameIndex = _currAnimationFrameIndex;
				_forceUpdateCurrFrame = false;
            }

			yield return null;
		}

        _lastTime = 0;
	}

	private void SetNumHarvests(int num, int max, bool isFrozen, bool isHarvestable, int playerIndex)
	{
		if(_lastHarvestNum != num || _lastHarvestMax != max || _lastIsFrozen != isFrozen || _lastPlayerIndex != playerIndex || _lastIsHarvestable != isHarvestable)
		{
			// Stops a running transition before the targets are recomputed. A new one is started
			// below when needed.
			StopAllCoroutines();

			if(_lastHarvestNum > num && animation != null)
			{
				animation["HarvestBounce"].speed = 2.5f;
				animation.Play("HarvestBounce");
			}

			if(_lastIsFrozen && !isFrozen)
			{
				_forceUpdateCurrFrame = true;
			}

			_lastIsHarvestable = isHarvestable;
			_lastHarvestNum = num;
			_lastHarvestMax = max;
			_lastIsFrozen = isFrozen;
			_lastPlayerIndex = playerIndex;

			// Set anim names and target frame (update current frame anim only when necessary)
			if(_lastIsFrozen || !_lastIsHarvestable)
			{
				_targetAnimationFrameIndex = 0;
				_currAnimationFrameIndex = 0;
				_currAnimName = _lastIsFrozen ? "snow" : "locked";
				Sprite.PlayAnim(_currAnimName);
				Sprite.PauseAnim();

                if (ShadowSprite != null && ShadowSprite.GetAnim(_currAnimName) != null)
                {
                    ShadowSprite.PlayAnim(_currAnimName);
                    ShadowSprite.PauseAnim();
                }
            }
			else
			{
				// First try to find a player specific animation set
				string animName = "default_";
				if(_lastPlayerIndex >= 0)
				{
					animName += _lastPlayerIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}

				// If there is no player specific animation set, use plain old default name (should always have something here)
				UVAnimation anim = Sprite.GetAnim(animName) ?? Sprite.GetAnim("default");

				// Setup asset
				_currAnimName = anim.name;

				// A zero max or an animation with no frames would give a meaningless index, so the
				// target falls back to frame 0.
				if(_lastHarvestMax == 0 || anim.GetFrameCount() == 0)
				{
					_targetAnimationFrameIndex = 0;
				}
				else
				{
					// Maps remaining over max onto frames 0 to count-1 with truncation. For
					// example, 3 of 4 harvests on 5 frames gives (int)(0.75*4) = 3.
					_targetAnimationFrameIndex = (int)(_lastHarvestNum / (float)(_lastHarvestMax) * (anim.GetFrameCount() - 1));
				}
			}

			// Only update the current frame anim if necessary
			if(_targetAnimationFrameIndex != _currAnimationFrameIndex || _forceUpdateCurrFrame)
			{
				// Reset anim
				StartCoroutine(UpdateCurrFrame());
			}
		}
	}

	private void OnHarvestStateChanged()
	{
		UpdateInternal();
	}

	[UsedImplicitly]
	private void OnHarvestDescModified()
	{
		UpdateInternal();
	}

	public void UpdateInternal()
	{
		if(WorldObjectProxy.TerrainObject == null) { return; }
		if(WorldObjectProxy.TerrainObject.Loc == null) { return; }
		if(Sprite == null) { return; }

		WOHarvestable harvestable = WorldObjectProxy.TerrainObject as WOHarvestable;
		Assert.Test(harvestable != null, "harvestable != null");

		LanleVo.Simulation.Game game = WorldObjectProxy.GameInstance.Game;
		Assert.Test(game != null, "game != null");

		// Passes the full current state on every call. SetNumHarvests ignores the call when
		// nothing differs from the last applied values.
		SetNumHarvests(harvestable.GetRemainingHarvests(game), harvestable.GetMaxHarvests(game), harvestable.IsFrozen(), harvestable.WODesc.IsHarvestable, harvestable.PlayerIndex);
	}
}
