/*
 * Provides the concrete animation steps, each moving a SpriteSet, and where needed a Transform,
 * over one time window. Every Process call does nothing until the base class reports the step
 * ready. On its first active call a step selects a sprite set ("turn" or "walk_N"). Each active
 * call then maps the base class's percent for that time to a colour, a facing or a screen
 * position. World locations pass through CameraController.WorldToGlobalScreen, and the hop variant
 * takes its height from a GravityArcMovement built once in the constructor.
 */
using System.Globalization;
using System.Linq;
using LanleVo.Simulation;
using UnityEngine;

public class AnimDescFadeIn : AnimDescBase, AnimDesc
{
    #region Base Functions
    public AnimDescFadeIn(float startTime, float timeOffset, float duration, Vector3 loc, Color color0, Color color1, int rotation, 
                                Transform transform, SpriteSet spriteSet) : base(startTime, timeOffset, duration) {
        Loc = loc;
        Transform = transform;
        _color0 = color0;
        _color1 = color1;
        _rotation = rotation;
        _spriteSet = spriteSet;
    }

    public Vector3 Loc { get; private set; }
    public Transform Transform { get; private set; }
    #endregion

    private readonly Color _color0;
    private readonly Color _color1;
    private readonly int _rotation;
    private readonly SpriteSet _spriteSet;

    public void Process(float time) {
        if (IsReady(time) == false) {
            return;
        }

        // The transform is placed once and the sprite is posed on the "turn" set at the given
        // rotation with progress 0, so later calls only change the colour.
        if (IsFirstTime()) {
            Transform.position = CameraController.WorldToGlobalScreen(Loc);
            _spriteSet.SetCurrSpriteSet("turn");
            _spriteSet.SetCurrFrame(_rotation, 0);
        }

        var percent = GetPercent(time);

        // SpriteSet.SetColor colours the current entry and any slaved set, so the fade covers them
        // all.
        _spriteSet.SetColor(Color.Lerp(_color0, _color1, percent));
    }

    /// <summary>
    /// Exposes the base class IsCompleted through the interface without adding any logic.
    /// </summary>
    bool AnimDesc.IsCompleted(float time)
    {
        return IsCompleted(time);
    }
}


public class AnimDescRotate : AnimDescBase, AnimDesc
{
    #region Base Functions
    public AnimDescRotate(float startTime, float timeOffset, float duration, float rotation0, float rotation1,
                          SpriteSet spriteSet) : base(startTime, timeOffset, duration) {
        _rotation0 = rotation0;
        _rotation1 = rotation1;
        _spriteSet = spriteSet;
    }
    #endregion

    private readonly float _rotation0;
    private readonly float _rotation1;
    private readonly SpriteSet _spriteSet;

    public void Process(float time) {
        if (IsReady(time) == false) {
            return;
        }

        if (IsFirstTime()) {
            _spriteSet.SetCurrSpriteSet("turn");
        }

        var percent = GetPercent(time);

        // rotate from rotation0 to rotation1 along the shortest arc

        var currRotation = Mathf.LerpAngle(_rotation0*90, _rotation1*90, percent)/90.0f;
        // The shortest arc can cross zero and go negative. One full turn (4) is added, so -0.5
        // becomes 3.5.
        if (currRotation < 0) {
            currRotation += 4;
        }

        _spriteSet.SetCurrFrame(currRotation, 0);
    }

    bool AnimDesc.IsCompleted(float time)
    {
        return IsCompleted(time);
    }
}

public class AnimDescMove : AnimDescBase, AnimDesc
{
    #region Base Functions
    public AnimDescMove(float startTime, float timeOffset, float duration, Vector3 loc0, Vector3 loc1, 
        Transform transform, int rotation, SpriteSet spriteSet) : base(startTime, timeOffset, duration) {
        Loc0 = loc0;
        Loc1 = loc1;
        _spriteSet = spriteSet;
        _rotation = rotation;
        _transform = transform;
    }

    public Vector3 Loc0 { get; private set; }
    public Vector3 Loc1 { get; private set; }
    #endregion

    private readonly SpriteSet _spriteSet;
    private readonly Transform _transform;
    private readonly int _rotation;

