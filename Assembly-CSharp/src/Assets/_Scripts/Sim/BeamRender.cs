/*
 * Fades a beam and its base in and out on a fixed timeline, measured from StartTime against the
 * current UTC time, and can repeat. A StartTime of DateTime.MinValue, the default, means idle.
 * SetStartTime begins a run, Update applies the alpha each frame, and FadeOutImmediately shortens
 * a run so it fades out from its current alpha.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;

public class BeamRender : MonoBehaviour
{
    private const int FADE_IN_END = 500;
    private const float FADE_IN_DURATION = 500f;

    private const int FADE_OUT_START = 1000;
    private const int FADE_OUT_END = 1500;
    private const float FADE_OUT_DURATION = 500f;
    
    public BTButton Beam;
    public PackedSprite BeamBase;

    public DateTime StartTime { get; private set; }

    public TimeSpan PulseTime { get; set; }

    [UsedImplicitly]
    void Start()
    {
        Beam.SetColor(new Color(0.5f, 0.5f, 0.5f, 0));
        BeamBase.SetColor(new Color(0.5f, 0.5f, 0.5f, 0));
        Beam.Hide(true);
        BeamBase.Hide(true);
    }

    public void SetStartTime(DateTime time, bool pulse = false)
    {
        StartTime = time;
        if (pulse)
        {
            // This is a TimeSpan of FADE_OUT_END milliseconds, so a pulsing beam restarts right
            // after it finishes fading out. Calling without pulse leaves any earlier PulseTime in
            // place.
            var repeat = DateTime.MinValue.AddMilliseconds(FADE_OUT_END) - DateTime.MinValue;
            PulseTime = repeat;
        }
    }

    public void FadeOutImmediately()
    {
        if (StartTime == DateTime.MinValue)
            return;

        // If we're past the trigger duration, just stop pulsing
        int ms = (int)(DateTime.UtcNow - StartTime).TotalMilliseconds;
        // Once fade-out has begun, the current fade simply runs on.
        if (ms >= FADE_OUT_START)
        {
            PulseTime = new TimeSpan(0);
            return;
        }
        
        float fadeInPercent = 1;
        if (ms < FADE_IN_END)
        {
            fadeInPercent = ms / FADE_IN_DURATION;
        }

        // Moves StartTime back so the fade-out starts at the current alpha. At ms 200 the alpha is
        // 0.4, adjustedTime is 1300, and the fade-out alpha (1500 - 1300) / 500 is also 0.4. From
        // ms 500 on, a full-alpha fade-out begins at once.
        float adjustedTime = FADE_OUT_START + (FADE_IN_DURATION - fadeInPercent * FADE_IN_DURATION);
        StartTime = DateTime.UtcNow.AddMilliseconds(-adjustedTime);

        // No more pulsing
        PulseTime = new TimeSpan(0);
    }

    [UsedImplicitly]
    void Update()
    {
        if (StartTime != DateTime.MinValue)
        {
            int ms = (int)(DateTime.UtcNow - StartTime).TotalMilliseconds;
            // The timeline in milliseconds is: 0 to 500 fade in, 500 to 1000 full, 1000 to 1500
            // fade out, then hidden.
            if (ms < FADE_IN_END)
            {
                float percent = ms / FADE_IN_DURATION;
                Beam.Hide(false);
                BeamBase.Hide(false);
                Beam.SetColor(new Color(0.5f, 0.5f, 0.5f, percent));
                BeamBase.SetColor(new Color(0.5f, 0.5f, 0.5f, percent));
            }
            else if (ms < FADE_OUT_END)
            {
                Beam.Hide(false);
                BeamBase.Hide(false);
                Beam.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f));
                BeamBase.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f));
                if (ms >= FADE_OUT_START)
                {
                    // This equals (1500 - ms) / 500, for example 0.5 at ms 1250, and it overrides
                    // the full alpha set just above.
                    float fadeOut = (FADE_OUT_END - FADE_OUT_START - (ms - FADE_OUT_START)) / FADE_OUT_DURATION;
                    Beam.SetColor(new Color(0.5f, 0.5f, 0.5f, fadeOut));
                    BeamBase.SetColor(new Color(0.5f, 0.5f, 0.5f, fadeOut));
                }
            }
            else
            {
                Beam.Hide(true);
                BeamBase.Hide(true);
                double repeatMs = PulseTime.TotalMilliseconds;
                if (repeatMs > 0 && ms > repeatMs)
                {
                    // Restarting without pulse keeps PulseTime, so the beam keeps repeating until
                    // PulseTime is set to zero.
                    SetStartTime(DateTime.UtcNow);
                }
            }
        }
    }
}
