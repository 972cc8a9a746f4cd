using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A script that can be handed callbacks from anywhere (network replies, other threads) and runs them
/// in its own Update, on the main thread, once their delay has passed.
/// </summary>
public class AsyncComponent : MonoBehaviour
{
    private readonly object _callbacksLock = new object();
    private readonly List<KeyValuePair<float, Action>> _newCallbacks = new List<KeyValuePair<float, Action>>();
    private readonly List<KeyValuePair<float, Action>> _dueCallbacks = new List<KeyValuePair<float, Action>>();

    /// Runs the callback in an Update after delay seconds (a delay of zero or less: the next Update).
    public void ScheduleCallback(Action callback, float delay = 0f)
    {
        lock (_callbacksLock)
        {
            _newCallbacks.Add(new KeyValuePair<float, Action>(delay, callback));
        }
    }

    public virtual void Update()
    {
        lock (_callbacksLock)
        {
            foreach (var callback in _newCallbacks)
            {
                _dueCallbacks.Add(new KeyValuePair<float, Action>(Time.time + callback.Key, callback.Value));
            }
            _newCallbacks.Clear();
        }

        var due = _dueCallbacks.FindAll(callback => callback.Key <= Time.time);
        _dueCallbacks.RemoveAll(callback => callback.Key <= Time.time);
        foreach (var callback in due)
        {
            callback.Value();
        }
    }
}
