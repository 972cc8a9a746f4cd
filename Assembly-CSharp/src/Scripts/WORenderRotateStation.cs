/*
 * Plays a short turn animation on a rotating station when its IsRotating flag switches on, and
 * snaps back to the first frame when the flag switches off. Update detects the transition. While
 * the 0.3-second animation runs, UpdateAnimation advances the frame and the proxy's GoodRotation
 * until progress reaches 1.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[UsedImplicitly]
public class WORenderRotateStation : WORenderStatic
{
    private bool _wasRotating;
    private float _animationDuration;
    private float _animationStartTime;

    /// <summary>
    /// Left empty, so the base class's rotation handling does not run for this station.
    /// </summary>
    public override void SetRotation(int rotation)
    {

    }

    private void UpdateAnimation()
    {
        // Progress clamps at 1, and clearing the start time ends the animation.
        float curTime = (Time.time - _animationStartTime) / _animationDuration;
        if (curTime >= 1)
        {
            curTime = 1;
            _animationStartTime = 0;
        }
        SetAnimation(curTime);
    }

    private void SetAnimation(float percent)
    {
        // Frames run from 0 to 8: percent 0.5 gives frame 4, and 1 gives 8. GoodRotation works out
        // to the station's GoodRotation minus percent, so it moves from that value down to one
        // less.
        int frame = (int)(8 * percent);
        WorldObjectProxy.GoodRotation = (WorldObjectProxy.WorldObject as WORotateStation).GoodRotation + (1 - percent) - 1;
        PoseAnim("idle", frame);
    }

    public override void Update()
    {
        base.Update();
        var worldObject = WorldObjectProxy.WorldObject as WORotateStation;
        if (worldObject == null) return;
        if (_wasRotating != worldObject.IsRotating)
        {
            _wasRotating = worldObject.IsRotating;
            if (_wasRotating)
            {
                _animationStartTime = Time.time;
                _animationDuration = 0.3f;
            }
            else
            {
                _animationStartTime = 0;
                SetAnimation(0);
            }
        }
        else if (_animationStartTime > 0 && _animationDuration > 0)
        {
            UpdateAnimation();
        }
    }

    private void PoseAnim(string anim, int frame)
    {
        if (Sprite != null)
        {
            // If the main sprite lacks the animation, the shadow is not posed either.
            if (Sprite.GetAnim(anim) != null)
            {
                Sprite.PlayAnim(anim, frame);
                Sprite.PauseAnim();
            }
            else
            {
                // Missing anim--probably still loading
                return;
            }
        }
        if (ShadowSprite != null && ShadowSprite.GetAnim(anim) != null)
        {
            ShadowSprite.PlayAnim(anim, frame);
            ShadowSprite.PauseAnim();
        }
    }
}
