/*
 * Runs one firefly sprite that appears only at night, at random places and times. SetIsNight
 * activates the object and calls Trigger, which picks a random start and end time. DoTimeOffset
 * waits for the start, moves the sprite to a random world location at a random animation frame,
 * then hands over to DoShow. DoShow fades the sprite in and out and calls Trigger again at the
 * end, so the cycle repeats until night ends and StopAllCoroutines cuts it off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Random = System.Random;

public class FireflyPrefab : MonoBehaviour {


    public PackedSprite Sprite;
    public float Duration = 1.0f;

    public float EndTime { get; private set; }
    public float StartTime { get; private set; }

    private bool _isNight = false;
    private float _alpha;

    [UsedImplicitly]
    void OnAwake() {
        
    }

    /// <summary>
    /// Returns early when the state is unchanged, so repeated calls do not start a second cycle of
    /// coroutines.
    /// </summary>
    public void SetIsNight(bool onoff) {
        if (_isNight == onoff) {
            return;
        }

        _isNight = onoff;
        if (!_isNight) {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
            Trigger();
        }
    }

    /// <summary>
    /// Stored as a multiplier that DoShow applies to every fade value it sets.
    /// </summary>
    public void SetAlpha(float alpha) {
        _alpha = alpha;
    }

    private void Trigger()
    {
        // decide when the firefly will appero
        StartTime = Time.time + UnityEngine.Random.Range(0, 2*Duration);
        // Example with Duration = 1: the firefly starts 0 to 2 s from now and stays visible for 1
        // to 2 s.
        EndTime = StartTime + UnityEngine.Random.Range(1*Duration, 2*Duration);
        StartCoroutine(DoTimeOffset());
    }

    IEnumerator DoTimeOffset() {
        while (true) {
            if (Time.time < StartTime) {
                yield return null;
                continue;
            }
            var locX = UnityEngine.Random.Range(0f, Globals.GameInstance.Game.World.XSize);
            var locY = UnityEngine.Random.Range(0f, Globals.GameInstance.Game.World.YSize);
            var pos = CameraController.WorldToGlobalScreen(new WorldLoc(locX, locY));
            gameObject.transform.localPosition = pos;
            // move to this location
            var startFrame = Sprite.GetAnim(0);
            if (startFrame != null) {
                Sprite.PlayAnim(startFrame, UnityEngine.Random.Range(0, startFrame.GetFrameCount()));
            }

            // hack
            // disable starting coroutine
            StartCoroutine(DoShow());
            // Leaves this coroutine after starting DoShow, so only one loop drives the firefly at
            // a time.
            break;
        }
    }

    IEnumerator DoShow() {
        while (true) {
            if (Time.time >= EndTime) {
                Trigger();
                break;
            }
            var timeToEnd = EndTime - Time.time;
            // fade out
            var distFromMidPoint = Mathf.Abs(timeToEnd - Duration);
            var fadeAlpha = 1 - distFromMidPoint/Duration;
            var finalAlpha = fadeAlpha*_alpha;
            Sprite.SetColor(new Color(1, 1, 1, finalAlpha));
            yield return null;
        }
    }
}
