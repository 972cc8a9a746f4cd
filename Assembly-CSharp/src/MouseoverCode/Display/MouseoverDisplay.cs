/*
 * Shows a tooltip panel beside the mouse cursor and fades its sprites, text and buttons in after a
 * delay. Show runs the subclass's Setup, records the mouseover and fade start time, then calls
 * Update at once so the panel is placed before its first frame. Update recomputes position and
 * alpha every frame while the object is active. The color adjusters are built on the first fade
 * and kept until Hide, which restores full alpha and drops them so the next Show rebuilds them
 * from the current children.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public abstract class MouseoverDisplay : MonoBehaviour
{
    /// <summary>
    /// Pixel gap between the cursor and the nearest edge of the tooltip.
    /// </summary>
    private const int Offset = 10;
    private List<ColorAdjust> _colorAdjusts;

    private float StartTime { get; set; }

    private Mouseover CurrMouseover { get; set; }

    protected abstract int Width();

    protected abstract int Height();

    protected abstract bool Setup(Mouseover mouseover);

    public bool Show(Mouseover mouseover)
    {
        // Asking again for the mouseover already shown returns true without restarting the fade or
        // calling Setup.
        if (mouseover == CurrMouseover)
            return true;
        // The object is activated before Setup and switched off again if Setup fails, so a failed
        // Show leaves nothing visible.
        gameObject.SetActive(true);
        if (!Setup(mouseover))
        {
            gameObject.SetActive(false);
            return false;
        }

        CurrMouseover = mouseover;
        // Alpha stays at 0 until this time, because Update clamps the negative elapsed time to 0.
        StartTime = Time.time + Mouseover.FadeinDelay;
        Update();

        return true;
    }

    public void Hide()
    {
        if (_colorAdjusts != null)
        {
            // Restores full alpha before the list is dropped, so the children are not left faded
            // when the panel is reused.
            foreach (ColorAdjust ca in _colorAdjusts)
                ca.Adjust(1.0f);
            _colorAdjusts = null;
        }
        CurrMouseover = null;
        gameObject.SetActive(false);
    }

    private void UpdatePosition()
    {
        float x = Input.mousePosition.x;
        float y = Input.mousePosition.y;

        // By default minx is the left edge and maxy the top edge of a tooltip placed left of and
        // above the cursor; cursor (300, 200) with a 150x80 tooltip gives minx 140, maxy 290.
        float minx = x - Offset - Width();
        float maxy = y + Offset + Height();

        if (minx < 20) // Offscreen to the left
        {
            if (maxy >= Screen.height - 20) // Offscreen to the top as well, so draw next to cursor instead below it
            {
                minx = x + Offset + 13;
                maxy = y - Offset; // Top align tooltip with cursor
            }
            else
            {
                minx = x + Offset;
            }
        }
        else if (maxy >= Screen.height - 20) // Too far up (and not too far left), so lower maxy under the cursor)
        {
            maxy = y - Offset;
            // If that made the tooltip go off the bottom of the screen, try raising it instead.
            if (maxy - Height() < 20)
                maxy = Height() + 20;
        }

        // Converts to coordinates centred on the screen; Screen.width / 2 is integer division, so
        // on 1024x768 a minx of 140 becomes -372.
        minx = (int)(minx - Screen.width / 2);
        maxy = (int)(maxy - Screen.height / 2);

        transform.localPosition = new Vector3(minx, maxy, -50);
    }

    [UsedImplicitly]
    private void Update()
    {
        UpdatePosition();
        // Alpha rises linearly from 0 to 1 over FadeinTime; with FadeinTime 0.5, a time 0.25 after
        // StartTime gives 0.5.
        UpdateFade(Mathf.Clamp01((Time.time - StartTime) / Mouseover.FadeinTime));
    }

    private void SetupColorAdjusts()
    {
        // Children added after this point are not faded until Hide clears the list and it is
        // rebuilt.
        _colorAdjusts = new List<ColorAdjust>();

        PackedSprite[] spriteChildren = GetComponentsInChildren<PackedSprite>(true);
        foreach (PackedSprite s in spriteChildren)
            _colorAdjusts.Add(new ColorAdjust(s));

        SpriteText[] textChildren = GetComponentsInChildren<SpriteText>(true);
        foreach (SpriteText t in textChildren)
            _colorAdjusts.Add(new ColorAdjust(t));

        BTButton[] butChildren = GetComponentsInChildren<BTButton>(true);
        foreach (BTButton b in butChildren)
            _colorAdjusts.Add(new ColorAdjust(b));
    }

    private void UpdateFade(float alpha)
    {
        if (_colorAdjusts == null)
        {
            SetupColorAdjusts();
            Assert.Test(_colorAdjusts != null);
        }

        foreach (ColorAdjust ca in _colorAdjusts)
            ca.Adjust(alpha);
    }
}
