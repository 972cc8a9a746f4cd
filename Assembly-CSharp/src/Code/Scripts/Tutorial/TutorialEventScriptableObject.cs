/*
 * Wraps one tutorial event and a Tag so it can be stored as a Unity asset.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventScriptableObject : ScriptableObject {
    public string Tag;

    [UsedImplicitly]
    public TutorialEvent TutorialEvent;
}
