/*
 * Keeps a pool of firefly objects under this object and fades them with the day/night cycle. Each
 * frame, Update rebuilds the pool when its size differs from NumFireflies. It rebuilds an alpha
 * curve over cycle ticks when the config's day or night tick bounds change, then samples that
 * curve at the current cycle position. A non-zero sample counts as night unless the game is in
 * infinite day. Night changes reach the fireflies only when they flip, while alpha is pushed on
 * every night frame.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Object = UnityEngine.Object;


public class AmbientRenderMgr : MonoBehaviour
{
    public int NumFireflies = 100;
    public float FireflyDuration = 1f;

    public GameInstance GameInstance;
    public ClientProcessing ClientProcessing;
    public GameObject FireflyPrefab;

    /// <summary>
    /// Rebuilt as a whole by SetupFireflies; a mismatch between its count and NumFireflies is what
    /// triggers that rebuild.
    /// </summary>
    private readonly List<FireflyPrefab> _fireflySprites = new List<FireflyPrefab>();

    private bool _lastIsNight;

    /// <summary>
    /// Cached curve plus the four tick bounds it was built from; any mismatch with the current
    /// config makes Update rebuild it.
    /// </summary>
    private AnimationCurve _alphaCurve;
    private int _lastTicksAtDayStart;
    private int _lastTicksAtDayEnd;
    private int _lastTicksAtNightEnd;
    private int _lastTicksAtNightStart;

    [UsedImplicitly]
    private void Start()
    {
    }

    /// <summary>
    /// Destroys every current firefly before instantiating a fresh set, so changing NumFireflies at
    /// runtime replaces the pool instead of growing it.
    /// </summary>
    private void SetupFireflies()
    {
        foreach (var firefly in _fireflySprites)
        {
            Destroy(firefly.Sprite.gameObject);
        }

        _fireflySprites.Clear();

        for (int i = 0; i < NumFireflies; i++)
        {
            var fireflyObject = Instantiate(FireflyPrefab) as GameObject;
            if (fireflyObject == null)
            {
                continue;
            }

            fireflyObject.transform.parent = transform;
            fireflyObject.SetActive(false);

            _fireflySprites.Add(fireflyObject.GetComponent<FireflyPrefab>());
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        // No world has been sized yet, so there is nothing to draw over.
        if (GameInstance.Game.World.XSize == 0)
        {
            return;
        }     

        if (_fireflySprites.Count != NumFireflies)
        {
            SetupFireflies();
        }

        // update the firefly alpha values based on the differece from day/night
        var currentCycleIncrement = ClientProcessing.GameInstance.Game.CurrCycleIncrement;
        var config = ClientProcessing.Config;
        var ticksAtDayEnd = config.TicksAtDayEnd(currentCycleIncrement);
        var updateGoo = (_lastTicksAtDayStart != ClientProcessing.Config.TicksAtDayStart ||
            _lastTicksAtDayEnd != ticksAtDayEnd ||
            _lastTicksAtNightEnd != config.TicksAtNightEnd ||
            _lastTicksAtNightStart != config.TicksAtNightStart);


        // Example with night start 0, night end 40 and day end 200: keys (0, .4), (20, 1), (40,
        // .4), (50, 0), (190, 0), (200, .4), so alpha peaks mid-night and stays zero through the
        // day. The midpoint uses integer division.
        if (_alphaCurve == null || updateGoo)
        {
            var keys = new Keyframe[6];
            keys[0] = new Keyframe(0, .4f);
            keys[1] = new Keyframe((ClientProcessing.Config.TicksAtNightStart + ClientProcessing.Config.TicksAtNightEnd) / 2, 1f);
            keys[2] = new Keyframe(ClientProcessing.Config.TicksAtNightEnd, .4f);
            keys[3] = new Keyframe(ClientProcessing.Config.TicksAtNightEnd + 10, 0f);
            keys[4] = new Keyframe(ticksAtDayEnd - 10, 0f);
            keys[5] = new Keyframe(ticksAtDayEnd, 0.4f);

            HelperFunctions.MakeKeyframesLinear(keys);
            _alphaCurve = new AnimationCurve(keys);
            _lastTicksAtDayStart = config.TicksAtDayStart;
            _lastTicksAtDayEnd = ticksAtDayEnd;
            _lastTicksAtNightStart = config.TicksAtNightStart;
            _lastTicksAtNightEnd = config.TicksAtNightEnd;
        }

        // adjust the alpha for all fireflies
        var heartBeatCurrCount = GameInstance.GameProcessing.CurrCycleIncrementAcrossPhasesAsFloat;
        var val = _alphaCurve.Evaluate(heartBeatCurrCount);
        // The small threshold treats near-zero curve values as day.
        var isNight = System.Math.Abs(val) > 0.001f;
        if (this.GameInstance.Game.InfiniteDay)
        {
            isNight = false;
        }

        // Only flips are sent, so SetIsNight runs once per transition rather than every frame;
        // _lastIsNight starts false, so nothing is sent until the first night frame.
        if (isNight != _lastIsNight)
        {
            foreach (var firefly in _fireflySprites)
            {
                firefly.SetIsNight(isNight);
            }

            _lastIsNight = isNight;
        }

        if (isNight)
        {
            foreach (var firefly in _fireflySprites)
            {
                firefly.SetAlpha(val);
            }
        }
    }
}
