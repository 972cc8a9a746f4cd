/*
 * Renders a collectable star and plays its pickup effect. The first Update that finds a matching
 * collectable in the score world does the setup: it subscribes both the shown object and that
 * score copy to collection changes (unless the object is a ghost), records Main's local position
 * and reparents Main under AnimNode. OnCollectionChanged starts a timed rise-and-fade and a beam
 * once both objects report pickup. It restores the sprite when the score copy reports it is no
 * longer picked up. Update either runs that timed animation or plays an occasional bounce.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Random = UnityEngine.Random;

public class WORenderCollectable : WORenderStatic
{
	public PackedSprite Main;
	public GameObject Beam;
	public GameObject AnimNode;

	private BeamRender _beamObj;
	private bool _inited = false;
	private DateTime _animStartTime;
	private CollectableObject _scoreObj;
	private Vector3 _origLoc;
	private int _lastMilli = 0;

	protected override Vector3 GetPosition()
	{
		if (WorldObjectProxy.WorldObject == null || WorldObjectProxy.WorldObject.Loc == null)
		{
			return Vector3.zero;
		}
		return CameraController.WorldToGlobalScreen(WorldObjectProxy.WorldObject.Loc);
	}

	public override void Update()
	{
		CollectableObject obj = WorldObjectProxy.WorldObject as CollectableObject;
		if (obj == null)
		{
			return;
		}

		if(obj.Loc == null)
		{
			return;
		}

		SetPosition();

		if(!_inited)
		{
			_scoreObj = Globals.GameInstance.GameProcessing.ScoreUpdater.Game.World.GetCollectableObject(obj.Loc);

			if(_scoreObj == null)
			{
				return;
			}

			// ghost objects just update their loc
			if (!WorldObjectProxy.WorldObject.IsGhost)
			{
				obj.AddOnCollectionChangedHandler(OnCollectionChanged);
				_scoreObj.AddOnCollectionChangedHandler(OnCollectionChanged);
			}

			_inited = true;
			// MinValue marks "no pickup animation running" for both Update and
			// OnCollectionChanged.
			_animStartTime = DateTime.MinValue;
			_origLoc = new Vector3(Main.transform.localPosition.x, Main.transform.localPosition.y, Main.transform.localPosition.z);

			Main.transform.parent = AnimNode.transform;

			ShadowSprite.Hide(false);
		}

		if(_animStartTime != DateTime.MinValue)
		{
			int ms = (int)(DateTime.UtcNow - _animStartTime).TotalMilliseconds;

			ShadowSprite.Hide(true);

			if(ms >= 500 && ms < 1500)
			{
				// Between 500 and 1500 ms the sprite rises quadratically and fades out. At ms =
				// 1000 the offset is 500*500/4000 = 62.5 and the alpha is 0.5.
				Main.transform.localPosition = new Vector3(_origLoc.x, _origLoc.y + ((ms - 500) * (ms - 500)) / 4000.0f, _origLoc.z);
				Main.SetColor(new Color(0.5f, 0.5f, 0.5f, (1000 - (ms - 500)) / 1000.0f));
			}
			else if(ms >= 1500)
			{
				Main.Hide(true);
			}
		}
		else
		{
			// animate a bounce every second
			int ms = DateTime.UtcNow.Millisecond;
			// Millisecond wraps back toward 0 at each new second, so a value below the stored one
			// marks a second boundary. The bounce then plays with about a 21 percent chance, since
			// 0 to 20 out of 0 to 99 passes.
			if(_lastMilli > ms)
			{
				// it's a new second
				if(Random.Range(0, 100) <= 20)
				{
					_lastMilli = ms;
					AnimNode.animation.Play("StarBounce");
				}
			}
			else
			{
				_lastMilli = ms;
			}
		}

	}

	private void OnCollectionChanged(CollectableObject triggerObj)
	{
		if(ReferenceEquals(triggerObj, _scoreObj))
		{
			if(!_scoreObj.WasPickedUp())
			{
				Main.transform.localPosition = _origLoc;
				Main.Hide(false);
				Main.SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
				ShadowSprite.Hide(false);
				_animStartTime = DateTime.MinValue;
			}
		}
		else
		{
			// it's been picked up, and the score object knows and we haven't animated yet
			if(triggerObj.WasPickedUp() && _scoreObj.WasPickedUp() && _animStartTime == DateTime.MinValue)
			{
				_animStartTime = DateTime.UtcNow;

				if(_beamObj == null)
				{
					_beamObj = (Instantiate(Beam) as GameObject).GetComponent<BeamRender>();
					_beamObj.transform.parent = gameObject.transform;
					_beamObj.transform.localPosition = Vector3.zero;
				}
				_beamObj.SetStartTime(_animStartTime, false);
			}
		}
	}
}
