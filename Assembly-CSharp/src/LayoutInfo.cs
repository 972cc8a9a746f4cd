/*
 * Stores an integer Width and Height on a Unity component.
 */
using UnityEngine;
using JetBrains.Annotations;

public class LayoutInfo : MonoBehaviour {
    public int Width;
    public int Height;
}
