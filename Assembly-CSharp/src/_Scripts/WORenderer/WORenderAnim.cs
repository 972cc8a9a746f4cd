/*
 * Defines timed animation steps for an ant renderer, each built on AnimDescBase and exposed
 * through AnimDesc. Every Process call returns early until IsReady reports the step's time has
 * come. On the first active frame, flagged by IsFirstTime, it does one-time setup such as choosing
 * a clip or caching screen points. It then maps GetPercent onto a turn pose, a straight
 * screen-space lerp, an idle pose or a gravity arc. The explicit AnimDesc.IsCompleted
 * implementations forward to the base class so the owner can drop finished steps. Rotations index
 * four-entry name arrays, so they must be 0 to 3.
 */
using JetBrains.Annotations;
using UnityEngine;

public class AntAnimDescRotate : AnimDescBase, AnimDesc
{
  #region private members

  readonly int _rotation0;
  readonly int _rotation1;
  readonly AnimPackage _animPackage;

  #endregion

  public AntAnimDescRotate(float startTime, float timeOffset, float duration, int rotation0, int rotation1, AnimPackage animPackage)
    : base(startTime, timeOffset, duration)
  {
    _rotation0 = rotation0;
    _rotation1 = rotation1;
    _animPackage = animPackage;
  }

  public void Process(float time)
  {
    if (!IsReady(time))
      return;
    
    float percent = GetPercent(time);

    float currRot;
    // The 0↔3 pair is wrapped through 4 so the turn takes the short way. For example, going from 0
    // to 3 at percent 0.5 gives 3.5, a clip percent of 0.875, rather than sweeping back through 2
    // and 1.
    if ((_rotation0 == 0) && (_rotation1 == 3))
    {
      currRot = Mathf.Lerp(4, 3, percent);
    }
    else if ((_rotation0 == 3) && (_rotation1 == 0))
    {
      currRot = Mathf.Lerp(3, 4, percent);
    }
    else
      currRot = Mathf.Lerp(_rotation0, _rotation1, percent);

    // The first active frame selects the "turn" clip together with its position, and later frames
    // only move the percent. Dividing by 4 maps rotations 0..4 onto 0..1 of the clip.
    if (IsFirstTime())
      _animPackage.SetAnimWithPercent("turn", currRot/4);
    else
      _animPackage.SetAnimPercent(currRot/4);
  }

  bool AnimDesc.IsCompleted(float time)
  {
    return IsCompleted(time);
  }
}

public class AntAnimDescMove : AnimDescBase, AnimDesc
{
  Vector3 _screen0;
  Vector3 _screen1;
  readonly AnimPackage _animPackage;
  readonly Transform _transform;
  readonly int _rotation;

  public Vector3 Loc0 { get; private set; }

  public Vector3 Loc1 { get; private set; }

  #region animation

  readonly Animation _animation;
  readonly AnimationState _animState;

  #endregion

  public AntAnimDescMove(float startTime, float timeOffset, float duration, Vector3 loc0, Vector3 loc1, Transform transform, int rotation, AnimPackage animPackage, Animation animation)
    : base(startTime, timeOffset, duration)
  {
    Loc0 = loc0;
    Loc1 = loc1;
    _animPackage = animPackage;
    _rotation = rotation;
    _transform = transform;
    _animation = animation;

    // _animState stays null when no Animation is passed, and that null turns off the NormalHop
    // sampling in Process.
    if (_animation != null)
      _animState = _animation["NormalHop"];
  }


  static readonly string[] _animNames = new string[] { "walk0", "walk1", "walk2", "walk3" };

  public void Process(float time)
  {
    if (!IsReady(time))
      return;

    if (IsFirstTime())
    {
      _animPackage.SetAnim(_animNames[_rotation]);
      // Screen endpoints are computed once and cached, so the path is fixed at whatever the camera
      // mapping was on the first active frame.
      _screen0 = CameraController.WorldToGlobalScreen(Loc0);
      _screen1 = CameraController.WorldToGlobalScreen(Loc1);

      if (_animState != null)
      {
        // Stops any playing clip and enables NormalHop at full weight, so Process can drive it by
        // setting normalizedTime and calling Sample instead of letting it play on its own.
        _animation.Stop();
        _animState.enabled = true;
        _animState.weight = 1.0f;
      }
    }

    float percent = GetPercent(time);
    _transform.position = Vector3.Lerp(_screen0, _screen1, percent);

    if (_animState != null)
    {
      _animState.normalizedTime = percent;
      _animation.Sample();
    }
  }

  bool AnimDesc.IsCompleted(float time)
  {
    return IsCompleted(time);
  }
}

public class AntAnimDescStop : AnimDescBase, AnimDesc
{
  readonly AnimPackage _animPackage;

  public Vector3 Loc0 { get; private set; }

  readonly Transform _transform;
  readonly int _rotation;

  /// <summary>
  /// All timing is zero, so this step has no duration of its own. It picks the idle clip for the
  /// rotation once, then keeps snapping the transform to Loc0's screen position.
  /// </summary>
  public AntAnimDescStop(Vector3 loc0, Transform transform, int rotation, AnimPackage animPackage) 
    : base(0.0f, 0.0f, 0.0f)
  {
    Loc0 = loc0;
    _animPackage = animPackage;
    _rotation = rotation;
    _transform = transform;
  }

  static readonly string[] _animNames = new string[] { "idle0", "idle1", "idle2", "idle3" };

  public void Process(float time)
  {
    if (!IsReady(time))
      return;

    if (IsFirstTime())
    {
      _animPackage.SetAnim(_animNames[_rotation]);
    }

    _transform.position = CameraController.WorldToGlobalScreen(Loc0);
  }

  bool AnimDesc.IsCompleted(float time)
  {
    return IsCompleted(time);
  }
}

public class AntAnimDescMoveWithHop : AnimDescBase, AnimDesc
{
  readonly AnimPackage _animPackage;

  public Vector3 Loc0 { get; private set; }

  public Vector3 Loc1 { get; private set; }

  readonly Transform _transform;
  readonly int _rotation;

  readonly GravityArcMovement _gravityArcMovement;

  public AntAnimDescMoveWithHop(float startTime, float timeOffset, float duration, Vector3 loc0, Vector3 loc1, Transform transform, int rotation, AnimPackage animPackage)
    : base(startTime, timeOffset, duration)
  {
    Loc0 = loc0;
    Loc1 = loc1;
    _animPackage = animPackage;
    _rotation = rotation;
    _transform = transform;

    // The arc is built once in world space, and Process converts each sampled point to screen
    // space. AntAnimDescMove instead lerps between two screen points.
    _gravityArcMovement = new GravityArcMovement(loc0.x, loc0.y, loc0.z, loc1.x, loc1.y, loc1.z, 1.0f, -500.0f);
  }

  static readonly string[] _animNames = new string[] { "walk0", "walk1", "walk2", "walk3" };

  public void Process(float time)
  {
    if (!IsReady(time))
      return;

    if (IsFirstTime())
      _animPackage.SetAnim(_animNames[_rotation]);

    float percent = GetPercent(time);

    float x, y, z;
    _gravityArcMovement.FillCurrPos(percent, out x, out y, out z);
    _transform.position = CameraController.WorldToGlobalScreen(new Vector3(x, y, z));
  }

  bool AnimDesc.IsCompleted(float time)
  {
    return IsCompleted(time);
  }
}
