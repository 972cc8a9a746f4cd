/*
 * Toggles a vignetting blur with the "TiltShift" debug flag. While the blur is on, it eases
 * between MinBlur and MaxBlur according to how fast the camera moves.
 */
using LanleVo.Simulation;
using UnityEngine;

public class PostEffectMgr : MonoBehaviour
{
    /// <summary>
    /// Hysteresis bounds: speeds above StartBlurAt turn full blur on, speeds below StopBlurAt turn
    /// it off, and speeds in between keep the previous state.
    /// </summary>
    public float StartBlurAt = 1000f;
    public float StopBlurAt = 100f;

    public float MinBlur = 0.2f;
    public float MaxBlur = 5f;
    public float SecondsToChangeUp = 0.2f;
    public float SecondsToChangeDown = 0.5f;

    private Vignetting _vignetting;
    private float percentage;
    private bool FullBlur;

    private void Start()
    {
        _vignetting = GetComponent<Vignetting>();
    }

    private void Update()
    {
        if (Globals.GameInstance == null)
        {
            return;
        }

        var applyBlur = Globals.DebugMgr.IsSet("TiltShift");
        if (_vignetting.enabled != applyBlur)
        {
            _vignetting.enabled = applyBlur;
        }

        if (_vignetting.enabled)
        {
            float velocity = Globals.GameInstance.MasterRenderMgr.CameraController.ObservedVelocity.magnitude;
            if (velocity > this.StartBlurAt)
            {
                this.FullBlur = true;
            }
            else if (velocity < this.StopBlurAt)
            {
                this.FullBlur = false;
            }

            float targetBlur = this.FullBlur ? this.MaxBlur : this.MinBlur;

            if (velocity != 0f)
            {
                if (targetBlur != this._vignetting.blur)
                {
                    // Progress rises by deltaTime / 0.2 per frame while below the target and falls
                    // by deltaTime / 0.5 while above it, clamped to 0..1. Squaring eases it, so
                    // progress 0.5 gives 0.25 × 4.8 + 0.2 = 1.4.
                    this.percentage = Mathf.Clamp01(this.percentage + Time.deltaTime / ((this._vignetting.blur < targetBlur) ? SecondsToChangeUp : -SecondsToChangeDown));
                    this._vignetting.blur = (Mathf.Pow(this.percentage, 2f) * (this.MaxBlur - this.MinBlur)) + this.MinBlur;
                }
            }
            else
            {
                // A still camera snaps to MinBlur but keeps percentage, so the next move starts
                // from the old progress.
                this._vignetting.blur = MinBlur;
            }
        }
    }
}