    public void Process(float time) {
        if (IsReady(time) == false) {
            return;
        }

        if (IsFirstTime()) {
            // The facing is encoded in the set name, and InvariantCulture keeps the digits the
            // same in every locale. This is why SetCurrFrame below always passes rotation 0.
            _spriteSet.SetCurrSpriteSet("walk_" + _rotation.ToString(CultureInfo.InvariantCulture));
        }

        var percent = GetPercent(time);

        _transform.position = CameraController.WorldToGlobalScreen(Vector3.Lerp(Loc0, Loc1, percent));
        _spriteSet.SetCurrFrame(0, percent);
    }


    bool AnimDesc.IsCompleted(float time) {
        return IsCompleted(time);
    }
}

public class AnimDescMoveWithHop : AnimDescBase, AnimDesc
{
    #region Base Functions
    public AnimDescMoveWithHop(float startTime, float timeOffset, float duration, Vector3 loc0, Vector3 loc1, 
        Transform transform, int rotation, SpriteSet spriteSet) : base(startTime, timeOffset, duration) {

        Loc0 = loc0;
        Loc1 = loc1;
        _spriteSet = spriteSet;
        _rotation = rotation;
        _transform = transform;
        // totalTime is 1 because Process feeds percent in as the time. With g = -500, a level hop
        // from height 0 to 0 peaks at 62.5 when percent is 0.5.
        _gravityArcMovement = new GravityArcMovement(loc0.x, loc0.y, loc0.z, loc1.x, loc1.y, loc1.z, 1, -500);
    }

    public Vector3 Loc0 { get; private set; }
    public Vector3 Loc1 { get; private set; }
    #endregion

    private readonly SpriteSet _spriteSet;
    private readonly Transform _transform;
    private readonly int _rotation;
    private readonly GravityArcMovement _gravityArcMovement;

    public void Process(float time) {
        if (IsReady(time) == false) {
            return;
        }

        if (IsFirstTime()) {
            _spriteSet.SetCurrSpriteSet("walk_" + _rotation.ToString(CultureInfo.InvariantCulture));
        }

        var percent = GetPercent(time);

        
        float x, y, height;
        _gravityArcMovement.FillCurrPos(percent, out x, out y, out height);

        _transform.position = CameraController.WorldToGlobalScreen(new Vector3(x, y, height));
        _spriteSet.SetCurrFrame(0, percent);
    }


    bool AnimDesc.IsCompleted(float time) {
        return IsCompleted(time);
    }
}

public class GravityArcMovement {
    
    /// <summary>
    /// x and y move linearly while z follows a constant-gravity parabola that starts at z0 and
    /// lands exactly on z1 at totalTime. totalTime must be nonzero because it is a divisor.
    /// </summary>
    public GravityArcMovement(float x0, float y0, float z0, float x1, float y1, float z1, float totalTime, float g)
    {
        _x0 = x0;
        _y0 = y0;
        _z0 = z0;
        _x1 = x1;
        _y1 = y1;
        _z1 = z1;
        _totalTime = totalTime;
        _g = g;
        var totalHeight = _z1 - _z0;

        // Solves z0 + v0*T + g*T*T/2 = z1 for v0. Example: z0 = z1 = 0, T = 1, g = -500 gives v0 =
        // 250.
        _velV0 = (totalHeight - (_g*totalTime*totalTime/2))/totalTime;

    }

    /// <summary>
    /// t uses the same units as totalTime. Mathf.Lerp clamps t/totalTime to 0..1 for x and y, but z
    /// is not clamped and keeps following the parabola past totalTime.
    /// </summary>
    public void FillCurrPos(float t, out float x, out float y, out float z) {
        x = Mathf.Lerp(_x0, _x1, t/_totalTime);
        y = Mathf.Lerp(_y0, _y1, t/_totalTime);
        z = _z0 + (_velV0*t) + ((_g*t*t)/2);
    }

    readonly float _x0;
    readonly float _y0;
    readonly float _z0;
    readonly float _x1;
    readonly float _y1;
    readonly float _z1;
    readonly float _totalTime;
    readonly float _g;
    readonly float _velV0;
}
