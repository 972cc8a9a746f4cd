/*
 * Describes one render layer of the world view and builds four cameras for it, each paired with a
 * GameCamera component. BuildCameras must run before GetCamera or PositionForQuadrant, since both
 * read the arrays it allocates. PositionForQuadrant then places the four cameras at cell offsets
 * forming a 2×2 block around the origin, with one arrangement per quadrant. It gives each camera a
 * value derived from depthOffset.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class WorldCameraLayer
{
    public string Name;
    public bool IsMainCamera;
    public bool IsUICamera;
    public LayerMask LayerMask;

    private Camera[] _cameras;
    private GameCamera[] _gameCameras;

    /// <summary>
    /// The index must be 0 to 3, and BuildCameras must already have filled the array.
    /// </summary>
    public Camera GetCamera(int index)
    {
        return _cameras[index];
    }

    public void BuildCameras(Transform parent, UIManager uiManager, LayerMask gameUILayerMask)
    {
        // There are always four cameras, one per cell of the 2×2 block that PositionForQuadrant
        // lays out.
        _cameras = new Camera[4];
        _gameCameras = new GameCamera[4];

        for (int i = 0; i < 4; ++i)
        {
            GameObject newGo = new GameObject(String.Format("{0} ({1})", Name, i));
            newGo.transform.parent = parent;

            _cameras[i] = newGo.AddComponent<Camera>();
            // With no clearing, each camera draws over whatever was already rendered that frame.
            _cameras[i].clearFlags = CameraClearFlags.Nothing;
            _cameras[i].cullingMask = LayerMask;
            _cameras[i].nearClipPlane = 0.3F;
            _cameras[i].farClipPlane = 10000;

            // Only UI layers register their cameras with the UI manager, and only when a manager
            // is supplied.
            if (uiManager != null && IsUICamera)
            {
                uiManager.AddCamera(_cameras[i], gameUILayerMask, float.PositiveInfinity, 1);
            }

            _gameCameras[i] = newGo.AddComponent<GameCamera>();

            // Only camera 0 of a main layer gets a GUILayer and an AudioListener, so the other
            // three copies add no extra listeners.
            if (i == 0 && IsMainCamera)
            {
                newGo.AddComponent<GUILayer>();
                newGo.AddComponent<AudioListener>();
            }
        }
    }

    public void PositionForQuadrant(int quadrant, int depthOffset, int numCellsX, int numCellsY)
    {
        // Each case puts camera 0 at the origin and the others one block of numCellsX by numCellsY
        // cells away. For example, quadrant 1 with 64×64 puts them at (0,0), (0,-64), (64,-64) and
        // (64,0). The second SetPosition argument ranges from depthOffset + 1 to + 3, and quadrant
        // values outside 0–3 change nothing.
        switch (quadrant)
        {
            case 0:
                // To the upper-right of the center
                _gameCameras[0].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 0 * numCellsY)), depthOffset + 1);
                _gameCameras[1].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(1 * numCellsX, 0 * numCellsY)), depthOffset + 2);
                _gameCameras[2].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 1 * numCellsY)), depthOffset + 2);
                _gameCameras[3].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(1 * numCellsX, 1 * numCellsY)), depthOffset + 3);
                break;

            case 1:
                // To the lower-right of the center
                _gameCameras[0].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 0 * numCellsY)), depthOffset + 2);
                _gameCameras[1].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, -1 * numCellsY)), depthOffset + 1);
                _gameCameras[2].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(1 * numCellsX, -1 * numCellsY)), depthOffset + 2);
                _gameCameras[3].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(1 * numCellsX, 0 * numCellsY)), depthOffset + 3);
                break;

            case 2:
                // To the lower-left of the center
                _gameCameras[0].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 0 * numCellsY)), depthOffset + 3);
                _gameCameras[1].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(-1 * numCellsX, -1 * numCellsY)), depthOffset + 1);
                _gameCameras[2].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(-1 * numCellsX, 0 * numCellsY)), depthOffset + 2);
                _gameCameras[3].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, -1 * numCellsY)), depthOffset + 2);
                break;

            case 3:
                // To the upper-left of the center
                _gameCameras[0].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 0 * numCellsY)), depthOffset + 2);
                _gameCameras[1].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(-1 * numCellsX, 0 * numCellsY)), depthOffset + 1);
                _gameCameras[2].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(-1 * numCellsX, 1 * numCellsY)), depthOffset + 2);
                _gameCameras[3].SetPosition(CameraController.WorldToGlobalScreen(new WorldLoc(0 * numCellsX, 1 * numCellsY)), depthOffset + 3);
                break;
        }
    }
}
