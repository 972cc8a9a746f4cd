/*
 * Drives a night sky tint by writing a blend colour to the global shader property _SkyColor each
 * frame. The alpha comes from a curve over cycle ticks: 0.4 at the cycle start, 0.75 at mid-night
 * and 0 through the day. The length of its transitions scales with the game's move timing. The
 * curve is rebuilt only when the config's day or night tick bounds change, and any positive alpha
 * also flags the master render manager as rendering night. The component disables itself when
 * image effects or its shader are unsupported.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class NightPostEffect : MonoBehaviour
{
    /// <summary>
    /// Curve values at the cycle start and at the day/night edges (MinSky) and at the night
    /// midpoint (MaxSky).
    /// </summary>
    private const float MinSky = 0.4f;
    private const float MaxSky = 0.75f;

    public Shader NightPostShader;
    public Color BlendColor;
    public ClientProcessing ClientProcessing;

    private Material _material;
    private AnimationCurve _alphaCurve;
    private int _lastTicksAtDayStart;
    private int _lastTicksAtDayEnd;
    private int _lastTicksAtNightEnd;
    private int _lastTicksAtNightStart;

    [UsedImplicitly]
    private void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (!NightPostShader.isSupported)
        {
            enabled = false;
            return;
        }
    }


    /// <summary>
    /// Created on first access and hidden from the scene and from saving; OnDisable destroys it,
    /// and the next access creates a new one.
    /// </summary>
    private Material Material
    {
        get
        {
            if (_material == null)
            {
                _material = new Material(NightPostShader);
                _material.hideFlags = HideFlags.HideAndDontSave;
            }
            return _material;
        }
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        if (_material)
        {
            DestroyImmediate(_material);
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        var blendAmount = ComputeBlendAmount();
        BlendColor.a = blendAmount;
        Shader.SetGlobalColor("_SkyColor", BlendColor);

        if (Globals.GameInstance != null)
        {
            Globals.GameInstance.MasterRenderMgr.IsRenderingNight = blendAmount > 0;
        }
    }

    /// <summary>
    /// Returns early when the four tick bounds match the ones the current curve was built from.
    /// </summary>
    private void Setup(Config config)
    {
        var currentCycleIncrement = ClientProcessing.GameInstance.Game.CurrCycleIncrement;
        var ticksAtDayEnd = config.TicksAtDayEnd(currentCycleIncrement);
        if (_lastTicksAtDayStart == config.TicksAtDayStart &&
            _lastTicksAtDayEnd == ticksAtDayEnd &&
            _lastTicksAtNightEnd == config.TicksAtNightEnd &&
            _lastTicksAtNightStart == config.TicksAtNightStart)
        {
            return;
        }

        _alphaCurve = new AnimationCurve();

        var moveTiming = ClientProcessing.GameInstance.Game.GetMoveTiming();
        // Transition length in ticks: a move timing of 100 gives (int)(2000 / 100) = 20 ticks at
        // each end of the daytime stretch.
        var transitionTicks = (int)(2000f/moveTiming);

        var keys = new Keyframe[6];
        keys[0] = new Keyframe(0, MinSky);
        keys[1] = new Keyframe((ClientProcessing.Config.TicksAtNightStart + ClientProcessing.Config.TicksAtNightEnd) / 2, MaxSky);
        keys[2] = new Keyframe(ClientProcessing.Config.TicksAtNightEnd, MinSky);
        keys[3] = new Keyframe(ClientProcessing.Config.TicksAtNightEnd + transitionTicks, 0f);
        keys[4] = new Keyframe(ticksAtDayEnd - transitionTicks, 0f);
        keys[5] = new Keyframe(ticksAtDayEnd, MinSky);

        HelperFunctions.MakeKeyframesLinear(keys);
        _alphaCurve = new AnimationCurve(keys);
        _lastTicksAtDayStart = config.TicksAtDayStart;
        _lastTicksAtDayEnd = ticksAtDayEnd;
        _lastTicksAtNightStart = config.TicksAtNightStart;
        _lastTicksAtNightEnd = config.TicksAtNightEnd;
    }

    private float ComputeBlendAmount()
    {
        Assert.Test(ClientProcessing != null);

        // A config with no ticks in its move cycle gives no tint, and in that case the curve is
        // not built.
        if (ClientProcessing.Config.NumTicksInMoveCycle(0) == 0)
        {
            return 0;
        }

        Setup(ClientProcessing.Config);

        var heartBeatCurrCount = ClientProcessing.GameInstance.GameProcessing.CurrCycleIncrementAcrossPhasesAsFloat;
        var val = _alphaCurve.Evaluate(heartBeatCurrCount);

        // Clamped so the result is a valid colour alpha.
        return Mathf.Clamp(val, 0f, 1f);
    }
}
