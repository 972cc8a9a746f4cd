/*
 * Shows server edit acknowledgements one at a time as centred text. Start registers
 * OnMessageReceived with the game, and messages are queued under _queueLock. ShowNext dequeues one
 * message, fades it in over 0.5 s, and from that fade's end callback fades it out again after a 1
 * s delay. _inFlight blocks further messages until the fade-out ends, after which Update shows the
 * next queued message.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class CenterScreenMessage : MonoBehaviour {

    [UsedImplicitly]
    public GameInstance GameInstance;
    [UsedImplicitly]
    public SpriteText SpriteText;

    /// <summary>
    /// Set from the moment a message starts fading in until its fade-out callback runs. While it is
    /// set, no other message is dequeued.
    /// </summary>
    private bool _inFlight = false;

    private readonly object _queueLock = new object();
    private readonly Queue<string> _queue = new Queue<string>();

    [UsedImplicitly]
    void Start() {
        GameInstance.Game.AddServerEditAckReceived(OnMessageReceived);
    }

    [UsedImplicitly]
    void Update() {
        if (_inFlight) {
            return;
        }
        if (_queue.Count == 0) {
            return;
        }
        ShowNext();
    }

    void OnMessageReceived(string ack) {
        lock (_queueLock) {
            _queue.Enqueue(ack);
        }
        // When a message is already showing, the new one waits in the queue until Update sees
        // _inFlight cleared.
        if (!_inFlight) {
            ShowNext();
        }
    }

    void ShowNext() {
        // Set before dequeuing so a message arriving during the fades is only queued and does not
        // start a second overlapping fade.
        _inFlight = true;
        string txt = string.Empty;
        lock (_queueLock) {
            txt = _queue.Dequeue();
        }

        SpriteText.Text = txt;
        FadeTextAlpha.Do(SpriteText,
                         EZAnimation.ANIM_MODE.FromTo,
                         Color.clear,
                         Color.white,
                         new EZAnimation.Interpolator(EZAnimation.expInOut),
                         0.5f,
                         0f,
                         null,
                         (a) => {
                             // Chained in the fade-in's end callback so the fade-out always
                             // follows, and only the fade-out's callback releases _inFlight.
                             FadeTextAlpha.Do(SpriteText,
                                              EZAnimation.ANIM_MODE.FromTo,
                                              Color.white,
                                              Color.clear,
                                              new EZAnimation.Interpolator(EZAnimation.expInOut),
                                              0.5f,
                                              1f,
                                              null,
                                              (b) => { _inFlight = false; }
                                              );
                         }
                );
    }
}
