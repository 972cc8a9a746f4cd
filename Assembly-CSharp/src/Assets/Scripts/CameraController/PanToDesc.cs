/*
 * Plain data holder pairing a camera target position with a time value.
 */
using UnityEngine;

public class PanToDesc
{
    public Vector3 Position;
    public float Time;
}
