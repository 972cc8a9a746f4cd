/*
 * Runs the base rotation setup. On the first call it also gives the signpost's sprite a random
 * framerate between 1.5 and 2.5 and a random starting point within its current animation.
 */
using UnityEngine;
using LanleVo.Simulation;
using JetBrains.Annotations;
using System;

public class WORenderSignpost : WORenderStatic {

    private bool _randomized = false;

    public override void SetRotation(int rotation)
    {
        base.SetRotation (rotation);
        if (!_randomized) {
            float framerate = UnityEngine.Random.Range (1.5f, 2.5f);
            Sprite.SetFramerate (framerate);
            Sprite.StepAnim (UnityEngine.Random.Range (0.0f, Sprite.GetCurAnim().GetLength ()));
            _randomized = true;
        }
    }
}
