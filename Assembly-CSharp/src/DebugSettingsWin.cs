/*
 * Draws a debug settings panel with IMGUI, which Shift+Alt+D toggles for admin or test players, or
 * for anyone in the editor or with the UseLocalServer or Standalone debug flags set. The panel
 * edits connection settings (map description mode, editor autosave) and debug manager values
 * (forced pop seg, the observer string and each named flag). While the panel is shown, a
 * BoxCollider is fitted to its rectangle on every GUI pass; while it is hidden, the collider is
 * disabled.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class DebugSettingsWin : MonoBehaviour
{
    public BoxCollider BoxCollider;

    /// <summary>
    /// Flipped by Shift+Alt+D in Update and cleared whenever a new map description mode is picked.
    /// </summary>
    bool _show;
    Vector2 _scrollPosition = Vector2.zero;

    [UsedImplicitly]
    private void OnGUI()
    {
        if (!_show)
        {
            BoxCollider.enabled = false;
            return;
        }
        // The flag names are read once per OnGUI call; each gets a toggle in the scroll view
        // below.
        string[] items = Globals.DebugMgr.GetSettings();
        DebugMgr debugMgr = Globals.DebugMgr;

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical("box");
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical("box");
        GUILayout.BeginVertical("box");
        GUILayout.Label("Mode");
        foreach (MapDescMode mode in Enum.GetValues(typeof(MapDescMode)))
        {
            bool oldState = (Globals.ConnectionMgr.MapDescMode == mode);
            bool newState = GUILayout.Toggle(oldState, mode.ToString());
            // Only a toggle going from off to on changes the mode, so clicking the current mode
            // does nothing; picking a new mode also closes the panel.
            if (newState && !oldState)
            {
                _show = false;
                Globals.ConnectionMgr.MapDescMode = mode;
            }
        }
        GUILayout.EndVertical();
        GUILayout.BeginVertical("box");
        GUILayout.Label("Editor Options");
        Globals.ConnectionMgr.EditorAutosave = GUILayout.Toggle(Globals.ConnectionMgr.EditorAutosave, "Editor Autosave (every 1 min)");
        GUILayout.EndVertical();
        GUILayout.EndVertical();

        GUILayout.BeginVertical("box");
        GUILayout.BeginHorizontal("box");
        GUILayout.Label("Force Pop Seg: ");
        debugMgr.ForcedPopSeg = GUILayout.TextField(debugMgr.ForcedPopSeg);
        GUILayout.EndHorizontal();
        GUILayout.BeginVertical("box");
        debugMgr.UseObserverString = GUILayout.Toggle(debugMgr.UseObserverString, "Use Observer");
        if (debugMgr.UseObserverString)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Observer String: ");
            debugMgr.ForcedObserverString = GUILayout.TextField(debugMgr.ForcedObserverString);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical("box");
        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
        foreach (string item in items)
        {
            // Set is called on every pass with the toggle's current value, even when it has not
            // changed.
            Globals.DebugMgr.Set(item, GUILayout.Toggle(Globals.DebugMgr.IsSet(item), item));
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        BoxCollider.enabled = true;
        // GetLastRect here returns the rectangle of the outer box closed just above, which is the
        // whole panel without the flexible spacing around it.
        Rect boundsRect = GUILayoutUtility.GetLastRect();
        // GUI coordinates grow downward, so y is negated for the collider's centre; the z extent
        // is zero.
        BoxCollider.center = new Vector3(boundsRect.center.x, -boundsRect.center.y, 0);
        BoxCollider.extents = new Vector3(boundsRect.width / 2, boundsRect.height / 2, 0);

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    [UsedImplicitly]
    private void Update()
    {
        PlayerDescription description = Globals.ConnectionMgr.PlayerDescription;
        // A player who is neither admin nor test, or who has no description yet, gets through only
        // in the editor or with UseLocalServer or Standalone set.
        if (description == null || (description.IsAdmin == false && description.IsTest == false))
        {
            if (!Application.isEditor && Globals.DebugMgr.IsSet("UseLocalServer") == false && Globals.DebugMgr.IsSet("Standalone") == false)
            {
                return;
            }
        }
        // Shift and Alt must both be held; each press of D then flips the panel's visibility.
        if (HelperFunctions.IsShiftDown() == false || HelperFunctions.IsAltDown() == false)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            _show = !_show;
        }
    }
}
