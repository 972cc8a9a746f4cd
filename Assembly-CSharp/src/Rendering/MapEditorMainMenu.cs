/*
 * Runs an in-game map editor panel with Unity's immediate-mode GUI, active only when the
 * connection manager is in map-description edit mode. Initialize connects to the edit lobby once,
 * subscribes to edit acks and map-description batches, and requests every entry; OnGUI draws
 * nothing until that connection succeeds. Incoming batches are merged into a dictionary keyed by
 * map key, and the pop-seg filter list is rebuilt from them. Each frame OnGUI draws a mode
 * selector, one of five panes (list/edit, create, loot report, required maps, copy) and an ack
 * log. The list and loot report panes share filter settings stored in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

using LanleVo.Simulation;

public class MapEditorMainMenu : AsyncComponent {
    /// <summary>
    /// Used only to launch a game from the list pane.
    /// </summary>
    private MainMenu _mainMenu;

    /// <summary>
    /// Set on the first Initialize call that gets past the mode check. A failed connection leaves
    /// it set, so later calls do not reconnect.
    /// </summary>
    private bool _hasInited;
    /// <summary>
    /// Set only after both event handlers are registered and the entry request is sent. OnGUI draws
    /// nothing while it is false.
    /// </summary>
    private bool _hasConnectedToEditLobby;

    /// <summary>
    /// Keyed by MapDesc.Key, so a later batch that repeats a key replaces the earlier entry. The
    /// shared enumeration order of this dictionary also drives Shift+arrow navigation in edit view.
    /// </summary>
    private readonly Dictionary<string, MapDescListingEntry> _mapDescListingEntries = new Dictionary<string, MapDescListingEntry>();
    /// <summary>
    /// Holds the copy pane's named string slots and scroll position across frames.
    /// </summary>
    private readonly GUIDataHelper _guiDataHelper = new GUIDataHelper();
    /// <summary>
    /// Per-map GUI state for the edit view. It is replaced with a fresh instance every time the
    /// edited map changes or editing ends, so no state carries over from one map to the next.
    /// </summary>
    private GUIDataHelper _guiDataHelperMapDesc = new GUIDataHelper();
    /// <summary>
    /// Maps pop-seg name to whether maps with that pop-seg are shown. The "None" key stands for
    /// maps with no restrictions.
    /// </summary>
    private Dictionary<string, bool> _popSegsList = new Dictionary<string, bool>();

    /// <summary>
    /// Null means the list view is shown. Otherwise this map's edit view is drawn.
    /// </summary>
    private MapDesc _currentEditMapDesc;
    private EditMode _editMode = EditMode.List;
    /// <summary>
    /// Each edit ack is appended as its own line and shown in the log box under the editor area.
    /// </summary>
    private string _ackLogString = string.Empty;

    private Vector2 _gameDescsScroll = Vector2.zero;
    private Vector2 _logScroll = Vector2.zero;
    private Vector2 _lootScroll = Vector2.zero;

    #region New Map Creation Variables
    /// <summary>
    /// Starts null and becomes "default" only after a Commit or Clear calls ClearMapDescCreation.
    /// </summary>
    private string _mapDescCreationKey;
    private MapSize _mapDescCreationMapSize = MapSize.Small;
    private bool _mapDescCreationUseSavedWorld;
    private string _mapDescCreationWorldBuildingKey = "default";

    private Vector2 _creationKeyScroll;
    private Vector2 _mapDescCreationScroll;
    private Vector2 _requiredMapsScroll;
    #endregion

    /// <summary>
    /// Merges a batch into the listing, overwriting entries whose key already exists, then rebuilds
    /// the pop-seg filter keys so new restrictions get toggles.
    /// </summary>
    private void OnNewMapDescEntriesReceived(MapDescListingEntry[] entries) {
        foreach (var entry in entries)
            _mapDescListingEntries[entry.MapDesc.Key] = entry;

        UpdatePopSegsList();
    }

    /// <summary>
    /// Builds a fresh flag dictionary from "None" plus every pop-seg named by any listed map, with
    /// all flags true. The toggle loops in OnGUI then pull each flag back to its saved PlayerPrefs
    /// value on the next draw of the list or loot report pane.
    /// </summary>
    public void UpdatePopSegsList() {
        _popSegsList = new Dictionary<string, bool>();
        _popSegsList["None"] = true;

        foreach (KeyValuePair<string, MapDescListingEntry> entry in _mapDescListingEntries) {
            // Maps with a null restriction list add no keys.
            if (entry.Value.MapDesc.PopSegRestrictions == null)
                continue;

            foreach (string key in entry.Value.MapDesc.PopSegRestrictions)
                _popSegsList[key] = true;
        }
    }

    /// <summary>
    /// Does nothing outside edit mode or on a repeat call. Otherwise it stores the menu and
    /// connects asynchronously; the callback's bool reports success.
    /// </summary>
    public void Initialize(MainMenu mainMenu) {
        if (Globals.ConnectionMgr.MapDescMode != MapDescMode.Edit)
            return;

        if (_hasInited)
            return;

        _hasInited = true;
        _mainMenu = mainMenu;

        Globals.ConnectionMgr.ConnectToEditLobby(result => {
            if (result) {
                // The ack text is appended through ScheduleCallback rather than directly inside
                // the event handler.
                Globals.ConnectionMgr.AddOnMapDescEditAckReceivedEvent(ack =>
                    ScheduleCallback(() => {
                        _ackLogString += ack + "\n";
                    }));

                // Registered before the request below so the reply batches reach
                // OnNewMapDescEntriesReceived.
                Globals.ConnectionMgr.AddOnNewMapDescEntriesReceivedEvent(OnNewMapDescEntriesReceived);

                Globals.ConnectionMgr.RequestAllMapDescEntries();

                _hasConnectedToEditLobby = true;
            }
        });
    }

    [UsedImplicitly]
    private void OnGUI() {
        // Hides the whole editor while any sub-window is open, and until the edit lobby connection
        // has succeeded.
        if (Globals.WindowMgr.CurrSubWindow != null) // we have some subwindow open
            return;
        
        if (!_hasConnectedToEditLobby)
            return;
        
        // Insets the area 50 px left and right and 36 px top and bottom. For example, on 1920x1080
        // this gives Rect(50, 36, 1820, 1008).
        GUILayout.BeginArea(new Rect(50, 36, Screen.width - 100f, Screen.height - 72f));
        GUILayout.BeginHorizontal();

        GUILayout.BeginHorizontal(); // V2 Categories List

        GUILayout.BeginVertical("box");
        // One-column button grid whose index is cast straight to EditMode. The buttons come from
        // Enum.GetNames, so their order and the cast both follow the enum's declared order.
        _editMode = (EditMode)GUILayout.SelectionGrid((int)_editMode, Enum.GetNames(typeof(EditMode)), 1);
        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        GUILayout.BeginVertical("box"); // Entire Editor Area Box
        if (_mapDescListingEntries != null) {
            if (_editMode == EditMode.Create)
                DoMapDescCreation();
            else if (_editMode == EditMode.CopyMap) {
                // Source key and new key live in named slots of _guiDataHelper so they persist
                // between frames.
                GUIDataHelper.GUIStringData copyMapSelectedKey = _guiDataHelper.GetStringData("CopyMapSelected");
                GUIDataHelper.GUIStringData copyMapNewKey = _guiDataHelper.GetStringData("CopyMapKey");

                GUILayout.BeginHorizontal("Box");

                GUILayout.BeginVertical();
                {
                    // A new key counts as valid only if it is non-null, starts with "map_" and is
                    // not already in the listing. For example, "map_forest2" is valid when absent,
                    // while "forest2" is not. An invalid key is drawn in red.
                    bool isValidKey = copyMapNewKey.String != null; // so we don't overwrite a live map
                    if (isValidKey) {
                        if (!copyMapNewKey.String.StartsWith("map_"))
                            isValidKey = false;
                        if (_mapDescListingEntries.ContainsKey(copyMapNewKey.String))
                            isValidKey = false;
                    }

                    if (!isValidKey)
                        GUI.contentColor = Color.red;

                    copyMapNewKey.String = HelperFunctions.TextEditField("Key: ", copyMapNewKey.String);
                    GUI.contentColor = Color.white;

                    if (GUILayout.Button("Perform Copy")) {
                        // The request is sent only with a valid new key and a selected source key
                        // that still exists. Any other click does nothing.
                        if (isValidKey && !string.IsNullOrEmpty(copyMapSelectedKey.String) && !string.IsNullOrEmpty(copyMapNewKey.String)
                            && _mapDescListingEntries.ContainsKey(copyMapSelectedKey.String) && !_mapDescListingEntries.ContainsKey(copyMapNewKey.String))
                            Globals.ConnectionMgr.SendMapDescCopyRequest(copyMapSelectedKey.String, copyMapNewKey.String);
                    }
                }
                GUILayout.EndVertical();

                GUILayout.BeginVertical("box");
                {
                    GUIDataHelper.GUIScrollData keyScroll = _guiDataHelper.GetScrollData("MapCopyKeyScroll");
                    keyScroll.ScrollVector = GUILayout.BeginScrollView(keyScroll.ScrollVector);
                    foreach (var entry in _mapDescListingEntries) {
                        // The toggles act as a radio list: each one is checked when it matches the
                        // selection. Clicking an unchecked one selects it, and clicking the
                        // checked one returns false, so the selection stays.
                        bool result = GUILayout.Toggle(entry.Key == copyMapSelectedKey.String, entry.Key, GUILayout.ExpandWidth(false));
                        if (result)
                            copyMapSelectedKey.String = entry.Key;
                    }

                    GUILayout.EndScrollView();
                }
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else if (_editMode == EditMode.List) {
                if (_currentEditMapDesc != null) {
                    GUILayout.Label(_currentEditMapDesc.Key);

                    MapDesc currEditMapDesc = _currentEditMapDesc;
                    // DoMainGUI returning true rebuilds the pop-seg list, so restrictions added in
                    // the editor show up as filter toggles.
                    bool result = currEditMapDesc.DoMainGUI(_guiDataHelperMapDesc);

                    if (result)
                        UpdatePopSegsList();

                    // Sends the current state of the map without leaving the edit view.
                    if (GUILayout.Button("Commit")) 
                        Globals.ConnectionMgr.SendMapDescCommit(currEditMapDesc);

                    // Returns to the list view and drops the per-map GUI state.
                    if (GUILayout.Button("Done")) {
                        _currentEditMapDesc = null;
                        _guiDataHelperMapDesc = new GUIDataHelper();
                    }

                    // Checked again because Done may have cleared the map in this same pass.
                    if (_currentEditMapDesc != null) {
                        // Shift+Left and Shift+Right step to the neighbouring map in the
                        // dictionary's enumeration order. Input.GetKeyDown is tested only while a
                        // KeyDown GUI event is being handled.
                        if (Event.current.type == EventType.KeyDown) {
                            if (Input.GetKeyDown(KeyCode.LeftArrow) && HelperFunctions.IsShiftDown()) {
                                // Walks the listing while remembering the previous entry. On
                                // reaching the current key it switches to that previous map, and
                                // on the first entry nothing changes.
                                MapDescListingEntry last = null;
                                foreach (KeyValuePair<string, MapDescListingEntry> kvp in _mapDescListingEntries) {
                                    // if current key, move pointer up one
                                    if (kvp.Key == _currentEditMapDesc.Key) {
                                        if (last != null) {
                                            _currentEditMapDesc = last.MapDesc;
                                            _guiDataHelperMapDesc = new GUIDataHelper();
                                        }
                                        break;
                                    }

                                    last = kvp.Value;
                                }
                            }
                            else if (Input.GetKeyDown(KeyCode.RightArrow) && HelperFunctions.IsShiftDown()) {
                                // Marks the current key as found and takes the entry after it. On
                                // the last entry the loop ends with no change.
                                bool found = false;
                                foreach (KeyValuePair<string, MapDescListingEntry> kvp in _mapDescListingEntries) {
                                    if (found) {
                                        _currentEditMapDesc = kvp.Value.MapDesc;
                                        _guiDataHelperMapDesc = new GUIDataHelper();
                                        break;
                                    }

                                    if (kvp.Key == _currentEditMapDesc.Key) {
                                        found = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // The key filter is stored in PlayerPrefs under the same key the loot report
                    // uses, so both panes and later sessions share it.
                    string filter = PlayerPrefs.GetString("MapEditor_MapsFilter");
                    GUILayout.BeginHorizontal();
                    string newFilter = HelperFunctions.TextEditField("Map Key Filter: ", filter ?? string.Empty);
                    if (newFilter != filter)
                        PlayerPrefs.SetString("MapEditor_MapsFilter", newFilter);

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("PopSeg Restrictions: ", GUILayout.ExpandWidth(false));
                    // Copies the keys first so the dictionary is not being enumerated while flags
                    // are assigned in the loop.
                    var popSegs = new List<string>(_popSegsList.Keys);
                    foreach (string popSeg in popSegs) {
                        // The toggle shows the saved pref, and a pop-seg with no saved value reads
                        // as 0, so it starts unchecked. An unclicked toggle returns the pref
                        // value, so a flag that differs from it is set to match and saved. A click
                        // flips both the flag and the pref.
                        bool oldVal = PlayerPrefs.GetInt("MapEditor_MapsFilter_PopSeg_" + popSeg) == 1;
                        bool newVal = GUILayout.Toggle(oldVal, popSeg);
                        if (newVal != _popSegsList[popSeg]) {
                            _popSegsList[popSeg] = newVal;
                            PlayerPrefs.SetInt("MapEditor_MapsFilter_PopSeg_" + popSeg, newVal ? 1 : 0);
                        }
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    // Both limits read 0 when unset, so by default only level-0 maps pass the
                    // level filter.
                    int minLevel = PlayerPrefs.GetInt("MapEditor_MapsFilter_MinLevel");
                    int maxLevel = PlayerPrefs.GetInt("MapEditor_MapsFilter_MaxLevel");

                    GUILayout.Label("Levels: ", GUILayout.ExpandWidth(false));

                    // A new minimum below 0 is clamped to 0, and a minimum above the maximum
                    // raises the maximum for this pass. Only the minimum is saved here; for
                    // example, min 5 with max 3 shows max 5 this frame.
                    int newMinLevel = HelperFunctions.NumberEditField(string.Empty, minLevel);
                    if (newMinLevel != minLevel) {
                        if (newMinLevel < 0)
                            newMinLevel = 0;

                        if (newMinLevel > maxLevel)
                            maxLevel = newMinLevel;

                        minLevel = newMinLevel;
                        PlayerPrefs.SetInt("MapEditor_MapsFilter_MinLevel", minLevel);
                    }

                    // A maximum below the minimum lowers the minimum for this pass. For example,
                    // min 4 with a new max of 2 gives min 2, and only the maximum is saved.
                    int newMaxLevel = HelperFunctions.NumberEditField(string.Empty, maxLevel);
                    if (newMaxLevel != maxLevel) {
                        if (newMaxLevel < minLevel)
                            minLevel = newMaxLevel;

                        maxLevel = newMaxLevel;

                        PlayerPrefs.SetInt("MapEditor_MapsFilter_MaxLevel", maxLevel);
                    }

                    GUILayout.EndHorizontal();

                    _gameDescsScroll = GUILayout.BeginScrollView(_gameDescsScroll);
                    // A map is listed only if its key contains the filter text (case-sensitive),
                    // its pop-segs pass the flags, and its level lies within [minLevel, maxLevel]
                    // inclusive.
                    foreach (KeyValuePair<string, MapDescListingEntry> kvp in _mapDescListingEntries) {
                        MapDescListingEntry entry = kvp.Value;
                        MapDesc currEditMapDesc = entry.MapDesc;

                        if (!string.IsNullOrEmpty(newFilter))
                            if (!currEditMapDesc.Key.Contains(newFilter))
                                continue;

                        // Maps without restrictions are shown only when the "None" flag is on.
                        // Otherwise a map is shown if any one of its pop-segs has its flag on.
                        if (currEditMapDesc.PopSegRestrictions.Count == 0) {
                            if (!_popSegsList.ContainsKey("None") || !_popSegsList["None"])
                                continue;
                        }
                        else {
                            bool show = false;
                            foreach (string popseg in currEditMapDesc.PopSegRestrictions) {
                                if (_popSegsList.ContainsKey(popseg) && _popSegsList[popseg])
                                    show = true;
                            }

                            if (!show)
                                continue;
                        }

                        if (currEditMapDesc.Level < minLevel)
                            continue;

                        if (currEditMapDesc.Level > maxLevel)
                            continue;

                        GUILayout.BeginHorizontal();

                        // Draws one map's row and reports which of its buttons, if any, was
                        // pressed.
                        MapDesc.MapDescriptionListGUIResult result = currEditMapDesc.DoGUIForLaunch(currEditMapDesc, 
                            Globals.ConnectionMgr.LibraryConfig.MapDescMgr, entry.LastTestPromote, entry.LastLivePromote);
                        
                        #region Launch
                        if (result == MapDesc.MapDescriptionListGUIResult.Launch) {
                            // Launches with the player's editor prince under the game name "Map_"
                            // plus the key; key "map_forest" gives "Map_map_forest". With no
                            // editor prince nothing launches, but the loop still stops.
                            PrinceDescription desc = Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions.Find(p => p.IsEditorPrince);

                            if (desc != null)
                                _mainMenu.LaunchGame(desc, string.Format("Map_{0}", currEditMapDesc.Key), () => { });

                            break;
                        }
                        #endregion

                        else if (result == MapDesc.MapDescriptionListGUIResult.Edit) {
                            // The edit view appears on the next pass, with fresh per-map GUI
                            // state.
                            _currentEditMapDesc = currEditMapDesc;
                            _guiDataHelperMapDesc = new GUIDataHelper();
                        }
                        else if (result == MapDesc.MapDescriptionListGUIResult.PromoteToTest) {
                            // After a promote request the loop stops drawing further rows for this
                            // pass.
                            Globals.ConnectionMgr.SendMapPromoteToTest(currEditMapDesc);
                            break;
                        }
                        else if (result == MapDesc.MapDescriptionListGUIResult.PromoteToLive) {
                            Globals.ConnectionMgr.SendMapPromoteToLive(currEditMapDesc);
                            break;
                        }

                        GUILayout.EndHorizontal();

                        // Commit may end up removing the map from the list, bail if this is the case
                        if (_mapDescListingEntries == null)
                            break;
                    }
                    GUILayout.EndScrollView();
                }
            }
            else if (_editMode == EditMode.LootReport) {
                // Uses the same filter controls and PlayerPrefs keys as the list pane, so changing
                // a filter in either pane affects both.
                string filter = PlayerPrefs.GetString("MapEditor_MapsFilter");
                GUILayout.BeginHorizontal();
                string newFilter = HelperFunctions.TextEditField("Map Key Filter: ", filter ?? string.Empty);
                if (newFilter != filter)
                    PlayerPrefs.SetString("MapEditor_MapsFilter", newFilter);

                GUILayout.BeginHorizontal();
                GUILayout.Label("PopSeg Restrictions: ", GUILayout.ExpandWidth(false));
                var popSegs = new List<string>(_popSegsList.Keys);
                foreach (string popSeg in popSegs) {
                    bool oldVal = PlayerPrefs.GetInt("MapEditor_MapsFilter_PopSeg_" + popSeg) == 1;
                    bool newVal = GUILayout.Toggle(oldVal, popSeg);
                    if (newVal != _popSegsList[popSeg]) {
                        _popSegsList[popSeg] = newVal;
                        PlayerPrefs.SetInt("MapEditor_MapsFilter_PopSeg_" + popSeg, newVal ? 1 : 0);
                    }
                }
                GUILayout.EndHorizontal();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                int minLevel = PlayerPrefs.GetInt("MapEditor_MapsFilter_MinLevel");
                int maxLevel = PlayerPrefs.GetInt("MapEditor_MapsFilter_MaxLevel");

                GUILayout.Label("Levels: ", GUILayout.ExpandWidth(false));

                int newMinLevel = HelperFunctions.NumberEditField(string.Empty, minLevel);
                if (newMinLevel != minLevel) {
                    if (newMinLevel < 0)
                        newMinLevel = 0;

                    if (newMinLevel > maxLevel)
                        maxLevel = newMinLevel;

                    minLevel = newMinLevel;
                    PlayerPrefs.SetInt("MapEditor_MapsFilter_MinLevel", minLevel);
                }

                int newMaxLevel = HelperFunctions.NumberEditField(string.Empty, maxLevel);
                if (newMaxLevel != maxLevel) {
                    if (newMaxLevel < minLevel)
                        minLevel = newMaxLevel;

                    maxLevel = newMaxLevel;

                    PlayerPrefs.SetInt("MapEditor_MapsFilter_MaxLevel", maxLevel);
                }

                GUILayout.EndHorizontal();

                // Union of potential loot keys over every map that passes the filters. The set
                // drops duplicates shared by several maps.
                var potentialLootKeys = new HashSet<string>();

                _lootScroll = GUILayout.BeginScrollView(_lootScroll);
                foreach (KeyValuePair<string, MapDescListingEntry> kvp in _mapDescListingEntries) {
                    MapDescListingEntry entry = kvp.Value;
                    MapDesc currEditMapDesc = entry.MapDesc;

                    if (!string.IsNullOrEmpty(newFilter))
                        if (!currEditMapDesc.Key.Contains(newFilter))
                            continue;

                    if (currEditMapDesc.PopSegRestrictions.Count == 0) {
                        if (!_popSegsList.ContainsKey("None") || !_popSegsList["None"])
                            continue;
                    }
                    else {
                        bool show = false;
                        foreach (string popseg in currEditMapDesc.PopSegRestrictions) {
                            if (_popSegsList.ContainsKey(popseg) && _popSegsList[popseg])
                                show = true;
                        }

                        if (!show)
                            continue;
                    }

                    if (currEditMapDesc.Level < minLevel)
                        continue;

                    if (currEditMapDesc.Level > maxLevel)
                        continue;

                    // Without a loaded library config no map is reported and the summary stays
                    // empty.
                    if (Globals.ConnectionMgr.LibraryConfig == null) continue;

                    currEditMapDesc.FillPotentialLoot(Globals.ConnectionMgr.LibraryConfig.WODescMgr, potentialLootKeys);

                    GUILayout.BeginVertical("box");

                    GUILayout.Label(currEditMapDesc.DisplayName + "  (" + currEditMapDesc.Key + ")");

                    currEditMapDesc.DoGUIForLootReport(Globals.ConnectionMgr.LibraryConfig.WODescMgr);

                    GUILayout.EndVertical();
                }

                // Drawn after all map boxes, inside the same scroll view, so the summary reflects
                // only the maps that passed the filters.
                GUILayout.BeginVertical("box");
                GUILayout.Label("Potential Loot For Current Filter");
                foreach (string potentialProdKey in potentialLootKeys)
                    GUILayout.Label(string.Format("  {0}", potentialProdKey));
                GUILayout.EndVertical();

                GUILayout.EndScrollView();
            }
            else if (_editMode == EditMode.RequiredMaps && Globals.ConnectionMgr.LibraryConfig != null) {
                GUILayout.BeginVertical("box");
                _requiredMapsScroll = GUILayout.BeginScrollView(_requiredMapsScroll);

                // For each pop-seg, lists the map keys required for live and looks each one up in
                // the listing. Keys with no listed MapDesc are reported as missing.
                foreach (KeyValuePair<string, List<string>> kvp in Globals.ConnectionMgr.LibraryConfig.MapDescMgr.RequiredMapKeysForLiveByPopSeg) {
                    GUILayout.BeginVertical("box");
                    GUILayout.Label(kvp.Key);
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(8);
                    GUILayout.BeginVertical();
                    
                    foreach (string mapKey in kvp.Value) {
                        if (!_mapDescListingEntries.ContainsKey(mapKey))
                            GUILayout.Label(string.Format("{0} is missing MapDesc", mapKey));
                        else {
                            MapDescListingEntry entry = _mapDescListingEntries[mapKey];
                            GUILayout.Label(string.Format("{0} ({1}) Level: {2}", entry.MapDesc.DisplayName, entry.MapDesc.Key, entry.MapDesc.Level));
                        }
                    }
                    
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();

                    GUILayout.EndVertical();
                }

                GUILayout.EndScrollView();
                GUILayout.EndVertical();
            }
        }
        GUILayout.EndVertical(); // Entire Editor Area Box

        // Ack log box capped at 120 px high, drawn below whichever pane is active.
        GUILayout.BeginVertical("box", GUILayout.MaxHeight(120f));
        _logScroll = GUILayout.BeginScrollView(_logScroll);
        GUILayout.Label(_ackLogString);
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal(); // V2 Categories List

        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Resets the creation form, with key and world-building key both set to "default" and size set
    /// to Small.
    /// </summary>
    private void ClearMapDescCreation() {
        _mapDescCreationScroll = Vector2.zero;
        _creationKeyScroll = Vector2.zero;
        _mapDescCreationKey = "default";
        _mapDescCreationMapSize = MapSize.Small;
        _mapDescCreationUseSavedWorld = false;
        _mapDescCreationWorldBuildingKey = "default";
    }

    /// <summary>
    /// Draws the new-map form. Map sizes form a radio list over every MapSize value, and the
    /// world-building key is picked from the keys of the config's RingInfos. Commit sends a new
    /// MapDesc through the same commit call used for edits, then resets the form.
    /// </summary>
    private void DoMapDescCreation() {
        GUILayout.BeginVertical("box");
        GUILayout.Label("Create New Map");
        _mapDescCreationScroll = GUILayout.BeginScrollView(_mapDescCreationScroll);

        _mapDescCreationKey = HelperFunctions.TextEditField("Key", _mapDescCreationKey);

        _mapDescCreationUseSavedWorld = GUILayout.Toggle(_mapDescCreationUseSavedWorld, "UseSavedWorld");

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical("box");

        foreach (MapSize size in Enum.GetValues(typeof(MapSize))) {
            if (GUILayout.Toggle(_mapDescCreationMapSize == size, size.ToString()))
                _mapDescCreationMapSize = size;
        }

        GUILayout.EndVertical();

        GUILayout.BeginVertical("box");
        _creationKeyScroll = GUILayout.BeginScrollView(_creationKeyScroll);

        Config config = Globals.ConnectionMgr.LibraryConfig;
        foreach (KeyValuePair<string, List<Config.RingInfo>> kvp in config.RingInfos) {
            if (GUILayout.Toggle(_mapDescCreationWorldBuildingKey == kvp.Key, kvp.Key))
                _mapDescCreationWorldBuildingKey = kvp.Key;
        }

        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
        
        // commit
        if (GUILayout.Button("Commit")) {
            var newMapDesc = new MapDesc(_mapDescCreationKey, _mapDescCreationMapSize, _mapDescCreationUseSavedWorld, _mapDescCreationWorldBuildingKey);
            Globals.ConnectionMgr.SendMapDescCommit(newMapDesc);

            ClearMapDescCreation();
        }

        // clear
        if (GUILayout.Button("Clear"))
            ClearMapDescCreation();

        GUILayout.EndScrollView();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Declared order sets both the selector button order and the index cast in OnGUI.
    /// </summary>
    private enum EditMode {
        List,
        Create,
        LootReport,
        RequiredMaps,
        CopyMap
    }
}
