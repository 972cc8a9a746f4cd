/*
 * Sizes a BTButton background to fit one or several SpriteText labels plus padding, restarts the
 * button so the new size takes effect, and destroys any collider on this object. Color and
 * PixelSize pass straight through to the button.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverBack : MonoBehaviour
{
    public int Padding = 8;
    /// <summary>
    /// Fetched in Awake, so SetupForShow and both properties need Awake to have run first.
    /// </summary>
    private BTButton _btButton;

    [UsedImplicitly]
    private void Awake()
    {
        _btButton = GetComponent<BTButton>();
    }

    public void SetupForShow(SpriteText spriteText)
    {
        // The text size is rounded to whole pixels before Padding is added on each side; for
        // example, 101.4 x 20.6 with Padding 8 gives 117 x 37.
        float width = Mathf.Round(spriteText.PixelSize.x);
        float height = Mathf.Round(spriteText.PixelSize.y);
        float sx = Mathf.RoundToInt(width + 2 * Padding);
        float sy = Mathf.RoundToInt(height + 2 * Padding);
        _btButton.SetSizeOnScreen(sx, sy);
        _btButton.Start();
        // Any collider on this object is destroyed after each setup.
        if (collider != null)
        {
            Destroy(collider);
        }
    }

    public void SetupForShow(List<SpriteText> spriteTexts)
    {
        float minx = float.MaxValue;
        float miny = float.MaxValue;
        float maxx = float.MinValue;
        float maxy = float.MinValue;
        // Each label's local x and negated local y (downward positive) serve as its top-left
        // corner, extended by its rounded pixel size.
        foreach (SpriteText spriteText in spriteTexts)
        {
            minx = Mathf.Min(minx, spriteText.transform.localPosition.x);
            miny = Mathf.Min(miny, -spriteText.transform.localPosition.y);
            maxx = Mathf.Max(maxx, spriteText.transform.localPosition.x + Mathf.Round(spriteText.PixelSize.x));
            maxy = Mathf.Max(maxy, -spriteText.transform.localPosition.y + Mathf.Round(spriteText.PixelSize.y));
        }
        // Width is the span plus twice minx; for example, labels starting at x=8 and ending at 108
        // give 100 + 16 = 116. Height is built the same way from miny.
        float width = Mathf.RoundToInt(maxx - minx + 2 * minx);
        float height = Mathf.RoundToInt(maxy - miny + 2 * miny);
        _btButton.SetSizeOnScreen(width, height);
        _btButton.Start();
        if (collider != null)
        {
            Destroy(collider);
        }
    }

    public Color Color
    {
        set
        {
            _btButton.SetColor(value);
        }
    }

    public Vector2 PixelSize
    {
        get
        {
            return _btButton.PixelSize;
        }
    }
}
