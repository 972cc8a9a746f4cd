/*
 * Draws a road tile by posing its main and shadow sprites on an animation chosen from the road's
 * trample mask, and fades in a weed overlay once only a saved mask remains. Update waits until the
 * game instance has synced, runs UpdateInternal and shows the sprites. For a non-ghost road it
 * then subscribes to the road's state and trample events and disables itself, so later refreshes
 * come only from those handlers, which OnDestroy removes. Ghost roads keep refreshing every frame.
 * UpdateInternal skips all sprite work when the mask, the weed stage and the opacity are unchanged
 * since the last call.
 */
using LanleVo;
using LanleVo.Simulation;
using UnityEngine;
using JetBrains.Annotations;

[UsedImplicitly]
public class WORenderRoad: MonoBehaviour
{
    /// <summary>
    /// Seconds for the weed overlay's opacity to ramp from 0 to 1.
    /// </summary>
    private const float SecondsPerWeedFrame = 2.5f;

    [UsedImplicitly]
    public WorldObjectProxy WorldObjectProxy;

    [UsedImplicitly]
    public PackedSprite Sprite;

    [UsedImplicitly]
    public PackedSprite ShadowSprite;

    [UsedImplicitly]
    public PackedSprite WeedSprite;
    private int _lastWeedGrowth;
    /// <summary>
    /// Starts at -1, outside the 0 to 63 range that AnimLookup accepts, so the first refresh never
    /// matches it.
    /// </summary>
    private int _lastTrampleMask = -1;

    private float _lastDecorationOpacity = 1.0f;
    /// <summary>
    /// The Time.time at which the saved-mask weed fade began, or -1 while no fade is running.
    /// </summary>
    private float _weedGrowthStartAt = -1.0f;

    /// <summary>
    /// Indexed directly by the trample mask. With 64 entries, a mask outside 0 to 63 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] AnimLookup =
    {
        "0000_0",           //00000000
        "1000_0",           //00000001
        "0001_0",           //00000010
        "1001_0",           //00000011
        "0010_0",           //00000100
        "1010_0",           //00000101
        "0011_0",           //00000110
        "1011_0",           //00000111
        "0100_0",           //00001000
        "1100_0",           //00001001
        "0101_0",           //00001010
        "1101_0",           //00001011
        "0110_0",           //00001100
        "1110_0",           //00001101
        "0111_0",           //00001110
        "1111_0",           //00001111
        "0000_1",           //00010000
        "1000_1",           //00010001
        "0001_1",           //00010010
        "1001_1",           //00010011
        "0010_1",           //00010100
        "1010_1",           //00010101
        "0011_1",           //00010110
        "1011_1",           //00010111
        "0100_1",           //00011000
        "1100_1",           //00011001
        "0101_1",           //00011010
        "1101_1",           //00011011
        "0110_1",           //00011100
        "1110_1",           //00011101
        "0111_1",           //00011110
        "1111_1",           //00011111
        "0000_0",           //00100000
        "deadend_enter_0",  //00100001
        "deadend_enter_1",  //00100010
        "0000_0",           //00100011
        "deadend_enter_2",  //00100100
        "0000_0",           //00100101
        "0000_0",           //00100110
        "0000_0",           //00100111
        "deadend_enter_3",  //00101000
        "0000_0",           //00101001
        "0000_0",           //00101010
        "0000_0",           //00101011
        "0000_0",           //00101100
        "0000_0",           //00101101
        "0000_0",           //00101110
        "0000_0",           //00101111
        "0000_0",           //00110000
        "0000_0",           //00110001
        "0000_0",           //00110010
        "0000_0",           //00110011
        "0000_0",           //00110100
        "0000_0",           //00110101
        "0000_0",           //00110110
        "0000_0",           //00110111
        "0000_0",           //00111000
        "0000_0",           //00111001
        "0000_0",           //00111010
        "0000_0",           //00111011
        "0000_0",           //00111100
        "0000_0",           //00111101
        "0000_0",           //00111110
        "0000_0",           //00111111
    };

    [UsedImplicitly]
    public virtual void Reset()
    {
        // Fills the references from this object's proxy and from its children named main, shadow
        // and weed. A missing child leaves its field unchanged.
        WorldObjectProxy = gameObject.GetComponent<WorldObjectProxy>();

        // main..
        {
            Transform main = transform.Find("main");
            if (main != null)
            {
                Sprite = main.GetComponent<PackedSprite>();
            }
        }

        // shadow..
        {
            Transform main = transform.Find("shadow");
            if (main != null)
            {
                ShadowSprite = main.GetComponent<PackedSprite>();
            }
        }

        // weed..
        {
            Transform main = transform.Find("weed");
            if (main != null)
            {
                WeedSprite = main.GetComponent<PackedSprite>();
            }
        }

    }


    [UsedImplicitly]
    void Awake()
    {
        // The weed sprite is optional; the main sprite, the shadow sprite and the proxy are
        // required.
        Assert.Test(Sprite != null);
        Assert.Test(ShadowSprite != null);
        Assert.Test(WorldObjectProxy != null);
    }

