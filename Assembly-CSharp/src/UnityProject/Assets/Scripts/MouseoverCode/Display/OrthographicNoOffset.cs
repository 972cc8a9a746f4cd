/*
 * Makes the attached camera orthographic at one unit per screen pixel and reapplies that size on
 * resolution changes, without moving the camera.
 */
using UnityEngine;

public class OrthographicNoOffset : MonoBehaviour, IResolutionChangeHandler
{
    public void HandleResolutionChange()
    {
        camera.orthographicSize = Screen.height / 2f;
    }

    public void Start()
    {
        camera.orthographic = true;
        camera.orthographicSize = Screen.height / 2f;
    }
}
