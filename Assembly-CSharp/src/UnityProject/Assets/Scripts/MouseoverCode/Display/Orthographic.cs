/*
 * Makes the attached camera orthographic with one world unit per screen pixel and keeps that scale
 * when the resolution changes. On Direct3D 9 devices the camera is shifted by half a pixel on both
 * axes. It can also clear the global sky color before each render.
 */
using UnityEngine;

public class Orthographic : MonoBehaviour, IResolutionChangeHandler
{
    public bool DisableSkyColor;
    private float _offset;

    public void HandleResolutionChange()
    {
        // Half the screen height as orthographic size maps one unit to one pixel; a 768 pixel high
        // screen gives 384.
        camera.orthographicSize = Screen.height/2f;
    }

    public void Start()
    {
        // The half-pixel shift is chosen only when the device version string starts with "direct3d
        // 9", compared in lower case.
        if (SystemInfo.graphicsDeviceVersion.ToLower().StartsWith("direct3d 9"))
        {
            _offset = 0.5f;
        }
        camera.orthographic = true;
        camera.orthographicSize = Screen.height/2f;
        camera.transform.position = new Vector3(-_offset, -_offset, camera.transform.position.z);
    }

    /**
     * Needed to get A the background color when rendering sprite textures 
     * Not a huge fan of this
     * 
     * */

    public void OnPreRender()
    {
        if (DisableSkyColor)
        {
            // Sets the global shader color to transparent black before this camera renders.
            Shader.SetGlobalColor("_SkyColor", new Color(0, 0, 0, 0));

        }
    }

    public void OnPostRender()
    {
    }
}
