/*
 * Drives an XP progress bar. SetInfo records the level's range and a target value clamped to the
 * maximum, and redraws at once with the last settled value. Update then interpolates from that
 * settled value toward the target over _duration, redrawing the width and label each frame until
 * the target is reached.
 */
using JetBrains.Annotations;
using UnityEngine;

public class PrinceLevelBar : MonoBehaviour
{
    [UsedImplicitly]
    public BTButton Bar;

    [UsedImplicitly]
    public SpriteText Text;

    [UsedImplicitly]
    public int MaxBarSpriteWidth;

    int _currXP;
    int _destXP;

    float _startTime = 0;
    float _duration = 0.5f;

    int _currMin;
    int _currMax;

    public void SetInfo(int curr, int min, int max, bool immediate)
    {
        _currMin = min;
        _currMax = max;
        _destXP = Mathf.Min(curr, max);
        _duration = immediate ? 0.0f : 0.25f;
        _startTime = Time.time;

        SetCurrent(_currXP);
    }

    void SetCurrent(int curr)
    {
        // An empty range would divide by zero below, so the bar is simply drawn full.
        if (_currMin == _currMax)
        {
            Bar.SetSizeOnScreen(MaxBarSpriteWidth, Bar.sizeOnScreen.y);
        }
        else
        {
            // Integer maths, multiplied before dividing so it doesn't truncate to zero: min 100,
            // max 200, curr 150, width 300 gives 50*300/100 = 150. Values under min give 0.
            Bar.SetSizeOnScreen(Mathf.Max(curr - _currMin, 0)*MaxBarSpriteWidth/(_currMax - _currMin), Bar.sizeOnScreen.y);
        }
        Bar.Start();
        Text.Text = string.Format("{0} of {1} xp", curr, _currMax);
    }

    private void Update()
    {
        if (_currXP == _destXP)
        {
            return;
        }

        var newXP = (int) Mathf.Lerp(_currXP, _destXP, (Time.time - _startTime)/_duration);

        SetCurrent(newXP);

        if (newXP == _destXP)
        {
            // Only now does the settled value advance, so each frame lerps from the same start.
            _currXP = _destXP;
        }
    }
}
