/*
 * Keeps the most recent maxSize formatted messages in a fixed ring of slots and lists them oldest
 * first. LogEvent writes at _mark and advances it, wrapping to 0, so once the ring is full each
 * new message overwrites the oldest one.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
public class RotatingDebuglog
{
    private readonly List<string> _eventLog;
    private readonly int _maxSize;
    /// <summary>
    /// Index of the next slot to write; once the ring has wrapped, it also holds the oldest entry.
    /// </summary>
    private int _mark;
    private int _counter;

    public RotatingDebuglog(int maxSize)
    {
        Assert.Test(maxSize > 0, "maxSize > 0");
        _maxSize = maxSize;
        _eventLog = new List<string>(_maxSize);
        for (var i = 0; i < _maxSize; i++)
        {
            _eventLog.Add(null);
        }
    }

    public void LogEvent(string format, params object[] args)
    {
        // string.Format throws on a bad format before this assignment and before _mark moves, so
        // the slot keeps its old content.
        _eventLog[_mark] = string.Format(format, args);

        _counter++;
        _mark++;
        if (_mark >= _maxSize)
        {
            _mark = 0;
        }
    }

    /// <summary>
    /// Walks from _mark to the end, then from 0 up to _mark, numbering from 0 and skipping empty
    /// slots. With size 3 after logging A, B, C, D, the slots hold D, B, C and _mark is 1, giving
    /// "0. B", "1. C", "2. D". Any exception is swallowed, and lines already added stay in the
    /// list.
    /// </summary>
    public void FillList(List<string> list)
    {
        try
        {
            int indexOfLatestEntry = 0;
            for (var i = _mark; i < _eventLog.Count; ++i)
            {
                if (!string.IsNullOrEmpty(_eventLog[i]))
                {
                    list.Add(string.Format("{0}. {1}", indexOfLatestEntry, _eventLog[i]));
                    indexOfLatestEntry++;
                }
            }

            for (var i = 0; i < _mark; ++i)
            {
                if (!string.IsNullOrEmpty(_eventLog[i]))
                {
                    list.Add(string.Format("{0}. {1}", indexOfLatestEntry, _eventLog[i]));
                    indexOfLatestEntry++;
                }
            }
        }
        catch
        {
        }
    }
}
}
