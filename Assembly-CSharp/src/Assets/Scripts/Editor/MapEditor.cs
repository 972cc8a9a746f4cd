/*
 * Runs an in-game map editor panel with Unity's immediate-mode GUI: OnGUI redraws every frame a
 * player picker, a mode grid and the panel for the current MapEditorMode, plus the test, ownership
 * and save controls. Edits to the map, its overrides and its objects are never applied directly;
 * they are queued as player actions on Globals.GameInstance.PlayerActionQueueMgr. The _needsSave
 * flag is raised by world-object add/remove callbacks and by GUI edits, and SaveMap clears it when
 * it queues a save. SaveMap runs on Ctrl+S, the Save button, or from Update as an autosave once 60
 * seconds have passed. After each full draw a BoxCollider is resized to cover the panel's screen
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace

/// <summary>
/// This class adds additional functionality to the map editor.
/// </summary>
public class MapEditor : MonoBehaviour
{
    [UsedImplicitly]
    public GameObject MapEditorEntryPrefab;

    /// <summary>
    /// Start instantiates this prefab and takes its PrefabToTexture component, replacing whatever
    /// the PrefabToTexture field held before; OnDestroy destroys that instance's GameObject.
    /// </summary>
    [UsedImplicitly]
    public GameObject PrefabToTexturePrefab;

    /// <summary>
    /// Renders icon GameObjects into the 64x64 textures shown in the placement grid (see
    /// GenerateTexture).
    /// </summary>
    [UsedImplicitly]
    public PrefabToTexture PrefabToTexture;

    /// <summary>
    /// Applied only around the placement SelectionGrid and reset to null right after, so no other
    /// control is drawn with this skin.
    /// </summary>
    [UsedImplicitly]
    public GUISkin GUISkin;

    /// <summary>
    /// Resized at the end of OnGUI and DoGUIForTesting to the last GUI rectangle; the y centre is
    /// negated to flip GUI's downward-growing y axis.
    /// </summary>
    [UsedImplicitly]
    public BoxCollider BoxCollider;

    /// <summary>
    /// Player the editor acts as, where -1 is the creep entry; the player grid shows it shifted by
    /// one, and PlayerIndexOverride hands it to the input manager.
    /// </summary>
    public int PlayerSelected { get; private set; }

    private Vector2 _messageScrollPos;
    private Vector2 _placementScrollPos;
    private Vector2 _dialogScrollPos;

    private bool _showDialogs;
    private bool _showOverrides;
    private bool _showDeployment;

    private bool _showInventoryOverrides;
    private Vector2 _inventoryScrollPos;
    private Vector2 _overridesScrollPos = Vector2.zero;

    /// <summary>
    /// Index into the filtered arrays, not the full ones; after a filter change it can point at a
    /// different entry or past the end, which GetSelectedResource checks for.
    /// </summary>
    private int _currSelected;

    /// <summary>
    /// These three arrays are parallel: the same index is the same placeable entry. They are built
    /// once by BuildPlacementLists and cached for the lifetime of this component.
    /// </summary>
    private string[] _selectionKeyList;
    private string[] _selectionTypeList;
    private GUIContent[] _selectionGUIContentList;

    /// <summary>
    /// Either the very same arrays as the full lists when no filter text is set, or filtered copies
    /// made by RebuildFilteredSelectionList.
    /// </summary>
    private string[] _selectionKeyListFiltered;
    private GUIContent[] _selectionGUIContentListFiltered;

    /// <summary>
    /// Together with _needsSave this drives the autosave check in Update; SaveMap resets it.
    /// </summary>
    private float _lastSaveTime;
    private bool _needsSave;

    private bool _showFullMenu = true;

    private TerrainObject _selectedObject;
    public TerrainObject SelectedObject
    {
        get { return _selectedObject; }
        // Only a real change of object drops the per-object GUI helper, so state for one object is
        // not reused for another; DoGUIForSelected recreates it lazily. Assigning the same object
        // keeps it.
        private set
        {
            if (_selectedObject != value)
            {
                _guiDataHelperSelected = null;
                _selectedObject = value;
            }
        }
    }

    /// <summary>
    /// Text buffers for the two gold fields. Null means not yet loaded from the overrides. They are
    /// kept apart from the stored ints so partial input such as an empty field or a lone "-" can be
    /// shown without being parsed.
    /// </summary>
    private string _startingGoldString;
    private string _mentorStartingGoldString;
    private GUIDataHelper _guiDataHelperTagManager;
    private Vector2 _bossesScrollPos = Vector2.zero;
    private Vector2 _playerScrollPos = Vector2.zero;

    private GUIDataHelper _dialogDataHelper;

    /// <summary>
    /// Substring filters for the placement grid; empty text means no filtering on that field.
    /// </summary>
    private string _filterType = String.Empty;
    private string _filterKey = String.Empty;
    private GUIDataHelper _guiDataHelperSelected = new GUIDataHelper();
    /// <summary>
    /// One helper shared by the Bosses and Players panels; each entry's DoGUI also receives its
    /// index.
    /// </summary>
    private GUIDataHelper _guiDataHelper = new GUIDataHelper();

    private Vector2 _scrollPosGoals = Vector2.zero;

    public MapEditorMode MapEditorMode { get; private set; }

    [UsedImplicitly]
    void Awake()
    {
        // Starts on player 1. Awake runs before OnEnable, so the index override registered there
        // already sees this value.
        PlayerSelected = 1;

        MapEditorMode = MapEditorMode.Selection;
    }

    [UsedImplicitly]
    void Start()
    {
        // The instance is owned by this component and destroyed in OnDestroy.
        var go = Instantiate(PrefabToTexturePrefab) as GameObject;
        Assert.Test(go != null, "go != null");
        PrefabToTexture = go.GetComponent<PrefabToTexture>();

        _lastSaveTime = Time.time;

        // Handlers are registered only if a game instance already exists when Start runs.
        if (Globals.GameInstance != null)
        {
            Globals.GameInstance.Game.WorldObjectsMgr.AddWorldObjectAddedHandler(OnWorldObjectAdded);
            Globals.GameInstance.Game.WorldObjectsMgr.AddWorldObjectRemovedHandler(OnWorldObjectRemoved);
        }
    }

    public GameInstance GameInstance
    {
        // Read from the global on each access, so it reflects a game instance created or replaced
        // later.
        get { return Globals.GameInstance; } // no point in keeping another pointer it just gets out of date
    }

    /// <summary>
    /// Any added world object except a DynamicObject marks the map as needing a save;
    /// OnWorldObjectRemoved applies the same rule to removals.
    /// </summary>
    public void OnWorldObjectAdded(WorldObject wo)
    {
        if (wo is DynamicObject)
        {
            return;
        }
        _needsSave = true;
    }

    public void OnWorldObjectRemoved(WorldObject wo)
    {
        if (wo is DynamicObject)
        {
            return;
        }
        _needsSave = true;
    }

    /// <summary>
    /// Returns the key under the placement grid's current cell, or null when not in Placement mode,
    /// before the lists are built, or when _currSelected lies outside the filtered array (for
    /// example index 5 after a filter left 3 entries).
    /// </summary>
    public string GetSelectedResource()
    {
        if (MapEditorMode != MapEditorMode.Placement)
        {
            return null;
        }

        if (_selectionKeyListFiltered == null)
        {
            return null;
        }

        if (_currSelected >= 0 && _currSelected < _selectionKeyListFiltered.Length)
        {
            return _selectionKeyListFiltered[_currSelected];
        }

        return null;
    }

    [UsedImplicitly]
    void OnDestroy()
    {
        if (PrefabToTexture != null)
        {
            Destroy(PrefabToTexture.gameObject);
        }
    }

    /// <summary>
    /// Reduced panel drawn while the map is being tested: one Stop Test button, and the collider is
    /// shrunk to just that box.
    /// </summary>
    private void DoGUIForTesting()
    {
        GUILayout.BeginVertical("box"); // 1
        if (GUILayout.Button("Stop Test"))
        {
            // Uses the same ToggleMapTest action as Start Test; the queued action flips the
            // testing state.
            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.ToggleMapTest));
        }

        GUILayout.EndVertical(); // 1

        var windLastRect = GUILayoutUtility.GetLastRect();
        BoxCollider.center = new Vector3(windLastRect.center.x, -windLastRect.center.y, 0);
        BoxCollider.extents = new Vector3(windLastRect.width / 2, windLastRect.height / 2, 0);
    }

    [UsedImplicitly]
    void OnGUI()
    {
        // While testing, the mode is forced back to Selection and the click override removed, so
        // normal game input handles clicks until the test stops.
        if (Globals.GameInstance != null && Globals.GameInstance.Game.MapTesting)
        {
            DoGUIForTesting();

            MapEditorMode = MapEditorMode.Selection;
            Globals.GameInstance.GameInputMgr.SetClickOverride(null);
            return;
        }

        // A click override is installed only in Selection mode, where a world click picks the
        // terrain object under it; every other mode clears it each frame.
        if (Globals.GameInstance != null)
        {
            if (MapEditorMode == MapEditorMode.Selection)
            {
                Globals.GameInstance.GameInputMgr.SetClickOverride(OnClickForSelection);
            }
            else
            {
                Globals.GameInstance.GameInputMgr.SetClickOverride(null);
            }
        }

        // The numbered comments pair each Begin call with its End; IMGUI layout needs every group
        // closed in the same frame it is opened.
        GUILayout.BeginVertical("box"); // 1    

        if (Globals.GameInstance != null)
        {
            GUILayout.Label(Globals.GameInstance.Game.MapDesc.DisplayName, GUILayout.ExpandWidth(false));
            GUILayout.Label(Globals.GameInstance.Game.MapDesc.Key, GUILayout.ExpandWidth(false));
        }

        _showFullMenu = GUILayout.Toggle(_showFullMenu, "Show Menu");
        // Hidden menu closes only the outermost group and returns before the resize at the end, so
        // the collider keeps the size from the last full draw.
        if (!_showFullMenu)
        {
            GUILayout.EndVertical();
            return;
        }

        GUILayout.BeginVertical("box"); // 2

        GUILayout.BeginVertical("box"); // 3
        {
            GUILayout.Label("Player Select");
            // Entry 0 is always the creep, so grid cell N stands for player index N-1. Without a
            // game the list holds placeholder names.
            var playerList = new List<string> { "Creep (-1)" };
            if (Globals.GameInstance == null)
            {
                playerList.Add("Boss");
                playerList.Add("Player 1");
                playerList.Add("Player 2");
            }
            else
            {
                foreach (Player player in Globals.GameInstance.Game.Players)
                {
                    playerList.Add(player.IsHuman ? string.Format("Player {0}", player.PlayerIndex) : string.Format("Boss {0}", player.PlayerIndex));
                }
            }
            // The shift by one maps the grid back to player indices: PlayerSelected 1 shows as
            // cell 2, and picking cell 0 gives -1, the creep.
            var newSelected = GUILayout.SelectionGrid(PlayerSelected + 1, playerList.ToArray(), 3) - 1;
            if (newSelected != PlayerSelected)
            {
                PlayerSelected = newSelected;

                if (Globals.GameInstance != null)
                {
                    // The switch happens only when the choice changes, not on every frame.
                    Globals.GameInstance.SwitchPlayer(PlayerSelected, true);
                }
            }
        }
        GUILayout.EndVertical(); // 3

        GUILayout.BeginVertical("box"); // 4

        // Mode select
        GUILayout.BeginHorizontal("box"); // 5
        // The grid index is cast straight back to the enum, so this depends on MapEditorMode's
        // values running 0, 1, 2, ... in the order Enum.GetNames returns them.
        MapEditorMode = (MapEditorMode)GUILayout.SelectionGrid((int)MapEditorMode, Enum.GetNames(typeof(MapEditorMode)), 4);
        GUILayout.EndHorizontal(); // 5

        switch (MapEditorMode)
        {
            case MapEditorMode.Placement:
                DoPlacementGui();
                break;

            case MapEditorMode.Selection:
                DoGUIForSelected();
                break;

            case MapEditorMode.Loot:
                // Loot always uses the connection's library config WODescMgr, even when a game is
                // running.
                DoLootPackageGUI(Globals.ConnectionMgr.LibraryConfig.WODescMgr);
                break;

            case MapEditorMode.Goals:
                DoGoalsGUI();
                break;

            case MapEditorMode.Deployment:
                if (GUILayout.Button("Promote To Test"))
                {
                    // The lambdas run later, when the user confirms, so they check the game
                    // instance and edit mode again at that time instead of relying on the state
                    // when the button was clicked.
                    PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This action will make the current map available to Test mode.",
                        () =>
                        {
                            if (Globals.GameInstance != null && Globals.GameInstance.Game.IsEditMode)
                            {
                                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.PromoteMapToTest));
                            }
                        }, () => { }, PopupPriority.High, "ok", "cancel");
                }
                if (GUILayout.Button("Promote To Live"))
                {
                    PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This action will make the current map save live to any in its popseg!",
                        () =>
                        {
                            if (Globals.GameInstance != null && Globals.GameInstance.Game.IsEditMode)
                            {
                                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.PromoteMapToLive));
                            }
                        }, () => { }, PopupPriority.High, "ok", "cancel");
                }
                break;
            
            case MapEditorMode.Dialogs:
                DoDialogGUI();
                break;

            case MapEditorMode.Overrides:
            {
                // Collects every change in this panel so that only one
                // PlayerActionSyncEditorOverrides is queued per frame, at the end.
                bool bDirty = false;
                if (Globals.GameInstance == null)
                {
                    break;
                }

                var editorOverrides = Globals.GameInstance.Game.EditorGameOverrides;
                // A change from the three toggles is seen only through ChangeMark: if it differs
                // after they are drawn, the overrides count as edited.
                var oldChangeMark = editorOverrides.ChangeMark;
                editorOverrides.ShowBossNameInWorld = GUILayout.Toggle(editorOverrides.ShowBossNameInWorld, "Show Boss Name In World");
                editorOverrides.ShowRecipedia = GUILayout.Toggle(editorOverrides.ShowRecipedia, "Show Recipedia");
                editorOverrides.ShowGold = GUILayout.Toggle(editorOverrides.ShowGold, "Show Gold");
                if (oldChangeMark != editorOverrides.ChangeMark)
                {
                    bDirty = true;
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label("Starting Gold");
                // Filled from the stored value only once; after that the buffer, not the override,
                // is what the field shows.
                if (_startingGoldString == null)
                {
                    _startingGoldString = editorOverrides.StartingGold.ToString(CultureInfo.InvariantCulture);
                }

                var newGoldString = GUILayout.TextField(_startingGoldString);
                if (newGoldString != _startingGoldString)
                {
                    // Empty text or a lone "-" is kept in the buffer but not stored, so the user
                    // can clear the field or start typing a negative number.
                    if (String.IsNullOrEmpty(newGoldString) || newGoldString == "-")
                    {
                        _startingGoldString = newGoldString;
                    }
                    else
                    {
                        int value;
                        // Text that does not parse, such as "12a", changes neither the buffer nor
                        // the value, so the field shows its previous text again next frame.
                        if (int.TryParse(newGoldString, out value))
                        {
                            // Values below -1 are clamped: typing "-5" stores -1 while the buffer
                            // still shows "-5".
                            if (value < -1)
                            {
                                value = -1;
                            }

                            editorOverrides.StartingGold = value;
                            bDirty = true;
                            // Bumped here because a direct assignment may not mark the overrides
                            // as changed.
                            editorOverrides.ChangeMark++;
                            _startingGoldString = newGoldString;
                        }
                    }
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Mentor Gold");
                if (_mentorStartingGoldString == null)
                {
                    _mentorStartingGoldString = editorOverrides.MentorStartingGold.ToString(CultureInfo.InvariantCulture);
                }

                var newMentorGoldString = GUILayout.TextField(_mentorStartingGoldString);
                if (newMentorGoldString != _mentorStartingGoldString)
                {
                    if (String.IsNullOrEmpty(newMentorGoldString) || newMentorGoldString == "-")
                    {
                        _mentorStartingGoldString = newMentorGoldString;
                    }
                    else
                    {
                        // Same parsing and clamping rules as Starting Gold, applied to the mentor
                        // value and its own buffer.
                        int value;
                        if (int.TryParse(newMentorGoldString, out value))
                        {
                            if (value < -1)
                            {
                                value = -1;
                            }

                            editorOverrides.MentorStartingGold = value;
                            bDirty = true;
                            editorOverrides.ChangeMark++;
                            _mentorStartingGoldString = newMentorGoldString;
                        }
                    }
                }
                GUILayout.EndHorizontal();

                _inventoryScrollPos = GUILayout.BeginScrollView(_inventoryScrollPos, "box"); // 8
                // Clearing an entry's text removes it; the loop stops there because indices after
                // it have shifted, and the rest are drawn again next frame.
                for (int inventoryIndex = 0; inventoryIndex < editorOverrides.InventoryOverrides.Count; ++inventoryIndex)
                {
                    var entry = editorOverrides.InventoryOverrides[inventoryIndex];
                    var entryNew = GUILayout.TextField(entry);
                    if (entryNew != entry)
                    {
                        bDirty = true;
                        if (string.IsNullOrEmpty(entryNew))
                        {
                            editorOverrides.InventoryOverrides.RemoveAt(inventoryIndex);
                            break;
                        }
                        else
                        {
                            editorOverrides.InventoryOverrides[inventoryIndex] = entryNew;
                        }
                    }
                }
                // A blank field is always drawn last; typing into it appends a new entry, and
                // further typing then goes to that entry's own field on the next frame.
                var entryExtra = GUILayout.TextField(string.Empty);
                if (!string.IsNullOrEmpty(entryExtra))
                {
                    editorOverrides.InventoryOverrides.Add(entryExtra);
                    bDirty = true;
                }
                if (Globals.GameInstance != null)
                {
                    if (GUILayout.Button("Set To Basics"))
                    {
                        editorOverrides.InventoryOverrides.Clear();
                        // Replaces the list with the basic blueprint keys for
                        // RulesVersion.SharedAltarsAndJunk.
                        foreach (var basicBlueprintKey in Globals.GameInstance.Game.Config.WODescMgr.GetBasicBlueprintKeys(RulesVersion.SharedAltarsAndJunk))
                        {
                            editorOverrides.InventoryOverrides.Add(basicBlueprintKey);
                        }
                        bDirty = true;
                    }
                    if (GUILayout.Button("Clear All"))
                    {
                        editorOverrides.InventoryOverrides.Clear();
                        bDirty = true;
                    }
                }
                GUILayout.EndScrollView(); // 8

                // These fields are rebuilt from the stored values every frame, so text that does
                // not parse (for example an empty field) is dropped at once and the old number
                // comes back. Dirtiness here is judged by this object's own ChangeMark.
                var configOverrides = Globals.GameInstance.Game.EditorConfigOverrides;
                oldChangeMark = configOverrides.ChangeMark;
                GUILayout.BeginHorizontal();
                GUILayout.Label("NumTicksInMoveCycle");
                string result = GUILayout.TextField(configOverrides.NumTicksInMoveCycle.ToString(CultureInfo.InvariantCulture));
                int resultInt;
                if (Int32.TryParse(result, out resultInt))
                {
                    configOverrides.NumTicksInMoveCycle = resultInt;
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label("NumTicksInNightCycle");
                result = GUILayout.TextField(configOverrides.NumTicksInNightCycle.ToString(CultureInfo.InvariantCulture));
                if (Int32.TryParse(result, out resultInt))
                {
                    configOverrides.NumTicksInNightCycle = resultInt;
                }
                GUILayout.EndHorizontal();

                if (oldChangeMark != configOverrides.ChangeMark)
                {
                    bDirty = true;
                }

                // OnlyAllowedRecipe is assigned every frame, so the ChangeMark comparison decides
                // whether it really changed.
                oldChangeMark = editorOverrides.ChangeMark;
                GUILayout.BeginHorizontal();
                GUILayout.Label("Allowed Recipe");
                editorOverrides.OnlyAllowedRecipe = GUILayout.TextField(editorOverrides.OnlyAllowedRecipe);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label("(leave Allowed Recipe blank to allow all recipes)");
                GUILayout.EndHorizontal();
                if (oldChangeMark != editorOverrides.ChangeMark)
                {
                    bDirty = true;
                }

                if (bDirty)
                {
                    // One sync action carries all override edits of this frame, and the map is
                    // flagged for the next save.
                    Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionSyncEditorOverrides(Globals.GameInstance.LocalPlayer, Globals.GameInstance.Game));
                    _needsSave = true;
                }
            }
            break;

            case MapEditorMode.Bosses:
                if (GameInstance != null)
                {
                    GUILayout.BeginVertical("box"); // 1

                    _bossesScrollPos = GUILayout.BeginScrollView(_bossesScrollPos); // 2                
                    int index = 0;
                    // Each changed boss queues its own SyncMapDesc immediately, so several bosses
                    // changed in one frame queue several syncs.
                    foreach (MapBossDesc bossDesc in GameInstance.Game.MapDesc.MapBossDescs)
                    {
                        if (bossDesc.DoGUI(Globals.ConnectionMgr.LibraryConfig.WODescMgr, GameInstance.Game.MapDesc.MapTagManager, _guiDataHelper, index))
                        {
                            SyncMapDesc();
                        }
                        ++index;
                    }
                    GUILayout.EndScrollView(); // 2

                    GUILayout.EndVertical(); // 1
                }
                break;

            case MapEditorMode.Misc:
                if (GameInstance != null && GameInstance.Game.MapDesc.DoGUIMisc())
                {
                    SyncMapDesc();
                }

                if (GUILayout.Button("Clear All Harvestables"))
                {
                    PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This will remove all harvestables from the world!",
                        () =>
                        {
                            if (Globals.GameInstance != null && Globals.GameInstance.Game.IsEditMode)
                            {
                                _needsSave = true;

                                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.RemoveAllResources));
                            }
                        }, () => { }, PopupPriority.High, "ok", "cancel");
                }

                if (GUILayout.Button("Force Creep Recalc"))
                {
                    PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This will clear the creep flags and recalc!",
                        () =>
                        {
                            if (Globals.GameInstance != null && Globals.GameInstance.Game.IsEditMode)
                            {
                                _needsSave = true;

                                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.ForceCreepRecalc));
                            }
                        }, () => { }, PopupPriority.High, "ok", "cancel");
                }

                if (GUILayout.Button("Remove All Player Objects"))
                {
                    // The player index in the message is read when the button is clicked, but the
                    // lambda reads PlayerSelected again on confirm, so changing the player in
                    // between affects the other player.
                    PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This will remove all playerobjects of the current player (" + PlayerSelected.ToString() + ")!",
                        () =>
                        {
                            if (Globals.GameInstance != null && Globals.GameInstance.Game.IsEditMode)
                            {
                                var player = Globals.GameInstance.Game.GetPlayerByIndex(PlayerSelected);
                                if (player != null)
                                {
                                    _needsSave = true;

                                    // Only alive objects whose ActualUnmodifiedPlayerIndex equals
                                    // the selected player are removed, each by a pickup action
                                    // queued at its location for that player.
                                    foreach (var wo in Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects)
                                    {
                                        if (wo.WorldObjectState != WorldObjectState.Alive)
                                            continue;

                                        if (wo.ActualUnmodifiedPlayerIndex == PlayerSelected)
                                        {
                                            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPickupResource(player, wo.Loc));
                                        }
                                    }
                                }
                            }
                        }, () => { }, PopupPriority.High, "ok", "cancel");
                }
                break;

            case MapEditorMode.Players:
                if (GameInstance != null)
                {
                    // Unlike Bosses, the players panel queues at most one SyncMapDesc after all
                    // entries are drawn.
                    bool bDirty = false;

                    _playerScrollPos = GUILayout.BeginScrollView(_playerScrollPos); // 2                
                    int index = 0;
                    foreach (MapPlayerDesc playerDesc in GameInstance.Game.MapDesc.MapPlayerDescs)
                    {
                        GUILayout.BeginVertical("box"); // 1
                        if (playerDesc.DoGUI(_guiDataHelper, GameInstance.Game.MapDesc.MapTagManager, index))
                        {
                            bDirty = true;
                        }
                        GUILayout.EndVertical(); // 1

                        ++index;
                    }
                    GUILayout.EndScrollView(); // 2

                    if (bDirty)
                    {
                        SyncMapDesc();
                    }
                }
                break;

            case MapEditorMode.TagManager:
                if (GameInstance != null)
                {
                    // The tag manager gets its own helper, created on first use and kept, so its
                    // GUI state survives switching modes.
                    if (_guiDataHelperTagManager == null)
                    {
                        _guiDataHelperTagManager = new GUIDataHelper();
                    }

                    if (GameInstance.Game.MapDesc.MapTagManager.DoGUI(_guiDataHelperTagManager))
                    {
                        SyncMapDesc();
                    }
                }
                break;

            case MapEditorMode.BonusXp:            
                if (GameInstance != null && GameInstance.Game.MapDesc.BonusXPDesc.DoGUI(GameInstance.Game))
                {
                    SyncMapDesc();
                }
                break;

            case MapEditorMode.None:
                break;

            default:
                // Reached only for a value outside the enum's named members.
                throw new ArgumentOutOfRangeException();
        }

        GUILayout.EndVertical(); // 4

        // save, restart, etc
        GUILayout.BeginVertical(); // 13
        {
            // Start Test queues the same ToggleMapTest action as Stop Test.
            if (Globals.GameInstance != null && GUILayout.Button("Start Test"))
            {
                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.ToggleMapTest));
            }            
        
            if (Globals.GameInstance != null)
            {
                GUILayout.BeginVertical("box");
                {
                    var owner = Globals.GameInstance.Game.EditOwner;
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(String.Format("Owner: {0}", owner ?? "<none>"));
                    if (GUILayout.Button("Take Ownership"))
                    {
                        Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.TakeOwnership));
                    }
                    GUILayout.EndHorizontal();
                    // The Save button appears only when the local player's display name without
                    // title matches the edit owner; Take Ownership lets another user become that
                    // owner.
                    if (Globals.GameInstance.LocalPlayer.DisplayNameWithoutTitle == Globals.GameInstance.Game.EditOwner)
                    {
                        if (GUILayout.Button("Save") && Globals.GameInstance != null)
                        {
                            if (Globals.GameInstance.Game.IsEditMode)
                            {
                                SaveMap(false);
                            }
                        }
                    }
                }
                GUILayout.EndVertical();
            }
        }


        GUILayout.EndVertical(); // 13


        GUILayout.EndVertical(); // 2

        GUILayout.EndVertical(); // 1
        // The last rect here is the outermost box, so the collider covers the whole panel.
        var lastRect = GUILayoutUtility.GetLastRect();
        BoxCollider.center = new Vector3(lastRect.center.x, -lastRect.center.y, 0);
        BoxCollider.extents = new Vector3(lastRect.width / 2, lastRect.height / 2, 0);
    }

    /// <summary>
    /// Dialog edits only set _needsSave; SaveMap calls SyncMapDesc before saving, which carries
    /// them to the queue.
    /// </summary>
    public void DoDialogGUI()
    {
        if (Globals.GameInstance == null)
        {
            return;
        }

        if (_dialogDataHelper == null)
        {
            _dialogDataHelper = new GUIDataHelper();
        }
        bool dirty = false;
        Globals.GameInstance.Game.MapDesc.DoDialogGUI(_dialogDataHelper, ref dirty);
        if (dirty)
        {
            _needsSave = true;
        }
    }

    public void DoGUIForSelected()
    {
        // Leaving Selection mode drops the helper, so each return to the mode starts with fresh
        // GUI state.
        if (MapEditorMode != MapEditorMode.Selection)
        {
            _guiDataHelperSelected = null;
            return;
        }

        if (SelectedObject == null)
        {
            return;
        }

        // Objects that are no longer alive are deselected, which also drops the GUI helper through
        // the SelectedObject setter.
        if (SelectedObject.WorldObjectState != WorldObjectState.Alive)
        {
            SelectedObject = null;
            return;
        }

        if (_guiDataHelperSelected == null)
        {
            _guiDataHelperSelected = new GUIDataHelper();
        }
        var selectedObject = SelectedObject;
        if (selectedObject == null)
        {
            _guiDataHelperSelected = null;
            return;
        }

        // Update the resource
        GUILayout.BeginVertical();
        if (selectedObject.DoGUI(_guiDataHelperSelected, GameInstance.Game.MapDesc))
        {
            // EditMarker counts edits since the last save; SaveMap queues one edit action for each
            // terrain object whose marker is not zero and resets it.
            selectedObject.EditMarker++;
            _needsSave = true;
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Draws the map's loot package editor with the given description manager and syncs the map
    /// desc when it reports a change.
    /// </summary>
    private void DoLootPackageGUI(WODescMgr woDescMgr)
    {
        if (GameInstance == null)
        {
            return;
        }
        GUILayout.BeginVertical("box"); // 1
        var lootPackage = GameInstance.Game.MapDesc.LootPackage;
        var changed = lootPackage.DoGUI(woDescMgr);
        GUILayout.EndVertical(); // 1
        if (changed)
        {
            SyncMapDesc();
        }
    }

    /// <summary>
    /// Goal removal is deferred until after the loop so the collection is not changed while it is
    /// enumerated; removals and additions both sync the map desc once at the end.
    /// </summary>
    private void DoGoalsGUI()
    {
        if (GameInstance == null)
        {
            return;
        }
        var bDirty = false;
        GUILayout.BeginVertical("box"); // 1
        _scrollPosGoals = GUILayout.BeginScrollView(_scrollPosGoals); // 2
        var goals = GameInstance.Game.MapDesc.MapGoalDescs;
        var goalsToRemove = new List<MapGoalDesc>();
        foreach (var goalDesc in goals)
        {
            GUILayout.BeginHorizontal(); // 3
            if (goalDesc.DoGUI(GameInstance.Game.MapDesc.MapSize, Globals.ConnectionMgr.LibraryConfig.WODescMgr))
            {
                bDirty = true;
            }
            if (GUILayout.Button("Remove"))
            {
                goalsToRemove.Add(goalDesc);
                bDirty = true;
            }
            GUILayout.EndHorizontal(); // 3
        }
        foreach (var goalDesc in goalsToRemove)
        {
            goals.Remove(goalDesc);
        }
        if (GUILayout.Button("Add"))
        {
            goals.Add(new MapGoalDesc());
            bDirty = true;
        }
        GUILayout.EndScrollView(); // 2
        GUILayout.EndVertical(); // 1
        if (bDirty)
        {
            SyncMapDesc();
        }
    }

    /// <summary>
    /// An entry is kept only if its type contains the type filter and its key contains the key
    /// filter, both as case-sensitive substrings; an empty filter passes everything. With no
    /// filters the full arrays are shared rather than copied. It needs BuildPlacementLists to have
    /// run, and it does not reset _currSelected.
    /// </summary>
    private void RebuildFilteredSelectionList()
    {
        if (String.IsNullOrEmpty(_filterType) && String.IsNullOrEmpty(_filterKey))
        {
            _selectionKeyListFiltered = _selectionKeyList;
            _selectionGUIContentListFiltered = _selectionGUIContentList;
            return;
        }

        var selectionGuiContentList = new List<GUIContent>(_selectionGUIContentList.Length);
        var selectionKeyList = new List<string>();
        for (int index = 0; index < _selectionGUIContentList.Length; ++index)
        {
            var entryKey = _selectionKeyList[index];
            var entryType = _selectionTypeList[index];
            if (!String.IsNullOrEmpty(_filterType))
            {
                if (!entryType.Contains(_filterType))
                {
                    continue;
                }
            }
            if (!String.IsNullOrEmpty(_filterKey))
            {
                if (!entryKey.Contains(_filterKey))
                {
                    continue;
                }
            }
            selectionGuiContentList.Add(_selectionGUIContentList[index]);
            selectionKeyList.Add(_selectionKeyList[index]);
        }
        _selectionGUIContentListFiltered = selectionGuiContentList.ToArray();
        _selectionKeyListFiltered = selectionKeyList.ToArray();
    }

    /// <summary>
    /// Runs once: the non-null _selectionKeyList marks the lists as built. Later calls return at
    /// once, even with a different WODescMgr.
    /// </summary>
    private void BuildPlacementLists(WODescMgr woDescMgr)
    {
        if (_selectionKeyList != null)
        {
            return;
        }

        var selectionKeyList = new List<string>();
        var selectionTypeList = new List<string>();
        var selectionGuiContentList = new List<GUIContent>();
        bool foundResourceMultiple = false;

        foreach (var package in woDescMgr.AllWODescPackages)
        {
            // Packages with no description for this lookup are skipped.
            var desc = package.GetWODesc(-1);
            if (desc == null)
            {
                continue;
            }

            // Deprecated descriptions, the listed types and the standard booster key are left out
            // of the grid.
            if (desc.IsDeprecated(RulesVersion.SharedAltarsAndJunk))
            {
                continue;
            }

            if (desc.Type == "wotype_ant" || desc.Type == "wotype_car")
            {
                continue;
            }

            if (desc.Type == "wotype_icefort")
            {
                continue;
            }

            if (desc.Type == "wotype_icefortress")
            {
                continue;
            }

            if (desc.Key == "wo_booster_standard")
            {
                continue;
            }

            // Only the first package with this key is listed; later ones are skipped through
            // foundResourceMultiple.
            if (desc.Key == "wo_crystal_source")
            {
                if (foundResourceMultiple)
                {
                    continue;
                }
                else
                {
                    foundResourceMultiple = true;
                }
            }

            // Entries whose icon cannot be made are dropped before any list is appended to, which
            // keeps the three arrays the same length.
            var texture = GenerateTexture(desc);
            if (texture == null)
            {
                continue;
            }

            selectionKeyList.Add(desc.Key);

            selectionTypeList.Add(desc.Type);

            var content = new GUIContent(desc.DisplayName, texture, desc.DisplayName);
            selectionGuiContentList.Add(content);


        }

        _selectionKeyList = selectionKeyList.ToArray();
        _selectionTypeList = selectionTypeList.ToArray();
        _selectionGUIContentList = selectionGuiContentList.ToArray();
        // The filtered views start as the full lists; the filter fields have not been drawn yet.
        _selectionGUIContentListFiltered = _selectionGUIContentList;
        _selectionKeyListFiltered = _selectionKeyList;
    }

    private void DoPlacementGui()
    {
        WODescMgr woDescMgr = null;
        // A ready game's config is preferred, else the library config; because the lists are
        // cached, the source used on the first successful call is the one that sticks.
        if (Globals.GameInstance != null && Globals.GameInstance.IsReady)
        {
            woDescMgr = Globals.GameInstance.Game.Config.WODescMgr;
        }
        else if (Globals.ConnectionMgr != null)
        {
            woDescMgr = Globals.ConnectionMgr.LibraryConfig.WODescMgr;
        }

        if (woDescMgr == null)
        {
            return;
        }

        BuildPlacementLists(woDescMgr);

        GUILayout.BeginVertical("box"); // 6
        GUILayout.BeginVertical("box"); // 7
        GUILayout.BeginHorizontal(); // 8
        var resourceResult = "Selected: ";
        var blueprint = GetSelectedResource();
        if (!string.IsNullOrEmpty(blueprint))
        {
            resourceResult += blueprint;
        }
        GUILayout.Label(resourceResult);
        GUILayout.EndHorizontal(); // 8
        GUILayout.BeginHorizontal(); // 9
        GUILayout.Label("Filters");
        GUILayout.BeginVertical(); // 10
        GUILayout.BeginHorizontal(); // 11
        GUILayout.Label("Type");
        // The list is refiltered only when the text actually changes, not on every frame.
        var newFilterType = GUILayout.TextField(_filterType);
        if (newFilterType != _filterType)
        {
            _filterType = newFilterType;
            RebuildFilteredSelectionList();
        }
        GUILayout.EndHorizontal(); // 11
        GUILayout.BeginHorizontal(); // 12
        GUILayout.Label("Key");
        var newFilterKey = GUILayout.TextField(_filterKey);
        if (newFilterKey != _filterKey)
        {
            _filterKey = newFilterKey;
            RebuildFilteredSelectionList();
        }
        GUILayout.EndHorizontal(); // 11
        GUILayout.EndVertical(); // 10
        GUILayout.EndHorizontal(); // 9

        GUILayout.EndVertical(); // 7

        _placementScrollPos = GUILayout.BeginScrollView(_placementScrollPos);
        GUI.skin = GUISkin;
        // Three columns capped at 300 pixels wide; the returned cell becomes the index
        // GetSelectedResource reads.
        _currSelected = GUILayout.SelectionGrid(_currSelected, _selectionGUIContentListFiltered, 3, GUILayout.MaxWidth(300));
        GUI.skin = null;
        GUILayout.EndScrollView();

        GUILayout.EndVertical(); // 6
    }

    /// <summary>
    /// Installed as the click override in Selection mode; rightClick is ignored, and the terrain
    /// object at the clicked location becomes the selection.
    /// </summary>
    public void OnClickForSelection(WorldLoc loc, bool rightClick)
    {
        if (Globals.GameInstance == null)
        {
            return;
        }

        SelectedObject = Globals.GameInstance.Game.World.GetTerrainObject(loc);
    }

    public int PlayerIndexOverride()
    {
        return PlayerSelected;
    }

    /// <summary>
    /// Registers PlayerIndexOverride only if a game exists when the component is enabled; OnDisable
    /// clears it again.
    /// </summary>
    void OnEnable()
    {
        if (Globals.GameInstance != null)
        {
            Globals.GameInstance.GameInputMgr.SetPlayerIndexOverride(PlayerIndexOverride);
        }
    }

    void OnDisable()
    {
        if (Globals.GameInstance != null)
        {
            Globals.GameInstance.GameInputMgr.SetPlayerIndexOverride(null);
        }
    }

    /// <summary>
    /// Queues a RegenMap edit, but only for a game in edit mode.
    /// </summary>
    public void OnRegenerateButtonClicked()
    {
        if (Globals.GameInstance == null)
        {
            return;
        }
        if (!Globals.GameInstance.Game.IsEditMode)
        {
            return;
        }

        Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.RegenMap));
    }

    /// <summary>
    /// Syncs the map desc, sends the edits of every changed terrain object and then saves the map.
    /// </summary>
    private void SaveMap(bool isAutoSave)
    {
        // Nothing is saved without a game, outside edit mode, or while testing the map.
        if (Globals.GameInstance == null)
        {
            return;
        }
        if (!Globals.GameInstance.Game.IsEditMode)
        {
            return;
        }

        if (Globals.GameInstance.Game.MapTesting)
        {
            return;
        }

        SyncMapDesc();

        // The flag is cleared before the actions are queued, so changes reported while saving
        // start a new dirty period.
        _needsSave = false;
        _lastSaveTime = Time.time;

        foreach (WorldObject wo in Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects)
        {
            var terrainObject = wo as TerrainObject;
            if (terrainObject == null)
            {
                continue;
            }

            if (terrainObject.EditMarker == 0)
            {
                continue;
            }
            // The marker is reset before the action is queued, so each edited object is sent once
            // per save.
            terrainObject.EditMarker = 0;
            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEditSignPost(Globals.GameInstance.LocalPlayer, terrainObject));
        }

        // The SaveMap action is queued after the desc sync and the per-object edits; the autosave
        // flag is passed as the string "True" or "False".
        Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.SaveMap, isAutoSave.ToString()));
        _lastSaveTime = Time.time;
    }

    /// <summary>
    /// This will make sure that everything in the data structure is up to date, generally meaning lists that are sortable.
    /// </summary>
    private void SyncMapDesc()
    {
        // No null check here; every caller checks for a game instance before calling.
        Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionSyncMapDesc(GameInstance.LocalPlayer, GameInstance.Game));
    }

    private Texture2D GenerateTexture(WODesc desc)
    {
        // The container is looked up by tag on every call, once per placeable description during
        // BuildPlacementLists.
        var woPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
        Assert.Test(woPrefabContainer != null);
        var go = woPrefabContainer.GetWOIconGameObject(desc, WOPrefabIconStyle.Large, 48, 48, false);
        // Icons whose object name starts with "invalid" are destroyed and yield null, so
        // BuildPlacementLists skips that entry.
        if (go.name.StartsWith("invalid"))
        {
            Destroy(go);
            return null;
        }
        // Lets any component under the icon object prepare for editor icon rendering; objects
        // without a receiver are ignored.
        go.BroadcastMessage("SetupForEditorIcon", SendMessageOptions.DontRequireReceiver);
        return PrefabToTexture.GenerateTexture(go, 64, 64);
    }

    [UsedImplicitly]
    public void Update()
    {
        if (GameInstance == null)
        {
            return;
        }
        
        // Toggle the visibilty of the main window
        if (Globals.WindowMgr.GetMainWindowTemplateName() == "Game")
        {
            var mainWindow = Globals.WindowMgr.GetMainWindow();
            mainWindow.gameObject.SetActive(Globals.GameInstance.Game.MapTesting);
        }

        // Handle the inputs
        if (!Globals.GameInstance.Game.MapTesting)
        {
            // Ctrl+S saves by hand even when nothing is flagged dirty.
            if (Input.GetKeyDown(KeyCode.S) && HelperFunctions.IsCtrlDown())
            {
                SaveMap(false);
            }

            if (Globals.ConnectionMgr.EditorAutosave)
            {
                // If we haven't saved a while, save so that crashes don't lose work
                if (Time.time >= _lastSaveTime + 60)
                {
                    if ((_needsSave))
                    {
                        SaveMap(true);
                    }
                }
            }
        }
    }
}
