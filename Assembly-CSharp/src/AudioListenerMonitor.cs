/*
 * Keeps the UI audio listener off while at least one game audio listener is registered, and turns
 * it back on when the last one is removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioListenerMonitor : MonoBehaviour
{
    public AudioListener UIAudioListener;

    private readonly List<AudioListener> _gameAudioListeners = new List<AudioListener>();

    public void AddGameAudioListener(AudioListener audioListener)
    {
        // Each listener may be registered only once; a duplicate fails the assertion.
        Assert.Test(_gameAudioListeners.Contains(audioListener) == false, "!_gameAudioListeners.Contains(audioListener)");
        _gameAudioListeners.Add(audioListener);
        UIAudioListener.enabled = false;
    }

    public void RemoveGameAudioListener(AudioListener audioListener)
    {
        // Removing a listener that was never registered does nothing and leaves the UI listener as
        // it was.
        if (_gameAudioListeners.Contains(audioListener) == false)
        {
            return;
        }
        _gameAudioListeners.Remove(audioListener);
        if (_gameAudioListeners.Count == 0)
        {
            UIAudioListener.enabled = true;
        }
    }
}
