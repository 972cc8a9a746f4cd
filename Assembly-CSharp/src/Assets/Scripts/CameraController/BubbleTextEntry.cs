/*
 * A pooled floating text label that fades from its given color to fully transparent over a set
 * duration while drifting away from a world location, then hands itself back to its BubbleTextMgr.
 * Awake caches the SpriteText that Init needs, and Update then drives the fade, the position and
 * the recycling each frame.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class BubbleTextEntry : MonoBehaviour
{
    private SpriteText _spriteText;
    private float _startTime;
    private WorldLoc _loc;
    private float _duration;
    private float _speed;
    private BubbleTextMgr _manager;
    private Color _color;
    private Color _clearVersion;

    [UsedImplicitly]
    private void Awake()
    {
        _spriteText = GetComponent<SpriteText>();
        _startTime = Time.time;
    }

    public void Init(WorldLoc loc, string str, Color color, float duration, float speed, BubbleTextMgr manager)
    {
        Assert.Test(_spriteText != null);

        _manager = manager;
        _loc = loc.Clone();
        _spriteText.Text = str;
        _duration = duration;
        _speed = speed;
        _startTime = Time.time;

        _color = color;
        _clearVersion = new Color(_color.r, _color.g, _color.b, 0);
    }

    [UsedImplicitly]
    private void Update()
    {
        Assert.Test(_startTime > 0);
        float timeSinceStart = Time.time - _startTime;

        // This is the fraction of the lifetime elapsed, clamped to 1. For example, 1.5 s into a 3
        // s duration gives 0.5, so the color is halfway to transparent.
        float completeness = timeSinceStart / _duration;
        if (completeness > 1)
        {
            completeness = 1;
        }

        _spriteText.SetColor(Color.Lerp(_color, _clearVersion, completeness));

        Vector3 screenPos = CameraController.WorldToGlobalScreen(_loc, timeSinceStart * _speed);
        // Rounding snaps the label to whole screen units, and z stays fixed at 10.
        gameObject.transform.localPosition = new Vector3(Mathf.Round(screenPos.x), Mathf.Round(screenPos.y), 10);

        if (completeness >= 1)
        {
            _manager.Recycle(this);
        }
    }
}
