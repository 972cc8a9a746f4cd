/*
 * Shows a house as "idle_" or "empty_" plus the rotation, depending on whether its terrain
 * object's movement connection reaches anywhere. The first Update after the game has synced draws
 * it through UpdateInternal. For non-ghost objects it also subscribes to render-state,
 * active-state, location and connection changes, each of which calls UpdateInternal again;
 * OnDestroy unsubscribes them. After that, Update only hides or shows the night overlay. Ghost
 * objects never set the listener flag, so they are redrawn on every Update instead.
 */
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class WORenderHouse : WORenderStatic
{
	[UsedImplicitly] public PackedSprite NightOverlay;

	private bool _lastIsConnectedAnywhere;
	private bool _listenersAdded;

	public override void SetRotation(int rotation)
	{
		// Recompute activity status
		bool isConnected = WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.MovementConnect.IsConnectedAnywhere();
		// Connection state is part of the check, so a connection change redraws even when the
		// rotation is unchanged.
		if(Rotation == rotation && _lastIsConnectedAnywhere == isConnected)
		{
			return;
		}

		if(Sprite == null)
		{
			return;
		}

		Rotation = rotation;
		_lastIsConnectedAnywhere = isConnected;

		string anim;
		if(_lastIsConnectedAnywhere == false)
		{
			anim = "empty_" + rotation.ToString(CultureInfo.InvariantCulture);
		}
		else
		{
			anim = "idle_" + rotation.ToString(CultureInfo.InvariantCulture);
		}

		PlayAnim(anim, false);

        if(NightOverlay != null)
        {
			// The overlay mirrors the house animation when connected and is stopped when empty.
			// Update sets its visibility separately.
			if(_lastIsConnectedAnywhere == false)
			{
				NightOverlay.StopAnim();
			}
			else
			{
				NightOverlay.PlayAnim(anim);
			}
        }
	}

	[UsedImplicitly]
	private void OnDestroy()
	{
		if(WorldObjectProxy != null && WorldObjectProxy.TerrainObject != null)
		{
			WorldObjectProxy.TerrainObject.MovementConnect.RemoveConnectionChangeHandler(OnChange);
			WorldObjectProxy.TerrainObject.RemoveActiveStateChangeHandler(OnStateChange);
			WorldObjectProxy.TerrainObject.RemoveLocationChangeHandler(OnChange);
			WorldObjectProxy.WorldObject.RemoveRenderStateChangeHandler(OnChange);
		}
	}

	public override void Update()
	{
		if (!_listenersAdded)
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

			// ghost objects don't need event listeners
			if (!WorldObjectProxy.WorldObject.IsGhost)
			{
				WorldObjectProxy.WorldObject.AddRenderStateChangeHandler(OnChange);
				WorldObjectProxy.TerrainObject.AddActiveStateChangeHandler(OnStateChange);
				WorldObjectProxy.TerrainObject.AddLocationChangeHandler(OnChange);
				WorldObjectProxy.TerrainObject.MovementConnect.AddConnectionChangeHandler(OnChange);
				_listenersAdded = true;
			}
		}
		else
		{
			if(NightOverlay != null)
			{
				bool isNight = Globals.GameInstance != null && Globals.GameInstance.MasterRenderMgr.IsRenderingNight;
				NightOverlay.Hide(!isNight);
			}
		}
	}

	protected void OnStateChange(World world)
	{
		UpdateInternal();
	}

	protected void OnChange(int objectID)
	{
		UpdateInternal();
	}

	private void UpdateInternal()
	{
		SetRotation(WorldObjectProxy.WorldObject.Rotation);
		SetPosition();

		if(Sprite != null)
		{
			// The sprite is disabled for any WorldObjectState other than Alive, while its position
			// and animation still update.
			Sprite.enabled = WorldObjectProxy.WorldObject.WorldObjectState == WorldObjectState.Alive;
		}
	}
}
