using JetBrains.Annotations;
using UnityEngine;

// The game world's audio listener: while it is active the UI's listener is switched off (AudioListenerMonitor).
public class GameAudioMgr : MonoBehaviour {
    [UsedImplicitly]
    public AudioListener AudioListener;

    public void SetListenerActive(bool active) {
        AudioListener.enabled = active;

        var monitor = FindObjectOfType(typeof(AudioListenerMonitor)) as AudioListenerMonitor;
        if (monitor == null) {
            return;
        }
        if (active) {
            monitor.AddGameAudioListener(AudioListener);
        } else {
            monitor.RemoveGameAudioListener(AudioListener);
        }
    }
}
