/*
 * Defines two timed animation steps whose timing (readiness, first call, progress and completion)
 * comes from AnimDescBase. The fade-in step places its transform once in screen space and picks a
 * walk animation on the AnimPackage by rotation. On every ready call after that, it blends the
 * package color from the first color to the second. The wait step does nothing per call and only
 * takes up its duration.
 */
using UnityEngine;

// loc is world position
// color is applied to all sprites

public class AntAnimDescFadeIn : AnimDescBase, AnimDesc
{
    public AntAnimDescFadeIn(float startTime, float timeOffset, float duration, Vector3 loc, Color color0, Color color1, int rotation, Transform transform, AnimPackage animPackage) : base(startTime, timeOffset, duration)
    {
        Loc = loc;
        Transform = transform;

        _color0 = color0;
        _color1 = color1;

        _rotation = rotation;
        _animPackage = animPackage;
    }

    public Vector3 Loc { get; private set; }
    public Transform Transform { get; private set; }

    /// <summary>
    /// Indexed by rotation, so rotation must be 0 to 3.
    /// </summary>
    static readonly string[] _animNames = { "walk0", "walk1", "walk2", "walk3" };

    readonly Color _color0;
    readonly Color _color1;
    readonly int _rotation;
    readonly AnimPackage _animPackage;

    public void Process(float time)
    {
        if(!IsReady(time))
            return;

        // Positioning and animation choice happen once; the color blend below runs on every ready
        // call.
        if (IsFirstTime())
        {
            Transform.position = CameraController.WorldToGlobalScreen(Loc);

            _animPackage.SetAnim(_animNames[_rotation]);
        }

        // GetPercent drives the blend, so color0 shows at the start and color1 at the end.
        _animPackage.SetColor(Color.Lerp(_color0, _color1, GetPercent(time)));
    }

    /// <summary>
    /// Explicit interface method that forwards to the base class completion check.
    /// </summary>
    bool AnimDesc.IsCompleted(float time)
    {
        return IsCompleted(time);
    }
}
public class AntAnimDescWait : AnimDescBase, AnimDesc
{
    public AntAnimDescWait(float startTime, float timeOffset, float duration) : base(startTime, timeOffset, duration)
    {
    }

    public void Process(float time)
    {
    }

    /// <summary>
    /// Completes by the base class timing alone, since Process does nothing.
    /// </summary>
    bool AnimDesc.IsCompleted(float time)
    {
        return IsCompleted(time);
    }
}
