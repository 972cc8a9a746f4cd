/*
 * Animates an ant on a signpost from a queue of move descriptions fed through AddMoveDesc. Update
 * first refreshes the facing and position from the world object. While any AnimDesc is active, it
 * only advances and prunes those. Once they finish, it takes the next queued move, skipping stale
 * ones, and turns the step from the previous move into fade-in, rotate, hop or walk AnimDescs.
 * With the queue empty, it adds a single stop animation until a new move arrives. Each move
 * description goes back to AntMoveDescFactory after two newer ones have been taken.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Random = UnityEngine.Random;

public class WORenderSignPostAnt : MonoBehaviour, GameTextParser
{
	[UsedImplicitly] public AnimPackage AnimPackage;
	[UsedImplicitly] public Animation Animation;
	[UsedImplicitly] public WorldObjectProxy WorldObjectProxy;
	[UsedImplicitly] public MouseoverWO Mouseover;
	[UsedImplicitly] public float HeightOffsetPerLevel = 0f;
	[UsedImplicitly] public Color BaseColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	/// <summary>
	/// Holds pending moves in arrival order: AddMoveDesc appends and Update removes from the front.
	/// </summary>
	private readonly List<AntMoveDesc> _moveDescQueue = new List<AntMoveDesc>();
	private AntMoveDesc _lastAddedAntMoveDesc;
	private AntMoveDesc _lastDesc = null;
	private AntMoveDesc _currDesc = null;
	/// <summary>
	/// -1 means no walk animation has been chosen yet, so the first UpdateRotation with a world
	/// object always applies.
	/// </summary>
	private int _rotation = -1;
	private bool _hasStopped;

	private readonly List<AnimDesc> _animDescs = new List<AnimDesc>();

	[UsedImplicitly]
	private void Reset()
	{
		WorldObjectProxy = GetComponent<WorldObjectProxy>();
		AnimPackage = gameObject.GetComponent<AnimPackage>();
	}

	/// <summary>
	/// Supplies no text and no caption for any key.
	/// </summary>
	public string ParseText(string orig, string key, Game game, out string caption)
	{
		caption = null;
		return null;
	}

	[UsedImplicitly]
	public void Start()
	{
		if (WorldObjectProxy.WorldObject != null)
		{
			UpdateRotation();
		}
		else
		{
			// preview in menus, etc
			AnimPackage.SetAnim("walk3");
			AnimPackage.SetAnimPercent(0);
			AnimPackage.SetColor(BaseColor);
		}
	}

	public void UpdateRotation()
	{
		WorldObject worldObject = WorldObjectProxy.WorldObject;
		if (worldObject == null)
		{
			return;
		}

		// have we changed rotations?
		if (worldObject.Rotation == _rotation)
		{
			return;
		}

		_rotation = worldObject.Rotation;
		AnimPackage.SetAnim("walk" + _rotation.ToString(CultureInfo.InvariantCulture));
		transform.position = CameraController.WorldToGlobalScreen(worldObject.Loc);
	}

	[UsedImplicitly]
	public void Update()
	{
		UpdateRotation();
		if(_animDescs.Count > 0)
		{
			float now = Time.time;
			foreach(AnimDesc animDesc in _animDescs)
			{
				animDesc.Process(now);
			}

			// Iterating backward lets RemoveAt drop completed entries without skipping the one
			// after.
			for(int i = _animDescs.Count - 1; i >= 0; i--)
			{
				if(_animDescs[i].IsCompleted(now))
				{
					_animDescs.RemoveAt(i);
				}
			}

			// A new queued move is not started until every running animation has completed.
			return;
		}

		if(_moveDescQueue.Count == 0)
		{
			// We have stopped, do something interesting
			if(!_hasStopped)
			{
				_hasStopped = true;
				if(_currDesc != null)
				{
					// bounce in place?
					Vector3 location = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);
					_animDescs.Add(new AntAnimDescStop(location, transform, _currDesc.Rotation, AnimPackage));
				}
			}

			return;
		}

		_hasStopped = false;

		// Find a FRESH description to go to
		do
		{
			if(_lastDesc != null)
			{
				AntMoveDescFactory.ReleaseMoveDesc(_lastDesc);
			}
			_lastDesc = _currDesc;
			_currDesc = _moveDescQueue[0];
			_moveDescQueue.RemoveAt(0);
		} while(_moveDescQueue.Count > 0 && _currDesc.StartTime < (Time.time - 1));

		if(_lastDesc == null || _currDesc.IsAppearance)
		{
			// no previous move desc, just fade in our current
			Vector3 location = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);
			_animDescs.Add(new AntAnimDescFadeIn(_currDesc.StartTime, 0.0f, _currDesc.MoveTiming, location, new Color(BaseColor.r, BaseColor.g, BaseColor.b, 0.0f), new Color(BaseColor.r, BaseColor.g, BaseColor.b, 1), _currDesc.Rotation, transform, AnimPackage));
		}
		else
		{
			int xSize = WorldObjectProxy.GameInstance.Game.World.XSize;
			int ySize = WorldObjectProxy.GameInstance.Game.World.YSize;

			// check the move desc for wrapping
			if(_lastDesc.XLoc - _currDesc.XLoc > xSize / 2)
			{
				_lastDesc.XLoc -= xSize;
			}
			if(_lastDesc.XLoc - _currDesc.XLoc < (-xSize / 2))
			{
				_lastDesc.XLoc += xSize;
			}
			if(_lastDesc.YLoc - _currDesc.YLoc > ySize / 2)
			{
				_lastDesc.YLoc -= ySize;
			}
			if(_lastDesc.YLoc - _currDesc.YLoc < (-ySize / 2))
			{
				_lastDesc.YLoc += ySize;
			}

			Vector3 lastLoc = new Vector3(_lastDesc.XLoc, _lastDesc.YLoc, _lastDesc.StackLevel * HeightOffsetPerLevel);
			Vector3 currLoc = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);

			float splitPortion = 0.0f;

			// rotational difference, so add a boot rotation
			if(_lastDesc.Rotation != _currDesc.Rotation)
			{
				// On a turn, MoveTiming is split 20/80 between the rotation and the move that
				// follows it.
				splitPortion = 0.2f;
				// perform a rotation
				_animDescs.Add(new AntAnimDescRotate(_currDesc.StartTime, 0.0f, _currDesc.MoveTiming * splitPortion, _lastDesc.Rotation, _currDesc.Rotation, AnimPackage));
			}

			// jump swap? go over
			if(_currDesc.JumpSwap)
			{
				_animDescs.Add(new AntAnimDescMoveWithHop(_currDesc.StartTime, _currDesc.MoveTiming * splitPortion, _currDesc.MoveTiming * (1.0f - splitPortion), lastLoc, currLoc,
														   transform, _currDesc.Rotation, AnimPackage));
			}
			// hop to another height
			else if(_currDesc.StackLevel != _lastDesc.StackLevel)
			{
				_animDescs.Add(new AntAnimDescMoveWithHop(_currDesc.StartTime, _currDesc.MoveTiming * splitPortion, _currDesc.MoveTiming * (1.0f - splitPortion), lastLoc, currLoc,
														   transform, _currDesc.Rotation, AnimPackage));
			}
			else
			{
				_animDescs.Add(new AntAnimDescMove(_currDesc.StartTime, _currDesc.MoveTiming * splitPortion, _currDesc.MoveTiming * (1.0f - splitPortion), lastLoc, currLoc,
													transform, _currDesc.Rotation, AnimPackage, Animation));
			}
		}
	}

	[UsedImplicitly]
	public void AddMoveDesc(AntMoveDesc antMoveDesc)
	{
		_moveDescQueue.Add(antMoveDesc);
	}
}
