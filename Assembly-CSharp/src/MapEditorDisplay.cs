/*
 * Shows the map editor while the current game is in edit mode or map testing. Update acts only
 * when that wanted state changes: the editor prefab is instantiated the first time it is needed,
 * and after that the same instance is only activated or deactivated. GetActiveMapEditor returns
 * the editor only while it exists and is active in the hierarchy, otherwise null.
 */
using JetBrains.Annotations;
using UnityEngine;

public class MapEditorDisplay : MonoBehaviour
{
    public GameObject MapEditorPrefab;

    private MapEditor _mapEditor;
    private bool _isShowingEditor;

    public MapEditor GetActiveMapEditor()
    {
        if (_mapEditor == null)
        {
            return null;
        }
        if (_mapEditor.gameObject.activeInHierarchy == false)
        {
            return null;
        }
        return _mapEditor;
    }

    [UsedImplicitly]
    private void Update()
    {
        bool shouldShow = ShouldShowEditor();
        if (shouldShow == _isShowingEditor)
        {
            return;
        }
        // Created lazily once; later shows reuse the same instance.
        if (shouldShow && _mapEditor == null)
        {
            GameObject go = Instantiate(MapEditorPrefab) as GameObject;
            if (go != null)
            {
                _mapEditor = go.GetComponent<MapEditor>();
            }
        }
        if (_mapEditor != null)
        {
            _mapEditor.gameObject.SetActive(shouldShow);
        }
        _isShowingEditor = shouldShow;
    }

    private bool ShouldShowEditor()
    {
        // Without a game instance or a game, the editor is never shown.
        if (Globals.GameInstance == null)
        {
            return false;
        }
        if (Globals.GameInstance.Game == null)
        {
            return false;
        }
        return Globals.GameInstance.Game.IsEditMode || Globals.GameInstance.Game.MapTesting;
    }
}
