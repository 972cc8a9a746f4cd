/// <summary>
/// Timing helper for one animation: the real start is the given start plus the offset plus a fixed
/// 0.1, and progress runs from there over the duration. For example, start 2, offset 0.5 and
/// duration 1 give a real start of 2.6, so time 3.1 reads 0.5.
/// </summary>
public class AnimDescBase
{
    readonly float _actualStartTime;
    readonly float _duration;
    bool _isFirstTime = true;

    public AnimDescBase(float startTime, float timeOffset, float duration)
	{
        _actualStartTime = startTime + timeOffset + .1f;
        _duration = duration;
	}

    public bool IsReady(float time)
    {
        return time >= _actualStartTime;
    }

    public bool IsCompleted(float time)
    {
        return time >= _actualStartTime + _duration;    
    }

    /// <summary>
    /// Returns true on the first call only.
    /// </summary>
    public bool IsFirstTime()
    {
        if (_isFirstTime)
        {
            _isFirstTime = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Capped at 1 but not floored, so times before the real start give negative values; a zero or
    /// negative duration reads as 1.
    /// </summary>
    public float GetPercent(float time)
    {
        float percent = 1f;
        if (_duration > 0)
        {
            percent = (time - _actualStartTime) / _duration;
        }

        if (percent > 1)
        {
            percent = 1;
        }
        return percent;
    }

}