    [UsedImplicitly]
    void Start()
    {
        // The sprites stay hidden until the first synced refresh in Update poses them.
        Sprite.Hide(true);
        if (ShadowSprite != null)
        {
            ShadowSprite.Hide(true);
        }
    }

    [UsedImplicitly]
    void Update()
    {
        if (WorldObjectProxy == null || WorldObjectProxy.GameInstance == null)
        {
            // Without a proxy or a game instance, the component stops updating for good.
            enabled = false;
            return;
        }

        if (!WorldObjectProxy.GameInstance.HasBeenSynced)
            return;

        UpdateInternal();
        Sprite.Hide(false);
        if (ShadowSprite != null)
        {
            ShadowSprite.Hide(false);
        }

        // That's all for us.
        if (!WorldObjectProxy.WorldObject.IsGhost)
        {
            // Subscribing and disabling happen on the first synced frame; from then on, the
            // handlers below drive every refresh.
            var road = WorldObjectProxy.TerrainObject as WORoad;
            Assert.Test(road != null, "road != null");
            road.AddActiveStateChangeHandler(OnStateChanged);
            road.AddOnTrampledChangedHandler(OnTrampledChanged);
            enabled = false;
        }
    }

    void OnStateChanged(World world)
    {
        UpdateInternal();
    }

    void OnTrampledChanged()
    {
        UpdateInternal();
    }

    [UsedImplicitly]
    void OnDestroy()
    {
        if (WorldObjectProxy != null)
        {
            // Unsubscribes from the road found through TerrainObject, the same lookup Update used
            // to subscribe.
            var road = WorldObjectProxy.TerrainObject as WORoad;
            if (road != null)
            {
                road.RemoveActiveStateChangeHandler(OnStateChanged);
                road.RemoveOnTrampledChangedHandler(OnTrampledChanged);
            }
        }
    }


    [UsedImplicitly]
    private void UpdateInternal()
    {
        Assert.Test(WorldObjectProxy != null);

        if (WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.Loc != null)
        {
            gameObject.transform.position = CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc);
        }

        // The position is set first; objects that are not roads then stop here.
        var road = (WorldObjectProxy.WorldObject as WORoad);
        if (road == null)
            return;

        // A road that is not Alive disables only the main sprite and keeps its last pose; the
        // shadow is left as it is.
        Sprite.enabled = WorldObjectProxy.WorldObject.WorldObjectState == WorldObjectState.Alive;
        if (!Sprite.enabled)
            return;

        int mask;
        int weedGrowth = -1;
        float decorationOpacity = 1.0f;
        // A live trample mask wins and cancels any weed fade. Without one, a positive saved mask
        // starts the fade at weed stage 0, with opacity measured from the first call that saw it:
        // a call 1.25 seconds later gives 0.5, and 2.5 seconds or more gives 1.
        if (road.TrampleMaskVisible != 0)
        {
            mask = road.TrampleMaskVisible;
            _weedGrowthStartAt = -1.0f;
        }
        else
        {
            mask = road.SavedTrampleMaskVisible;
            if (mask > 0)
            {
                if (_weedGrowthStartAt == -1.0f)
                { 
                    _weedGrowthStartAt = Time.time;
                }

                weedGrowth = 0;
                decorationOpacity = Mathf.Clamp01((Time.time - _weedGrowthStartAt) / SecondsPerWeedFrame);
            }
        }

        // Skipping unchanged refreshes avoids restarting the paused animations.
        if (_lastTrampleMask == mask && _lastWeedGrowth == weedGrowth && _lastDecorationOpacity == decorationOpacity)
            return;

        if (_lastDecorationOpacity != decorationOpacity)
        {
            if (WeedSprite != null)
                WeedSprite.SetColor(new Color(0.5f, 0.5f, 0.5f, decorationOpacity));
            _lastDecorationOpacity = decorationOpacity;
        }

        _lastTrampleMask = mask;
        _lastWeedGrowth = weedGrowth;

        if (WeedSprite == null || weedGrowth < 2)
        {
            // PlayAnim followed by PauseAnim holds the road and the shadow on the mask's
            // animation.
            Sprite.PlayAnim(AnimLookup[_lastTrampleMask]);
            Sprite.PauseAnim();
            ShadowSprite.PlayAnim(AnimLookup[_lastTrampleMask]);
            ShadowSprite.PauseAnim();
        }
        else
        {
            Sprite.StopAnim();
            ShadowSprite.StopAnim();
        }
        if (WeedSprite != null)
        {
            // A weed stage of 0 or more shows that frame of the weed animation; -1 stops it.
            if (_lastWeedGrowth >= 0)
            {
                WeedSprite.SetFrame("weed", _lastWeedGrowth);
            }
            else
            {
                WeedSprite.StopAnim();
            }
        }
    }
}
