/*
 * Shows hint prompts anchored either to a world location or to a UI element, and tracks whether a
 * prompt is open. Both methods instantiate the hint prompt prefab, choose an anchor object and set
 * _activePrompt. They then pass HintPrompt.Setup a callback that destroys what was created, clears
 * the flag and calls the caller's action. When no UI or no UI element is found, ShowPromptAtUI
 * calls the action at once instead of showing anything.
 */
using System;
using UnityEngine;
using LanleVo.Simulation;

public class WorldPromptMgr
{
    private readonly GameObject _hintPromptPrefab;
    private readonly GameInstance _gameInstance;

    private GameUI _gameUI;
    private bool _activePrompt;

    public WorldPromptMgr(GameInstance gameInstance, GameObject hintPromptPrefab)
    {
        _gameInstance = gameInstance;
        _hintPromptPrefab = hintPromptPrefab;
    }

    public GameUI GameUI
    {
        get
        {
            // Looked up lazily and cached; a null result is fetched again on the next access.
            if (_gameUI == null)
                _gameUI = Globals.WindowMgr.GetGameUI();

            return _gameUI;
        }
    }

    public bool HasActivePrompt()
    {
        return _activePrompt;
    }

    public void ShowPrompt(string largeText, string smallText, string okText, HintPromptAnchor anchorType, WorldLoc loc, Vector2 offset, bool clickDrag, Action clicked)
    {
        GameObject go = UnityEngine.Object.Instantiate(_hintPromptPrefab) as GameObject;
        Assert.Test(go != null, "go != null");

        HintPrompt hintPrompt = go.GetComponent<HintPrompt>();
        Assert.Test(hintPrompt != null, "hintPrompt != null");

        GameObject anchorObject = null;
        GameObject anchorToDestroy = null;
        Vector3 hintAnchorOffset = Vector2.zero;

        // The location is normalized against the world size before it is used for the lookup, the
        // anchor placement and the camera focus.
        loc.Normalize(_gameInstance.Game.World.XSize, _gameInstance.Game.World.YSize);
        TerrainObject terrainObject = _gameInstance.Game.World.GetTerrainObject(loc);
        if (terrainObject != null)
        {
            anchorObject = terrainObject.GameObject;

            // A DialogNode child, when present, becomes the anchor, and its local position is
            // passed to the camera as the focus offset.
            Transform dialogNode = anchorObject.transform.FindChild("DialogNode");
            if (dialogNode != null)
            {
                anchorObject = dialogNode.gameObject;
                hintAnchorOffset = dialogNode.transform.localPosition;
            }
        }

        // If we still don't have an anchor object at this point
        // Create something wacky and temporary up into the heavens
        if (anchorObject == null)
        {
            // Without a terrain object, a temporary anchor is placed at the location's screen
            // position, 100 units lower in z, and kept so the callback can destroy it.
            anchorObject = new GameObject("DynamicHintAnchor") { layer = LayerMask.NameToLayer("WorldUI") };
            anchorObject.transform.parent = _gameInstance.transform;
            anchorToDestroy = anchorObject;

            Vector3 dst = CameraController.WorldToGlobalScreen(loc, 0.0f);
            anchorObject.transform.position = new Vector3(dst.x, dst.y, dst.z - 100.0f);
        }

        _gameInstance.CameraController.FocusOnWorldLoc(loc, true, hintAnchorOffset, null);

        _activePrompt = true;
        hintPrompt.Setup(largeText, smallText, okText, anchorType, anchorObject, offset, clickDrag, () =>
        {
            if (anchorToDestroy != null)
            {
                UnityEngine.Object.Destroy(anchorToDestroy);
            }
            else
            {
                UnityEngine.Object.Destroy(go);
            }

            // The flag is cleared before the caller's action runs, so an action that opens a new
            // prompt leaves HasActivePrompt true.
            _activePrompt = false;
            clicked();
        }, null);
    }

    public void ShowPromptAtUI(string largeText, string smallText, string okText, HintPromptAnchor anchorType, GameUI.GameUIType gameUIType, string uiKey, Vector2 offset, bool clickDrag, Action clicked)
    {
        GameUI ui = GameUI;
        if (ui == null)
        {
            // Calling the action at once lets a caller that waits on the prompt carry on when
            // there is no UI.
            clicked();
            return;
        }

        // Sigh, more on hack land.
        ui.ResourcePanel.Update();

        // Force show all parents
        GameObject go = ui.GetUIGameObject(gameUIType, uiKey);
        GameObject upperLeft = ui.GetUIGameObject(GameUI.GameUIType.UpperLeft);
        // Walks up the hierarchy; if the element sits anywhere below the UpperLeft panel, that
        // panel is made visible so the anchor can show.
        while (go != null && go.transform.parent != null)
        {
            if (go.transform.parent.gameObject == upperLeft)
            {
                // Sigh.. even hackier
                ui.SetUIVisibility(GameUI.GameUIType.UpperLeft, string.Empty, true);
                break;
            }

            // Just up
            go = go.transform.parent.gameObject;
        }

        // Fetched again because the loop above moved go up to an ancestor.
        go = ui.GetUIGameObject(gameUIType, uiKey);
        if (go == null)
        {
            clicked();
            return;
        }

        GameObject hintObject = UnityEngine.Object.Instantiate(_hintPromptPrefab) as GameObject;
        Assert.Test(hintObject != null, "go != null");

        HintPrompt hintPrompt = hintObject.GetComponent<HintPrompt>();
        Assert.Test(hintPrompt != null, "hintPrompt != null");


        Transform dialogNode = go.transform.FindChild("DialogNode");
        if (dialogNode != null)
            go = dialogNode.gameObject;

        _activePrompt = true;
        hintPrompt.Setup(largeText, smallText, okText, anchorType, go, offset, clickDrag, () =>
                                                                                                       {
                                                                                                           UnityEngine.Object.Destroy(hintObject);
                                                                                                           _activePrompt = false;
                                                                                                           clicked();
                                                                                                       }, null);
    }
}
