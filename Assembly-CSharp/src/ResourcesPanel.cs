/*
 * Shows the local player's buildable resources as a grid of radio-button entries laid over backing
 * slot sprites. Update finds the GameInstance lazily, builds the entries once, and then each frame
 * re-styles the locked slots and refills the entries. Resources with a fixed basic slot take that
 * index, and the rest fill the first free entry from index 6 onward. Selection lives in the radio
 * group under this object; hotkeys, ToggleSelectedByWODesc and SetSelectedByWODesc change it, and
 * GetSelectedResourceButton reads it back as a resource key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using UnityEngine;

using Simulation = LanleVo.Simulation;

using Random = System.Random;

public class ResourcesPanel : MonoBehaviour
{
    [UsedImplicitly] public GameObject ResourceEntryPrefab;

    [UsedImplicitly] public GameObject PickupIconGameObject;

    [UsedImplicitly] public List<PackedSprite> GameObjectBacks;

    [UsedImplicitly] public GameObject PickupGO;

    GameInstance _gameInstance;
    Simulation.Game _game;

    Simulation.Player _localPlayer;

    private readonly List<ResourceEntry> _entries = new List<ResourceEntry>();

    /// <summary>
    /// The two arrays are parallel: index i gives entry i both its label and its key, so they must
    /// match in length and order.
    /// </summary>
    private readonly char[] _hotKeys = new[] { '1', '2', '3', 'Q', 'W', 'E', 'A', 'S', 'D', 'Z', 'X', 'C' };
    private readonly KeyCode[] _hotKeyCodes = new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.Z, KeyCode.X, KeyCode.C };

    /// <summary>
    /// Only ever incremented, on every radio value change, deselection included.
    /// </summary>
    public int SelectedResourceCount { get; private set; }

    /// <summary>
    /// Cached so the backs are re-styled only when the count changes; it starts at 0.
    /// </summary>
    private int _slotsAvailable;
    private void UpdateSlotsAvailable()
    {
        if (_localPlayer == null)
        {
            return;
        }

        var pD = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(_localPlayer.PrinceID);
        // Falls back to 3 slots when no prince description is found.
        var slotsAvailable = pD != null ? pD.InventorySlots : 3;
        if (slotsAvailable == _slotsAvailable)
        {
            return;
        }

        _slotsAvailable = slotsAvailable;

        for (int i = 0; i < GameObjectBacks.Count; i++)
        {
            // The first six backs are basic-resource slots, so the usable count is slots + 6. With
            // 3 slots, backs 0–8 stop animating and backs 9 and up show a paused "Outline" frame.
            if (i < _slotsAvailable + 6)
            {
                GameObjectBacks[i].StopAnim();
            }
            else
            {
                GameObjectBacks[i].PlayAnim("Outline");
                GameObjectBacks[i].PauseAnim();
            }
        }
    }

    public void InitEntries()
    {
        if (_gameInstance.IsObserver)
            return;

        Assert.Test(ResourceEntryPrefab != null);

        // Orders the backs top to bottom (higher y first), then left to right, so entry indices
        // and hotkeys follow reading order.
        GameObjectBacks.Sort((o, o1) =>
                                 {
                                     if (o.transform.position.y > o1.transform.position.y) { return -1; }
                                     if (o.transform.position.y < o1.transform.position.y) { return 1; }

                                     if (o.transform.position.x < o1.transform.position.x) { return -1; }
                                     if (o.transform.position.x > o1.transform.position.x) { return 1; }
                                     return 0;
                                 });


        foreach (var mBack in GameObjectBacks)
        {
            var moveableGO = Instantiate(ResourceEntryPrefab) as GameObject;
            Assert.Test(moveableGO != null);
            moveableGO.transform.parent = transform;
            // Places the entry over its back using the world-space offset from the panel, then
            // flattens local z to 0.
            moveableGO.transform.localPosition = (mBack.transform.position - transform.position);
            moveableGO.transform.localPosition = new Vector3(moveableGO.transform.localPosition.x, moveableGO.transform.localPosition.y,
                                                             0);
            var entry = moveableGO.GetComponent<ResourceEntry>();

            var radioBtn = entry.GetComponent<UIRadioBtn>();
            if (radioBtn != null)
            {
                radioBtn.AddValueChangedDelegate(OnRadioButtonValueChanged);
            }

            _entries.Add(entry);
        }

        for (int i = 0; i < _entries.Count; i++)
        {
            // Entries beyond the twelfth get a blank hotkey label.
            _entries[i].SetHotKeyText(i < _hotKeys.Length ? _hotKeys[i].ToString(CultureInfo.InvariantCulture) : string.Empty);
        }

        var pickupEntry = PickupGO.GetComponent<ResourceEntry>();
        pickupEntry.gameObject.SetActive(true);

        foreach (var entry in _entries)
        {
            // Every entry starts empty until Update fills it.
            entry.Set(null, 0, true);
        }
    }

    [UsedImplicitly]
    public void Update()
    {
        // Lazy set-up: InitEntries runs once, on the first frame the GameInstance object exists.
        if (_gameInstance == null)
        {
            var go = GameObject.Find("GameInstance");

            if (go != null)
            {
                _gameInstance = go.GetComponent<GameInstance>();
                _game = _gameInstance.Game;
            }

            if (_gameInstance == null)
            {
                return;
            }

            InitEntries();
        }

        Assert.Test(_game != null);

        if (_gameInstance.LocalPlayer == null)
        {
            return;
        }

        if (_gameInstance.IsObserver)
        {
            return;
        }

        // This reads the _localPlayer cached on an earlier frame, so on the first eligible frame
        // it returns without changing anything.
        UpdateSlotsAvailable();

        _localPlayer = _gameInstance.LocalPlayer;

        // The selection is remembered before the refill so a change can be detected afterwards.
        var selected = GetSelectedResourceButton();

        foreach (var entry in _entries)
        {
            entry.IsEmpty = true;
        }

        var resources = _localPlayer.GetAvailableResources(_gameInstance.Game);

        // The dictionary removes duplicate resources. Values are only ever set to 1 here, so every
        // placed entry gets true for its third argument.
        var nonBasicResources = new Dictionary<Simulation.WODesc, int>(resources.Count);

        foreach (var resource in resources)
        {
            if (string.IsNullOrEmpty(resource)) { continue; }
            if (resource == "none") { continue; }

            var woDesc = _game.Config.WODescMgr.GetWODesc(resource, _localPlayer.PlayerIndex);

            nonBasicResources[woDesc] = 1;
        }

        // pre-process for basic!
        for (var preProcessingBasic = 0; preProcessingBasic < 2; ++preProcessingBasic)
        {
            // Pass 0 claims the fixed basic slots before pass 1 hands out the remaining free
            // entries, so a non-basic resource can never take a basic resource's slot.
            foreach (var kvp in nonBasicResources)
            {
                var index = -1;

                if (preProcessingBasic == 0)
                {
                    if (kvp.Key.BasicSlot < 0) { continue; }

                    index = kvp.Key.BasicSlot;
                }
                else
                {
                    if (kvp.Key.BasicSlot >= 0) { continue; }

                    // Returns -1 when no empty entry is left, and that resource is then dropped.
                    index = _entries.FindIndex(6, e => e.IsEmpty);
                    // +6 because the first six panel entries are basic resources.
                }

                if (index < 0) { continue; }

                _entries[index].Set(kvp.Key, 1, kvp.Value > 0);
                _entries[index].IsEmpty = false;
            }
        }

        // Entries not filled this frame are reset to blank.
        foreach (var entry in _entries)
        {
            if (entry.IsEmpty)
            {
                entry.Set(null, 0, true);
            }
        }

        // If the refill moved or removed the selected resource, the selection is cleared instead
        // of being left on a different resource.
        if (selected != GetSelectedResourceButton())
        {
            if (RadioBtnGroup.GetSelected(gameObject) != null)
            {
                RadioBtnGroup.GetSelected(gameObject).Value = false;
            }
        }
    }

    /// <summary>
    /// Returns null when nothing is selected, the selection isn't a UIRadioBtn, or it has no
    /// ResourceButton or resource key.
    /// </summary>
    public string GetSelectedResourceButton()
    {
        var ret = RadioBtnGroup.GetSelected(gameObject);

        if (ret == null)
        {
            return null;
        }

        var uRBtn = ret as UIRadioBtn;
        if (uRBtn == null)
        {
            return null;
        }

        var rb = uRBtn.GetComponent<ResourceButton>();

        if (rb == null || string.IsNullOrEmpty(rb.resource))
        {
            return null;
        }

        return rb.resource;
    }

    /// <summary>
    /// Linear search that returns the first entry whose key matches, or null.
    /// </summary>
    public GameObject GetResourceButtonGameObject(string resourceKey)
    {
        foreach (var resourceEntry in _entries)
        {
            if (resourceEntry.ResourceButton.resource == resourceKey)
            {
                return resourceEntry.gameObject;
            }
        }

        return null;
    }

    public void CheckForHotkey()
    {
        if (UIManager.instance == null) { return; }
        // Hotkeys are ignored while a UI object has focus or any modifier key is held.
        if (UIManager.instance.FocusObject != null) { return; } // UI has the focus; probably a text field

        if (HelperFunctions.IsCtrlDown() || HelperFunctions.IsShiftDown() || HelperFunctions.IsAltDown()) { return; }

        // The first pressed key in array order wins, and the loop stops there even when its entry
        // is empty.
        for (int keyCode = 0; keyCode < _hotKeyCodes.Length; ++keyCode)
        {
            if (Input.GetKeyDown(_hotKeyCodes[keyCode]))
            {
                if (keyCode < _entries.Count && _entries[keyCode].GetWODesc() != null)
                {
                    ToggleSelectedByWODesc(_entries[keyCode].GetWODesc());
                }

                break;
            }
        }
    }

    /// <summary>
    /// A null desc clears any selection; otherwise only the first matching entry's state is
    /// flipped.
    /// </summary>
    public void ToggleSelectedByWODesc(Simulation.WODesc woDesc)
    {
        if (woDesc == null)
        {
            var button = RadioBtnGroup.GetSelected(gameObject);
            if (button != null)
            {
                button.Value = false;
            }

            return;
        }

        foreach (var entry in _entries)
        {
            if (entry.GetWODesc() != woDesc) { continue; }

            entry.GetComponent<UIRadioBtn>().Value = !entry.GetComponent<UIRadioBtn>().Value;
            break;
        }
    }

    /// <summary>
    /// Unlike the toggle, this always selects the matching entry.
    /// </summary>
    public void SetSelectedByWODesc(Simulation.WODesc woDesc)
    {
        if (woDesc == null)
        {
            var button = RadioBtnGroup.GetSelected(gameObject);
            if (button != null)
            {
                button.Value = false;
            }

            return;
        }

        foreach (var entry in _entries)
        {
            if (entry.GetWODesc() != woDesc) { continue; }

            entry.GetComponent<UIRadioBtn>().Value = true;
            break;
        }
    }

    [UsedImplicitly]
    // ReSharper disable once UnusedMember.Local
    void OnEntrySelected()
    {
        var resource = GetSelectedResourceButton();
        // Guests who pick the transfer station get a prompt to register; the selection itself is
        // not undone here.
        if (resource == "wo_transfer_station")
        {
            var woDesc = _game.Config.WODescMgr.GetWODesc(resource, _localPlayer.PlayerIndex);
            
            if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
            {
                PopupManager.ShowTwoButtonMessageBox("you must register",
                                                     "The " + woDesc.DisplayName + " is only available to registered nobility. Sign up for free to become full Flannish royalty!",
                                                     ()=> { Globals.WindowMgr.ShowSubWindow("Register"); },
                                                     PopupPriority.Normal, "register");
            }
        }
    }

    void OnRadioButtonValueChanged(IUIObject o)
    {
        SelectedResourceCount++;
    }

}
