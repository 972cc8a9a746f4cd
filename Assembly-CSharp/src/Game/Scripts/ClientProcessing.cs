/*
 * Gives other code access to the simulation config of the attached game instance; it has no logic
 * beyond that lookup.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;
using Random = System.Random;
using Assert = global::Assert;

public class ClientProcessing : MonoBehaviour {
    [UsedImplicitly]
    public GameInstance GameInstance;

    public Config Config {
        get { return GameInstance.Game.Config; }
    }
}
