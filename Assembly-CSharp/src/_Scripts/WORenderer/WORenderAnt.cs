/*
 * Drives one ant's on-screen motion from a queue of AntMoveDesc records. AddMoveDesc appends to
 * _moveDescQueue, and so does UpdateNightMovement during the night part of the cycle. Update turns
 * the next queued description into AnimDesc steps only after every current step has finished, then
 * processes and prunes those steps each frame. Consecutive descriptions are paired as _lastDesc
 * and _currDesc, and the one before them is handed back to AntMoveDescFactory once it is
 * superseded. When the queue runs dry, a single stop step leaves the ant idle at its last
 * location.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WORenderAnt : MonoBehaviour
{
  [UsedImplicitly]
  public AnimPackage AnimPackage;

  [UsedImplicitly]
  public Animation Animation;

  [UsedImplicitly]
  public WorldObjectProxy WorldObjectProxy;

  [UsedImplicitly]
  public MouseoverWO Mouseover;

  [UsedImplicitly]
  public float HeightOffsetPerLevel;

  AntMoveDesc _lastAddedAntMoveDesc;
  AntMoveDesc _lastDesc;
  AntMoveDesc _currDesc;
  /// <summary>
  /// Set once a stop step has been queued for an empty queue, so only one stop is added until new
  /// descriptions arrive.
  /// </summary>
  bool _hasStopped = false;

  /// <summary>
  /// Night state: the connector and rotation the ant is walked from, plus a flag that, once set,
  /// lets the ant be hidden after its queued motion drains.
  /// </summary>
  MovementConnector _nightMoveConnector;
  int _nightMoveRotation;
  bool _endNightMovement;

  [UsedImplicitly]
  void Reset()
  {
    WorldObjectProxy = GetComponent<WorldObjectProxy>();
    AnimPackage = gameObject.GetComponent<AnimPackage>();

    _nightMoveConnector = null;
  }

  [UsedImplicitly]
  public void Start()
  {
    Assert.Test(WorldObjectProxy.WorldObject != null);
    Mouseover = GetComponent<MouseoverWO>();
    AnimPackage.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.0f));
  }

  readonly List<AntMoveDesc> _moveDescQueue = new List<AntMoveDesc>();
  readonly List<AnimDesc> _animDescs = new List<AnimDesc>();

  [UsedImplicitly]
  public void Update()
  {
    if (WorldObjectProxy.GameInstance.Game.CurrCycleIncrementAcrossPhases < 
        WorldObjectProxy.GameInstance.Game.Config.NumTicksInNightCycle)
    {
      UpdateNightMovement();
    }

    if (_animDescs.Count > 0)
    {
      var time = Time.time;

      // Every step is processed before any is removed, and removal runs backward so RemoveAt does
      // not skip entries. A turn or wait step and a move with a time offset can be active
      // together.
      foreach (var anim in _animDescs)
        anim.Process(time);

      for (int i = _animDescs.Count - 1; i >= 0; i--)
      {
        if (_animDescs[i].IsCompleted(time))
          _animDescs.RemoveAt(i);
      }
    }
    else if (_moveDescQueue.Count == 0)
    {
      if (!_hasStopped)
      {
        _hasStopped = true;
        if (_currDesc != null)
        {
          var loc = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);
          _animDescs.Add(new AntAnimDescStop(loc, transform, _currDesc.Rotation, AnimPackage));
        }
      }
    }
    else
    {
      _hasStopped = false;

      // Catch-up loop: descriptions that started more than one second ago are skipped in sequence,
      // but the last queued one is always taken. Each pass releases the description from two steps
      // back to the factory.
      do
      {
        if (_lastDesc != null)
          AntMoveDescFactory.ReleaseMoveDesc(_lastDesc);
        _lastDesc = _currDesc;
        _currDesc = _moveDescQueue[0];
        _moveDescQueue.RemoveAt(0);
      } while ((_moveDescQueue.Count > 0) && (_currDesc.StartTime < Time.time - 1.0f));

      // With no previous description, or on an appearance, the ant fades in at the new location
      // over MoveTiming instead of moving there.
      if ((_lastDesc == null) || _currDesc.IsAppearance)
      {
        var loc = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);
        _animDescs.Add(new AntAnimDescFadeIn(_currDesc.StartTime, 0.0f, _currDesc.MoveTiming, loc,
                                new Color(0.5f, 0.5f, 0.5f, 0.0f), new Color(0.5f, 0.5f, 0.5f, 1.0f),
                                _currDesc.Rotation, transform, AnimPackage));
      }
      else
      {
        var xToroidalSize = WorldObjectProxy.GameInstance.Game.World.XSize;
        var yToroidalSize = WorldObjectProxy.GameInstance.Game.World.YSize;

        // Toroidal unwrap: the previous location is shifted by one world size when it is more than
        // half the world away. For example, with XSize 100, last X 98 and current X 1, the
        // difference 97 exceeds 50, so last X becomes -2 and the move covers 3 cells. This changes
        // _lastDesc itself.
        if (_lastDesc.XLoc - _currDesc.XLoc > xToroidalSize / 2)
          _lastDesc.XLoc -= xToroidalSize;
        if (_lastDesc.XLoc - _currDesc.XLoc < -(xToroidalSize / 2))
          _lastDesc.XLoc += xToroidalSize;

        if (_lastDesc.YLoc - _currDesc.YLoc > yToroidalSize / 2)
          _lastDesc.YLoc -= yToroidalSize;
        if (_lastDesc.YLoc - _currDesc.YLoc < -(yToroidalSize / 2))
          _lastDesc.YLoc += yToroidalSize;

        var prevLoc = new Vector3(_lastDesc.XLoc, _lastDesc.YLoc, _lastDesc.StackLevel * HeightOffsetPerLevel);
        var nextLoc = new Vector3(_currDesc.XLoc, _currDesc.YLoc, _currDesc.StackLevel * HeightOffsetPerLevel);

        // ratio is the share of MoveTiming spent turning or waiting first; the move then starts
        // offset by that share and lasts the rest. For example, with MoveTiming 0.5 and a rotation
        // change, the turn lasts 0.1 and the move starts at 0.1 and lasts 0.4.
        float ratio = 0.0f;
        if (_lastDesc.Rotation != _currDesc.Rotation)
        {
          ratio = 0.2f;
          _animDescs.Add(new AntAnimDescRotate(_currDesc.StartTime, 0.0f, _currDesc.MoveTiming * ratio, _lastDesc.Rotation,
                                              _currDesc.Rotation, AnimPackage));
        }
        else if (WorldObjectProxy.WorldObject.WODesc.ForceRotationDelay)
        {
          ratio = 0.2f;
          _animDescs.Add(new AntAnimDescWait(_currDesc.StartTime, 0.0f, _currDesc.MoveTiming * ratio));
        }

        // A swap jump or a change of stack level uses the hop arc. Otherwise the move is straight,
        // with the NormalHop clip only when UseAnim is set.
        if (_currDesc.JumpSwap)
        {
          _animDescs.Add(new AntAnimDescMoveWithHop(_currDesc.StartTime, _currDesc.MoveTiming * ratio,
                                                    _currDesc.MoveTiming * (1.0f - ratio), prevLoc, nextLoc, transform,
                                                    _currDesc.Rotation, AnimPackage));
        }
        else if (_currDesc.StackLevel != _lastDesc.StackLevel)
        {
          _animDescs.Add(new AntAnimDescMoveWithHop(_currDesc.StartTime, _currDesc.MoveTiming * ratio,
                                                    _currDesc.MoveTiming * (1.0f - ratio), prevLoc, nextLoc, transform,
                                                    _currDesc.Rotation, AnimPackage));
        }
        else
        {
          var anim = (_currDesc.UseAnim) ? Animation : null;

          _animDescs.Add(new AntAnimDescMove(_currDesc.StartTime, _currDesc.MoveTiming * ratio,
                                            _currDesc.MoveTiming * (1.0f - ratio), prevLoc, nextLoc, transform,
                                            _currDesc.Rotation, AnimPackage, anim));
        }
      }
    }
  }

  void UpdateNightMovement()
  {
    var game = WorldObjectProxy.GameInstance.Game;
    int nightTicksLeft = game.Config.NumTicksInNightCycle - game.CurrCycleIncrementAcrossPhases;

    // Over the last 15 night ticks the alpha fades linearly; for example, 6 ticks left gives 0.4.
    if (nightTicksLeft < 15)
    {
      var percent = (float) nightTicksLeft / 15.0f;
      AnimPackage.SetColor(new Color(0.5f, 0.5f, 0.5f, percent));
    }

    // Once night movement has ended and all queued motion has drained, the ant is deactivated and
    // marked stopped, so no stop step is added.
    if (_endNightMovement && (_animDescs.Count == 0) && (_moveDescQueue.Count == 0))
    {
      gameObject.SetActive(false);
      _hasStopped = true;
      return;
    }

    // On the first night frame, the connector and rotation are seeded from the simulation's WOAnt.
    if (_nightMoveConnector == null)
    {
      var ant = WorldObjectProxy.WorldObject as WOAnt;
      Assert.Test(ant != null, "ant != null");
      _nightMoveConnector = ant.CurrConnector;
      _nightMoveRotation = ant.Rotation;
    }

    if (_nightMoveConnector == null)
    {
      _endNightMovement = true;
      return;
    }

    if (_nightMoveConnector.IsConnectedToAntNode())
    {
      _endNightMovement = true;
      return;
    }

    // Keeps up to three descriptions queued ahead, chaining their start times so each begins when
    // the previous one ends. If the queue is empty, the first starts now.
    while (_moveDescQueue.Count < 3)
    {
      if (_nightMoveConnector.IsConnectedToAntNode())
        break;

      int nextRotation;
      var nextConnector = _nightMoveConnector.GetNightConnectorForAnt(_nightMoveRotation, out nextRotation, WorldObjectProxy.WorldObject.PlayerIndex);
      if (nextConnector == null)
        break;

      _nightMoveRotation = nextRotation;
      _nightMoveConnector = nextConnector;
      var startTime = Time.time;
      if (_moveDescQueue.Count > 0)
      {
        var lastAdded = _moveDescQueue[_moveDescQueue.Count - 1];
        startTime = lastAdded.StartTime + lastAdded.MoveTiming;
      }


      var moveTiming = game.GetMoveTiming() / 1000.0f;
      var moveDesc = AntMoveDescFactory.GetMoveDesc(0, nextRotation, nextConnector.Loc.X, nextConnector.Loc.Y,
        moveTiming, startTime, false, false, false);

      _moveDescQueue.Add(moveDesc);
    }
  }

  /// <summary>
  /// Descriptions are only queued here; Update animates them once its current steps finish.
  /// </summary>
  [UsedImplicitly]
  public void AddMoveDesc(AntMoveDesc antMoveDesc)
  {
    _moveDescQueue.Add(antMoveDesc);
  }
}
