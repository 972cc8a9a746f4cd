/*
 * Poses a transfer station's arm by choosing a frame of its "idle" sprite animation from the
 * simulation object's transfer state and rotation. Update compares the state and rotation with
 * cached copies, and only a change picks new start and end arm rotations. AcceptingInput and
 * Transferred pose the arm at once, while Transferring and Resetting start a 0.3-second sweep.
 * While _animationStartTime is nonzero, later Update calls advance that sweep through
 * UpdateAnimation. SetAnimation turns the interpolated rotation into a frame index and a good
 * rotation, and PoseAnim holds that frame on the sprite and its shadow.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;


[UsedImplicitly]
public class WORenderTransferStation : WORenderStatic
{
    TransferState _lastTransferState;
    int _lastRotation;

    int _currArmRotation;
    int _destArmRotation;

    bool _noFrameDupes;
    
    /// <summary>
    /// Seconds a sweep lasts; set to 0.3 each time Transferring or Resetting begins.
    /// </summary>
    float _animationDuration;
    /// <summary>
    /// A zero value means no sweep is running; Update checks this before it calls UpdateAnimation.
    /// </summary>
    float _animationStartTime;
    
    /// <summary>
    /// The body is empty, so rotation requests do nothing here; the station's facing is folded into
    /// the frame index in SetAnimation instead.
    /// </summary>
    public override void SetRotation(int rotation) { }

    void UpdateAnimation()
    { 
        // Fraction of the sweep elapsed, for example a start at 10.0 with duration 0.3 gives 0.5
        // at time 10.15.
        var percent = (Time.time - _animationStartTime)/ _animationDuration;
        if (percent >= 1)
        {
            percent = 1;
            // Clearing the start time ends the sweep, so the next unchanged Update stops calling
            // this method after the final pose at percent 1.
            _animationStartTime = 0;
        }

        SetAnimation(_currArmRotation, _destArmRotation, percent);
    }
    
    const int StationRotationMod = 31;

    void SetAnimation(int startRotation, int endRotation, float percent)
    {
        float rotValue;
        // Going from 3 to 0 is interpolated as 3 to 4, so the arm takes the one-step wrap instead
        // of sweeping back through 2 and 1; the reverse case below does the same.
        if (startRotation == 3 && endRotation == 0)
        {
            rotValue = Mathf.Lerp(3, 4, percent);
        }
        else if (startRotation == 0 && endRotation == 3)
        {
            rotValue = Mathf.Lerp(4, 3, percent);
        }
        else
        {
            rotValue = Mathf.Lerp(startRotation, endRotation, percent);
        }

        int idx;
        
        if (_noFrameDupes)
        {
            // Used when TurnAmount is 2; for example _lastRotation 1 and rotValue 1.5 give (2.5 *
            // 31 / 4) = 19.375, truncated to 19, and 19 % 31 = 19.
            idx = ((int)((_lastRotation + rotValue) * StationRotationMod / 4f)) % StationRotationMod;
            WorldObjectProxy.GoodRotation = rotValue;
        }
        else
        {
            idx = (int) (rotValue * 6);
            // 31/4 is integer division (7); for example rotValue 0.5 with _lastRotation 1 gives 3
            // + 3 * 7 = 24.
            idx += ((4 - _lastRotation)%4) * (StationRotationMod/4);

            WorldObjectProxy.GoodRotation = 4 - rotValue;
        }
        
        PoseAnim("idle", idx);
    }
    
    public override void Update()
    {
        base.Update();

        WOTransferStation transferStation = WorldObjectProxy.WorldObject as WOTransferStation;
        if (transferStation == null)
        {
            return;
        }

        // Nothing changed in the simulation, so only a running sweep needs advancing.
        if (_lastTransferState == transferStation.TransferState && _lastRotation == transferStation.Rotation)
        {
            if (_animationStartTime > 0)
            {
                UpdateAnimation();
            }
            return;
        }
        
        var maxRotation = transferStation.WODesc.TurnAmount;
        // Selects which frame mapping SetAnimation uses.
        _noFrameDupes = (maxRotation == 2);

        _lastRotation = transferStation.Rotation;
        _lastTransferState = transferStation.TransferState;
        
        switch (_lastTransferState)
        {
            case TransferState.AcceptingInput:
                _currArmRotation = 0;
                _destArmRotation = 0;
                _animationStartTime = 0;
                SetAnimation(_currArmRotation, _destArmRotation, 1);
                break;

            case TransferState.Transferring:
                _currArmRotation = 0;
                _destArmRotation = maxRotation;
                // SetAnimation is not called here, so the first swept pose appears on the next
                // Update.
                _animationStartTime = Time.time;
                _animationDuration = 0.3f;
                break;

            case TransferState.Transferred:
                _currArmRotation = maxRotation;
                _destArmRotation = maxRotation;
                _animationStartTime = 0;
                SetAnimation(_currArmRotation, _destArmRotation, 1);
                break;

            case TransferState.Resetting:
                _currArmRotation = maxRotation;
                _destArmRotation = 0;
                _animationStartTime = Time.time;
                _animationDuration = 0.3f;
                break;
        }
    }

    /// <summary>
    /// PlayAnim followed by PauseAnim holds a single frame. If the main sprite lacks the animation,
    /// the method returns before the shadow is posed; if the main sprite is null, the shadow is
    /// still posed.
    /// </summary>
    void PoseAnim(string anim, int frame)
    {
        if (Sprite != null)
        {
            if (Sprite.GetAnim(anim) != null)
            {
                Sprite.PlayAnim(anim, frame);
                Sprite.PauseAnim();
            }
            else
            {
                return;
            }
        }
        
        if (ShadowSprite != null)
        {
            if (ShadowSprite.GetAnim(anim) != null)
            {
                ShadowSprite.PlayAnim(anim, frame);
                ShadowSprite.PauseAnim();
            }
        }
    }
}
