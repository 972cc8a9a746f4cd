/*
 * Turns pointer events and keyboard hotkeys into game actions for the local player, and keeps the
 * placement ghost, helper arrow and cursor in step with what a click would do. Each frame, Update
 * handles hotkeys and then calls GetActionOnClick, which decides by a fixed priority what a click
 * on the current cell would do; UpdateGhost and UpdateCursor render that choice. Separately, the
 * mouseover manager calls CheckForMouseover to find the hovered object and stamps that same choice
 * on it. MouseTouchPtrListener, registered with UIManager in Start and re-registered in OnEnable,
 * converts each pointer event into CurrWorldLoc, pans the camera on plain left drags, and on taps,
 * drags and right clicks re-runs GetActionOnClick and queues the resulting PlayerActions through
 * PlayerActionQueueMgr. These paths share CurrWorldLoc, the drag state (_lastDrag, _buttonDown),
 * the ping callback, the click override, the pickup metadata and the cached prompt objects.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using LayerMask = UnityEngine.LayerMask;

// GameInputManager
// is supposed to manage all the logic for handling input
//  by default, attached to every game

public class GameInputMgr : MonoBehaviour, NonUIMouseoverHandler
{
    /// <summary>
    /// The outcome that GetActionOnClick picks for a click on the current cell. Each mouseover
    /// component returned by CheckForMouseover carries it, and MouseTouchPtrListener switches on it
    /// to decide which PlayerAction or popup to produce. The values are explicit, so reordering the
    /// members does not change their numbers.
    /// </summary>
    public enum ActionOnClick
    {
        None = 0,
        Rotate = 1,
        Pickup = 2,
        Place = 3,
        FlushPending = 4,
        CancelPending = 5,
        Recipedia = 6,
        Chat = 7,
        Unlock = 8,
        Switch = 9,
        DemolishVote = 10,
        Snapshot = 11,
        Ping = 12,
        ShowActionsPrompt = 13,
        PopTreasure = 14,
    }

    #region public fields

    /// <summary>
    /// Used here only for the ping helper arrow. Ghost, cursor-position and ghost-rotation calls go
    /// through GameInstance.MasterRenderMgr instead.
    /// </summary>
    [UsedImplicitly]
    public MasterRenderMgr MasterRenderMgr;

    [UsedImplicitly]
    public CameraController CameraController;

    /// <summary>
    /// Layer mask for the raycast in CheckForMouseover. Only colliders on these layers can yield a
    /// Good, WO or Goal mouseover ahead of the terrain lookup.
    /// </summary>
    [UsedImplicitly]
    public LayerMask GoodsLayer;

    [UsedImplicitly]
    public GameInstance GameInstance;

    /// <summary>
    /// Treasure chests take priority: CheckForMouseover returns a chest's mouseover before any
    /// raycast, and GetActionOnClick returns PopTreasure before the pickup, pending and per-object
    /// rules.
    /// </summary>
    [UsedImplicitly]
    public TreasurePrefabMgr TreasurePrefabMgr;

    /// <summary>
    /// Instantiated lazily, at most once while the cached prompt exists, by SetActionsPrompt. After
    /// that the single instance is reparented onto whichever altar is clicked, not created again.
    /// </summary>
    [UsedImplicitly]
    public GameObject RecipeAltarPromptPrefab;

    [UsedImplicitly]
    public GameObject PalacePromptPrefab;

    #endregion

    #region non-Unity API functions

    /// <summary>
    /// Set to false by every left tap or drag that reaches action handling, and to true by a right
    /// tap from a non-observer.
    /// </summary>
    public bool LastClickWasRightClick { get; private set; }

    /// <summary>
    /// Reset at the start of each Place attempt. Set when a placement fails and the player's
    /// currency set cannot cover the current cost, or the cost is null.
    /// </summary>
    public bool LastClickCouldNotAfford { get; private set; }

    /// <summary>
    /// Records whether Shift was held when the last Place click was processed.
    /// </summary>
    public bool ShiftDownOnLastPlace { get; private set; }

    /// <summary>
    /// The Time.time, in seconds, of the last rotation that passed CanDoAction.
    /// </summary>
    public float LastRotationTime { get; private set; }

    /// <summary>
    /// The Time.time of the last pickup that passed CanDoAction, whether from a right tap, a right
    /// drag or CreatePickupResourceAction.
    /// </summary>
    public float LastPickupTime { get; private set; }

    /// <summary>
    /// The cell of the last action that failed because the player may not edit there. It is cleared
    /// whenever a later action of any kind succeeds.
    /// </summary>
    public WorldLoc LastInvalidClickLoc { get; private set; }

    /// <summary>
    /// The pointer cell of the last Place click made when the player held none of the selected
    /// resource outside edit mode; null after any other Place click.
    /// </summary>
    public WorldLoc LastPlaceEmptyResource { get; private set; }

    /// <summary>
    /// Reset to false in Start. When true, LaunchesRecipedia treats every harvestable object as
    /// opening the recipedia.
    /// </summary>
    public bool RecipediaOnHarvestableClick { get; set; }

    /// <summary>
    /// Blocks left-drag panning once the intro is complete. The intro-only panning path in
    /// MouseTouchPtrListener does not check it.
    /// </summary>
    public bool LockCameraInput { get; set; }

    // prompt-related stuff

    private bool HasActiveActionsPrompt
    {
        // Either prompt counts as open while its instance exists and is active. While one is open,
        // GetActionOnClick routes every non-observer click to ShowActionsPrompt, so the next click
        // closes the prompt instead of acting on the world.
        get
        {
            if (_currentRecipeAltarPrompt != null && _currentRecipeAltarPrompt.gameObject.activeSelf)
            {
                return true;
            }

            if (_currentPalacePrompt != null && _currentPalacePrompt.gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Shows the recipe-altar or palace prompt on an object the local player owns. Observers, a
    /// missing local player and objects owned by other players are ignored. Each prompt is created
    /// once, then moved under the clicked object's GameObject; if it already sits under that
    /// object, Setup and SetActive are not repeated.
    /// </summary>
    private void SetActionsPrompt(TerrainObject to)
    {
        if (GameInstance.IsObserver)
        {
            return;
        }

        var player = GameInstance.LocalPlayer;
        if (player == null)
        {
            return;
        }

        // Ownership is compared by PlayerIndex. LaunchesRecipedia, by contrast, compares
        // TerrainOwner.
        if (player.PlayerIndex != to.PlayerIndex)
        {
            return;
        }

        //verify prompt types don't intersect!
        if (to is WORecipeAltar)
        {
            // Frozen recipe altars get no prompt. The candidate from Instantiate is checked
            // because the cast to GameObject can yield null.
            if (to.GameObject != null && !to.IsFrozen())
            {
                //create a recipe altar prompt if necessary
                if (_currentRecipeAltarPrompt == null)
                {
                    var candidate = Instantiate(RecipeAltarPromptPrefab) as GameObject;
                    if (candidate != null)
                    {
                        _currentRecipeAltarPrompt = candidate.GetComponent<RecipeAltarPrompt>();
                    }
                }

                // The parent comparison stops a second click on the same altar from running Setup
                // again on a prompt already showing there.
                if (_currentRecipeAltarPrompt != null
                    && _currentRecipeAltarPrompt.gameObject.transform.parent != to.GameObject.transform)
                {
                    // The prompt is reparented first and then its local position is zeroed, so it
                    // sits at the object's origin whatever its previous parent was.
                    _currentRecipeAltarPrompt.gameObject.transform.parent = to.GameObject.transform;
                    _currentRecipeAltarPrompt.gameObject.transform.localPosition = Vector3.zero;
                    _currentRecipeAltarPrompt.Setup(to.GameObject.GetComponent<WorldObjectProxy>(),
                        Vector3.zero);
                    _currentRecipeAltarPrompt.gameObject.SetActive(true);
                }
            }
        }
        else if (to is WOSellStore)
        {
            if (to.GameObject != null)
            {
                if (_currentPalacePrompt == null)
                {
                    var candidate = Instantiate(PalacePromptPrefab) as GameObject;
                    if (candidate != null)
                    {
                        _currentPalacePrompt = candidate.GetComponent<PalacePrompt>();
                    }
                }

                // This is the same reparent-once logic as the altar branch. Stores are not checked
                // for being frozen.
                if (_currentPalacePrompt != null
                    && _currentPalacePrompt.gameObject.transform.parent != to.GameObject.transform)
                {
                    _currentPalacePrompt.gameObject.transform.parent = to.GameObject.transform;
                    _currentPalacePrompt.gameObject.transform.localPosition = Vector3.zero;
                    _currentPalacePrompt.Setup(to.GameObject.GetComponent<WorldObjectProxy>());
                    _currentPalacePrompt.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Detaches and hides at most one prompt per call and returns true if it did. Callers use that
    /// result to consume the click. The recipe-altar prompt is checked first, so if both prompts
    /// were attached, the palace prompt stays until the next call. A prompt with no parent counts
    /// as already closed; SetActionsPrompt sets the parent and the active flag together, so this
    /// test agrees with HasActiveActionsPrompt.
    /// </summary>
    private bool ClearActionsPrompt()
    {
        if (_currentRecipeAltarPrompt != null
            && _currentRecipeAltarPrompt.transform.parent != null)
        {
            _currentRecipeAltarPrompt.transform.parent = null;
            _currentRecipeAltarPrompt.gameObject.SetActive(false);
            return true;
        }

        if (_currentPalacePrompt != null
            && _currentPalacePrompt.transform.parent != null)
        {
            _currentPalacePrompt.transform.parent = null;
            _currentPalacePrompt.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

    // helper arrow functions
    public bool IsInPingMode()
    {
        // Ping mode lasts from SetPingMode with a non-null callback until a tap delivers a result
        // or a later SetPingMode replaces the callback.
        return _pingCallback != null;
    }

    /// <summary>
    /// Replacing an active callback first calls the old one with null, which is the same value a
    /// right-tap cancel delivers, and clears the arrow. Passing null therefore exits ping mode with
    /// that cancellation.
    /// </summary>
    public void SetPingMode(Action<WorldLoc> pingCallback)
    {
        if (_pingCallback != null) // forces us out of any active pingmode
        {
            _pingCallback(null);
            MasterRenderMgr.ClearHelperArrow();
        }

        _pingCallback = pingCallback;
    }

    /// <summary>
    /// While set, every left or right tap outside ping mode goes to this delegate instead of normal
    /// handling. The bool is true for a right tap. Passing null restores normal clicks.
    /// </summary>
    public void SetClickOverride(Action<WorldLoc, bool> clickOverride)
    {
        _clickOverride = clickOverride;
    }

    /// <summary>
    /// Called once per placed cell in the Place branch. When no override is set, placements carry
    /// player index -2.
    /// </summary>
    public void SetPlayerIndexOverride(Func<int> playerIndexOverride)
    {
        _playerIndexOverride = playerIndexOverride;
    }

    #endregion

    #region private variables

    // LastPickupMetadata
    // Metadata for an object we pickup, which gets restored on the next place.
    private class LastPickupMetadata
    {
        /// <summary>
        /// The metadata of the object that MoveResource picked up, pasted onto the next placement
        /// by GetPlacementMetadata.
        /// </summary>
        public WorldObjectMetadata _metadata;
        /// <summary>
        /// GetPlacementMetadata returns the metadata only while the resources panel's
        /// SelectedResourceCount still equals this value, so a changed selection count discards it.
        /// </summary>
        public int _selectedResourceCountOnPickup = 0; // copy of internal variable in resources panel used for verification of the metadata
    }

    /// <summary>
    /// Null when there is nothing to paste. It is cleared after the first successful placement that
    /// follows.
    /// </summary>
    private LastPickupMetadata _lastPickupMetadata;

    /// <summary>
    /// A non-null value means ping mode is on. It is consumed and set back to null by the first tap
    /// in MouseTouchPtrListener.
    /// </summary>
    private Action<WorldLoc> _pingCallback;

    // need to cache the resource panel if we want to refer to it, because FindGameObject is very
    //  expensive on the web player.

    private ResourcesPanel _rawResourcesPanel;

    /// <summary>
    /// True while a plain left-drag pan is in progress. Reset by a release, by a later non-drag
    /// event, or on exit from the intro drag path.
    /// </summary>
    private bool _buttonDown;
    /// <summary>
    /// The camera position when the current pan started. Each drag sets the camera relative to this
    /// position, not relative to the previous frame.
    /// </summary>
    private Vector3 _buttonDownPos;
    /// <summary>
    /// The Time.time of the last pan step. A release within 0.05 s of it can start a fling.
    /// </summary>
    private float _lastPanTime;
    /// <summary>
    /// Set on a successful pickup and consumed by the next Place or Unlock ghost update, which then
    /// applies _pickupRotation for that frame.
    /// </summary>
    private bool _justPickedUp;
    private int _pickupRotation;
    /// <summary>
    /// The last cell a drag acted on. It stops repeated actions while the pointer stays in one cell
    /// and is reset to null by non-drag events and presses.
    /// </summary>
    private WorldLoc _lastDrag;
    private Action<WorldLoc, bool> _clickOverride;

    // we cache this for performance reasons, because most clicks don't have prompts
    // only recipe altars for now.
    private RecipeAltarPrompt _currentRecipeAltarPrompt;
    private PalacePrompt _currentPalacePrompt;

    /// <summary>
    /// Optional player-index source for placements; see SetPlayerIndexOverride.
    /// </summary>
    private Func<int> _playerIndexOverride;

    /// <summary>
    /// Found once in edit mode and reused; nothing in this class resets it.
    /// </summary>
    private MapEditor _activeMapEditor;

    /// <summary>
    /// Set by Start, so OnEnable registers the pointer listener only when Start has already done
    /// the first registration, avoiding a double registration when the component is first enabled.
    /// </summary>
    private bool _started;

    #endregion

    /// <summary>
    /// The cell under the pointer. It is null whenever the pointer is off the game view, over UI,
    /// blocked by a sub-window, panning, or just consumed by a click override.
    /// </summary>
    public WorldLoc CurrWorldLoc { get; private set; }

    #region private unity API functions

    [UsedImplicitly]
    private void Start()
    {
        // Start requires both references to be assigned in the inspector.
        Assert.Test(CameraController != null);
        Assert.Test(GameInstance != null);
        Globals.DebugMgr.InputMgr = this;
        RecipediaOnHarvestableClick = false;
        // This is the first registration of the pointer listener. Later enables re-register it
        // through OnEnable.
        UIManager.instance.AddMouseTouchPtrListener(MouseTouchPtrListener);
        _started = true;
    }

    /// <summary>
    /// When attached, register ourselves to the UI
    /// </summary>
    [UsedImplicitly]
    private void OnEnable()
    {
        // The mouseover handler is registered on every enable, including the first; the pointer
        // listener is registered only after Start has run.
        Globals.MouseoverMgr.AddNonUIMouseoverHandler(this);
        if (_started)
        {
            UIManager.instance.AddMouseTouchPtrListener(MouseTouchPtrListener);
        }
    }

    /// <summary>
    /// When detached, take ourselves off the UI
    /// </summary>
    [UsedImplicitly]
    private void OnDisable()
    {
        // When no UIManager exists, both unregistrations are skipped.
        if (!UIManager.Exists())
        {
            return;
        }
        if (UIManager.instance != null)
        {
            UIManager.instance.RemoveMouseTouchPtrListener(MouseTouchPtrListener);
            Globals.MouseoverMgr.RemoveNonUIMouseoverHandler(this);
        }
    }

    /// <summary>
    /// Called once per frame, determine what we're over currently and update ourselves accordingly
    /// </summary>
    public Mouseover CheckForMouseover()
    {
        // Returns the hovered object's mouseover component, or null, in priority order. Nothing is
        // returned while the world is unready, unsynced or in ping mode. Otherwise it checks a
        // treasure chest at the cell, then a raycast hit with a Good, WO or Goal component, then
        // the terrain object at the cell, and finally sprites of neighbouring objects that overlap
        // the cell. Each component returned after the chest gets its ActionOnClick set from
        // GetActionOnClick.
        World world = GameInstance.Game.World;
        if (!world.IsReady)
        {
            return null;
        }

        if (!GameInstance.HasBeenSynced)
        {
            return null;
        }

        // in the middle of ping mode
        if (_pingCallback != null)
        {
            return null;
        }

        if (TreasurePrefabMgr.HasTreasureChestAt(CurrWorldLoc))
        {
            TreasureChest chest = TreasurePrefabMgr.GetTreasureChestAt(CurrWorldLoc);
            Mouseover over = chest.GetComponent<Mouseover>();
            return over;
        }

        // collisions detection is mutually exclusive, since molehills aren't part of the world
        // floating particles are separated from the world in a similar way (ComponentBreaker)
        Ray ray = CameraController.MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The ray starts at the mouse position and has no distance limit; GoodsLayer alone
        // restricts the hits. A hit without any of the three components falls through to return
        // null, and the terrain checks are not tried.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, GoodsLayer))
        {
            MouseoverGood mg = hit.collider.gameObject.GetComponent<MouseoverGood>();
            if (mg != null)
            {
                mg.ActionOnClick = GetActionOnClick();
                return mg;
            }

            MouseoverWO mwo = hit.collider.GetComponent<MouseoverWO>();
            if (mwo != null)
            {
                mwo.ActionOnClick = GetActionOnClick();
                return mwo;
            }

            MouseoverGoal mgo = hit.collider.GetComponent<MouseoverGoal>();
            if (mgo != null)
            {
                mgo.ActionOnClick = GetActionOnClick();
                return mgo;
            }
        }
        else if (CurrWorldLoc != null)
        {
            // This path runs only when the raycast missed and a cell is known.
            TerrainObject to = world.GetTerrainObject(CurrWorldLoc);
            if (to != null)
            {
                DynamicObject[] dynObjs = to.GetDynamicObjectsHere();
                DynamicObject doBallon = null;
                if (dynObjs != null)
                {
                    // Picks the first dynamic object that uses dialog info of the ShowOnMouseover
                    // type and has at least one message. Null entries and objects that fail a test
                    // are skipped.
                    foreach (DynamicObject dynObj in dynObjs)
                    {
                        if (dynObj == null)
                            continue;
                        if (!dynObj.UseDialogInfo)
                            continue;
                        if (dynObj.DialogInfo.DialogInfoType != DialogInfoType.ShowOnMouseover)
                            continue;
                        if (dynObj.DialogInfo.Messages.Count == 0)
                            continue;
                        doBallon = dynObj;
                        break;
                    }
                }

                // A chosen balloon object with a GameObject but no Mouseover leads to a null
                // result; the terrain object's own Mouseover is used only when no balloon object
                // with a GameObject was found.
                if (doBallon != null && doBallon.GameObject != null)
                {
                    Mouseover mo = doBallon.GameObject.GetComponent<Mouseover>();
                    if (mo != null)
                    {
                        mo.ActionOnClick = GetActionOnClick();
                        return mo;
                    }
                }
                else if (to.GameObject != null)
                {
                    Mouseover mo = to.GameObject.GetComponent<Mouseover>();
                    if (mo != null)
                    {
                        mo.ActionOnClick = GetActionOnClick();
                        return mo;
                    }
                }
            }
            else
            {
                // test any nearby entities
                WorldLoc[] shifts =
                {
                    new WorldLoc(-1, 0),
                    new WorldLoc(0, -1),
                    new WorldLoc(-1, -1)
                };

                // An empty cell can still lie under a neighbour's sprite. The left, upper and
                // diagonal neighbours are tested; for the cursor cell (5,5) these are (4,5), (5,4)
                // and (4,4), each normalized against the world size.
                Vector3 mouseGlobal = CameraController.WorldToGlobalScreen(CurrWorldLoc);
                for (int i = 0; i < shifts.Length; i++)
                {
                    // The diagonal neighbour, index 2, is skipped when a ghost occupies the cursor
                    // cell.
                    if (i >= 2 && GameInstance.MasterRenderMgr.HasGhostAtLoc(CurrWorldLoc))
                    {
                        break; // ghosts hide the resources
                    }

                    WorldLoc ourCell = new WorldLoc(CurrWorldLoc.X + shifts[i].X, CurrWorldLoc.Y + shifts[i].Y);
                    ourCell.Normalize(world.XSize, world.YSize);
                    TerrainObject test = world.GetTerrainObject(ourCell);
                    if (test == null)
                    {
                        continue;
                    }

                    if (test.GameObject == null)
                    {
                        continue;
                    }
                    PackedSprite packed = test.GameObject.GetComponent<PackedSprite>();

                    if (packed == null)
                    {
                        continue;
                    }

                    WorldLoc attempt = test.Loc;

                    Vector3 entityGlobal = CameraController.WorldToGlobalScreen(attempt);
                    // The cursor cell's screen position is taken relative to the neighbour's
                    // screen position and then tested against the sprite rectangle centred on
                    // GetCenterPoint.
                    Vector3 tapOffsetted = mouseGlobal - entityGlobal;
                    Vector3 center = packed.GetCenterPoint();
                    // For example, center (0,10), width 40 and height 60 give a rectangle spanning
                    // x from -20 to 20 and y from -20 to 40.
                    Rect bound = new Rect(center.x - packed.width / 2, center.y - packed.height / 2, packed.width,
                        packed.height);

                    if (!bound.Contains(tapOffsetted))
                    {
                        continue;
                    }

                    MouseoverWO mwo = test.GameObject.GetComponent<MouseoverWO>();
                    if (mwo != null)
                    {
                        mwo.ActionOnClick = GetActionOnClick();
                        return mwo;
                    }
                }
            }
        }

        // if nothing, return null
        return null;
    }

    /// <summary>
    /// Decides whether clicking a terrain object opens the recipedia. Outside the tutorial, editor
    /// overrides can turn it off, and the local player's prince must be present in the player
    /// description. After that the method returns true only for: an own recipe altar without a
    /// valid recipe; a harvestable while RecipediaOnHarvestableClick is set; an altar holding
    /// offerings; or an unlocked ice totem that is not frozen or whose map level is below 3.
    /// </summary>
    private bool LaunchesRecipedia(TerrainObject to)
    {
        if (!GameInstance.IsTutorial && GameInstance.Game.EditorGameOverrides != null &&
            !GameInstance.Game.EditorGameOverrides.ShowRecipedia)
        {
            return false;
        }

        bool sufficientLevel = (GameInstance.LocalPlayer != null
                                && Globals.ConnectionMgr.PlayerDescription != null
                                && Globals.ConnectionMgr.PlayerDescription
                                    .GetPrinceDescriptionByID(GameInstance.LocalPlayer.PrinceID) != null);
        if (!sufficientLevel)
        {
            return false;
        }

        if (to != null)
        {
            // Ownership here is read from TerrainOwner, not PlayerIndex.
            if (to is WORecipeAltar && !(to as WORecipeAltar).HasValidRecipe()
                                    && to.TerrainOwner == GameInstance.LocalPlayer.PlayerIndex)
            {
                return true;
            }

            if (RecipediaOnHarvestableClick && to.WODesc.Type == "wotype_harvestable")
            {
                return true;
            }

            // check if it's filled in
            if (to.WODesc.Type == "wotype_altar")
            {
                // Offerings can be null or empty; either case gives false.
                WOAltar altar = to as WOAltar;
                if (altar != null && altar.Offerings != null && altar.Offerings.Count > 0)
                {
                    return true;
                }
            }

            // launch recipedia on totems too
            if (to.WODesc.Type == "wotype_icetotem")
            {
                WOIceTower totem = to as WOIceTower;
                // An object typed as an ice totem is expected to cast to WOIceTower; the Assert
                // reports it if it does not.
                Assert.Test(totem != null, "totem != null");
                
                MapDesc map = this.GameInstance.Game.MapDesc;
                // On a level-2 map a frozen, unlocked totem still returns true; on a level-3 map
                // it returns false. Locked totems always give false.
                if (!totem.IsLocked && (!totem.IsFrozen() || map.Level < 3))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ranks click outcomes; the first rule that matches wins, so reordering the checks changes
    /// behaviour. With dragging true, the per-object rules are skipped and a selected resource
    /// yields Place even over an existing object. The earlier rules, covering ping, prompt,
    /// treasure, Ctrl, a pickup tool and a pending action, still apply during drags.
    /// </summary>
    private ActionOnClick GetActionOnClick(bool dragging = false)
    {
        // ping mode intercepts every other mode
        if (_pingCallback != null)
        {
            return ActionOnClick.Ping;
        }

        // dont' display anything if not logged in, or if the UI is loading and we don't know where our mouse is
        // also don't do anything if there's no running game at present
        if (GameInstance.LocalPlayer == null || CurrWorldLoc == null)
        {
            // A missing local player or cell yields None, and so does paused message handling
            // below.
            return ActionOnClick.None;
        }

        if (GameInstance.GameInstanceMessageHandler.PauseGameMessages)
        {
            return ActionOnClick.None;
        }

        // Observers only chat or switch views. Every other target, including an empty cell, yields
        // Switch; the listener then checks whether the cell's owner is a human player.
        if (GameInstance.IsObserver)
        {
            TerrainObject observerClickedTo = GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
            if (observerClickedTo is WOChat)
            {
                return ActionOnClick.Chat;
            }

            // recipedia on active towers
            bool launchRecipedia = LaunchesRecipedia(observerClickedTo);
            if (launchRecipedia)
            {
            }

            // The recipedia result above does not change an observer's outcome.
            return ActionOnClick.Switch;
        }

        // an open actions prompt takes the click
        if (HasActiveActionsPrompt)
        {
            // While a prompt is open, this outranks treasure, pickup and placement, so the click
            // only closes it.
            return ActionOnClick.ShowActionsPrompt;
        }

        if (TreasurePrefabMgr.HasTreasureChestAt(CurrWorldLoc))
        {
            // Treasure at the cell outranks Ctrl-pickup and resource placement.
            return ActionOnClick.PopTreasure;
        }

        // pickup group actions are CTRL-click
        if (HelperFunctions.IsCtrlDown())
        {
            return ActionOnClick.Pickup;
        }

        // A selected resource whose key contains "pickup" acts as a pickup tool, the same as
        // holding Ctrl.
        string selectedResource = GetSelectedResourceButton();
        if (selectedResource != null && selectedResource.Contains("pickup"))
        {
            return ActionOnClick.Pickup;
        }

        // flush pending takes precedence over other actions
        if (GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null)
        {
            // A pending action is confirmed by clicking its own object and cancelled by a click
            // anywhere else. Either way, nothing else happens on that click.
            if (GameInstance.PlayerActionQueueMgr.PendingPlayerAction.WorldObject != null
                && GameInstance.PlayerActionQueueMgr.PendingPlayerAction.WorldObject
                == GameInstance.Game.World.GetTerrainObject(CurrWorldLoc))
            {
                return ActionOnClick.FlushPending;
            }
            else
            {
                return ActionOnClick.CancelPending;
            }
        }

        TerrainObject clickedTo = GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
        if (clickedTo != null && !dragging)
        {
            // rotate only happens when we're not holding down a resource.
            if (GetMapEditorMode() != MapEditorMode.Selection)
            {
                // Clicking one's own museum gives Snapshot. It is checked before XP-star
                // placement, ice forts and the recipedia.
                if (clickedTo is WOMuseum && clickedTo.PlayerIndex == GameInstance.LocalPlayer.PlayerIndex)
                {
                    return ActionOnClick.Snapshot;
                }

                // placing holiday XP stars
                if (selectedResource == "wo_xp_star")
                {
                    return ActionOnClick.Place;
                }

                // Ice forts give Unlock whatever resource is selected. UpdateGhost and the
                // listener then check whether the selected key fits.
                if (clickedTo.WODesc.Type == "wotype_icefort")
                {
                    return ActionOnClick.Unlock;
                }

                // Laucnh recipeda?
                bool onLaunchRecipedia = LaunchesRecipedia(clickedTo);
                if (onLaunchRecipedia)
                {
                    return ActionOnClick.Recipedia;
                }

                // Altars and stores that do not open the recipedia open an actions prompt, even
                // when a resource is selected.
                if (clickedTo is WORecipeAltar || clickedTo is WOSellStore)
                {
                    return ActionOnClick.ShowActionsPrompt;
                }

                // The rotate, chat and demolish rules need a local player index of 0 or more.
                if (GameInstance.LocalPlayer.PlayerIndex >= 0)
                {
                    if (clickedTo.PlayerIndex == GameInstance.LocalPlayer.PlayerIndex
                        && clickedTo.WODesc.CanRotate
                        && !clickedTo.IsTutorialObject)
                    {
                        // A locked rotation blocks rotating in play and during map testing; only
                        // editing in the editor can still rotate it.
                        if (clickedTo.LockedRotation)
                        {
                            if (!GameInstance.Game.IsEditMode || GameInstance.Game.MapTesting)
                            {
                                return ActionOnClick.None;
                            }
                        }

                        return ActionOnClick.Rotate;
                    }
                    else if (clickedTo.WODesc.Type == "wotype_chat")
                    {
                        return ActionOnClick.Chat;
                    }
                    else
                    {
                        // A tower owned by another human player offers a demolish vote. Towers of
                        // non-human players fall through to Place or None.
                        Player tilePlayer = GameInstance.Game.GetPlayerByIndex(clickedTo.PlayerIndex);
                        {
                            if (tilePlayer != null
                                && tilePlayer.IsHuman
                                && clickedTo.WODesc.Type == "wotype_tower"
                                && clickedTo.PlayerIndex != GameInstance.LocalPlayer.PlayerIndex)
                            {
                                return ActionOnClick.DemolishVote;
                            }
                        }
                    }
                }
            }

            // Placement on top of an occupied cell is still offered when a resource is selected;
            // the action's own CanDoAction decides later.
            if (selectedResource != null)
            {
                return ActionOnClick.Place;
            }
        }
        else if (selectedResource != null)
        {
            return ActionOnClick.Place;
        }

        return ActionOnClick.None;
    }

    /// <summary>
    /// Drives the world-space feedback for the chosen action. Ping shows the helper arrow at the
    /// cell; Place and Unlock show a ghost of the selected item; Pickup marks the cell. Every other
    /// action clears the ghost. Every non-Ping action also clears the arrow.
    /// </summary>
    private void UpdateGhost(ActionOnClick action)
    {
        if (action == ActionOnClick.Ping)
        {
            if (CurrWorldLoc != null)
            {
                MasterRenderMgr.SetHelperArrow(CurrWorldLoc);
            }
            else
            {
                MasterRenderMgr.ClearHelperArrow();
            }
        }
        else
        {
            MasterRenderMgr.ClearHelperArrow();
        }

        // UI buttons aren't objects in our world, so reject them if that's how our cursor is shaped
        if (action == ActionOnClick.Place)
        {
            // _justPickedUp is read before it is cleared below, so the first Place frame after a
            // pickup passes true to the ghost.
            bool pickedUp = _justPickedUp;
            string selRes = GetSelectedResourceButton();
            WODesc desc = GameInstance.Game.Config.WODescMgr.GetWODesc(selRes,
                GameInstance.LocalPlayer.PlayerIndex);
            // The ghost is drawn where the object would actually go, which the object's
            // description derives from the pointer cell and the world size.
            WorldLoc renderLoc = desc.GetPlacementLocation(CurrWorldLoc, GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);
            WorldObjectMetadata metadata = GetPlacementMetadata();
            // Without pasteable metadata, the rotation is the picked-up object's rotation on the
            // frame right after a pickup, and -1 otherwise.
            if (metadata == null)
            {
                // default metadata if there's nothing pickedup, or we don't want to paste it
                metadata = new WorldObjectMetadata {Rotation = (_justPickedUp ? _pickupRotation : -1)};
            }

            GameInstance.MasterRenderMgr.SetGhostObjectForPlacement(selRes, metadata, renderLoc, pickedUp);
            _justPickedUp = false;
        }
        else if (action == ActionOnClick.Unlock)
        {
            string selectedKey = GetSelectedResourceButton();
            WOIceFort fort = GameInstance.Game.World.GetTerrainObject(CurrWorldLoc) as WOIceFort;
            // With no key selected, or a key the locked fort cannot take, no ghost is shown;
            // otherwise the key is ghosted exactly as in Place.
            if (string.IsNullOrEmpty(selectedKey))
            {
                GameInstance.MasterRenderMgr.KillCurrentGhost(GameInstance.Game);
            }
            else if (fort != null && fort.IsLocked && fort.CanUnlock(selectedKey))
            {
                bool pickedUp = _justPickedUp;
                WODesc desc = GameInstance.Game.Config.WODescMgr.GetWODesc(selectedKey,
                    GameInstance.LocalPlayer.PlayerIndex);
                WorldLoc renderLoc = desc.GetPlacementLocation(CurrWorldLoc, GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);
                WorldObjectMetadata metadata = GetPlacementMetadata();
                if (metadata == null)
                {
                    // default metadata if there's nothing pickedup, or we don't want to paste it
                    metadata = new WorldObjectMetadata {Rotation = (_justPickedUp ? _pickupRotation : -1)};
                }

                GameInstance.MasterRenderMgr.SetGhostObjectForPlacement(selectedKey, metadata, renderLoc, pickedUp);
                _justPickedUp = false;
            }
            else
            {
                GameInstance.MasterRenderMgr.KillCurrentGhost(GameInstance.Game);
            }
        }
        else if (action == ActionOnClick.Pickup)
        {
            GameInstance.MasterRenderMgr.SetGhostObjectForPickup(CurrWorldLoc);
        }
        else
        {
            GameInstance.MasterRenderMgr.KillCurrentGhost(GameInstance.Game);
        }
    }

    /// <summary>
    /// Shows "rotate" for Rotate, and "notcool" for None when a resource is selected but the player
    /// holds none to place. Every other case passes null to SetCursor.
    /// </summary>
    private void UpdateCursor(ActionOnClick action)
    {
        string cursor = null;    
        switch (action)
        {
            case ActionOnClick.Rotate:
                cursor = "rotate";
                break;
            case ActionOnClick.None:
                if (CurrWorldLoc != null && GetSelectedResourceButton() != null &&
                    !GameInstance.LocalPlayer.HasResourceToPlace(GameInstance.Game, GetSelectedResourceButton()))
                {
                    cursor = "notcool";
                }
                break;
            case ActionOnClick.Pickup:
            case ActionOnClick.Place:
            default:
                break;
        }
        Globals.CursorMgr.SetCursor(cursor);
    }

    /// <summary>
    /// Copies a link with the game ID, the local player index and the screen-centre cell, truncated
    /// to integers, into the system clipboard. A won game adds a win-state flag. The copy is made
    /// through a TextEditor whose content is the link, using its SelectAll and Copy.
    /// </summary>
    public void CopyObserverLinkToClipboard()
    {
        if (GameInstance == null)
        {
            return;
        }

        WorldLoc observerLoc = CameraController.ScreenCenter();
        string observerLink = "http://observe.example/index.html?observe="
            + GameInstance.Game.GameDescription.GameID
            + "&player=" + GameInstance.LocalPlayer.PlayerIndex
            + "&x=" + (int) observerLoc.X + "&y=" + (int) observerLoc.Y;
        if (GameInstance.Game.GameDescription.Won)
        {
            observerLink += "&winState=true";
        }

        if (!string.IsNullOrEmpty(observerLink))
        {
            TextEditor copy = new TextEditor
            {
                content = new GUIContent(observerLink)
            };
            copy.SelectAll();
            copy.Copy();
        }
    }

    /// <summary>
    /// used by unity runtime
    /// </summary>
    [UsedImplicitly]
    private void Update()
    {
        // Runs every frame. Hotkeys come first, then the click outcome is recomputed for the ghost
        // and cursor, so both follow the pointer even when no click happens.
        if (GameInstance == null)
        {
            return;
        }

        // observer links are ctrl-c
        if (HelperFunctions.IsCtrlDown() && Input.GetKeyDown(KeyCode.C))
        {
            CopyObserverLinkToClipboard();
        }

        // Resource hotkeys are handed to the panel whenever the panel can be found.
        if (ResourcesPanel != null)
        {
            ResourcesPanel.CheckForHotkey();
        }

        // utility hotkeys

        // focus on player
        if (!HelperFunctions.IsCtrlDown()
            && !HelperFunctions.IsShiftDown() 
            && Input.GetKeyDown(KeyCode.Space)
            && !Globals.WindowMgr.ShowingSubWindow()
            && GameInstance.LocalPlayer != null)
        {
            // Space focuses the camera only when no modifier is held and no sub-window is open, so
            // typing in a window does not move the camera.
            GameInstance.CameraController.FocusOnPlayer(GameInstance.Game, GameInstance.LocalPlayer, true);
        }

        // back to the home tab
        if (Input.GetKeyDown(KeyCode.Escape)
            && Globals.GameInstance != null
            && Globals.GameInstance.Game != null)
        {
            // Escape selects the Home tab whenever a game is loaded, whatever else is open.
            Globals.NavPanel.RequestNavPanelSelection(NavPanelTabSelection.Home);
        }

        // help hotkey (f1)
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Application.ExternalEval runs the script in the hosting web page, which opens the
            // help page in a new window.
            Application.ExternalEval(
                "window.open('https://help.example/categories/20090987-LanleVo','LanleVo Help')");
        }

        // cheat hotkeys - shift+alt all the way
        if (HelperFunctions.IsShiftDown() && HelperFunctions.IsAltDown())
        {
            if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Alpha0))
            {
                CameraController.FocusOnWorldLoc(new WorldLoc(0, 0), true);
            }

            if (Input.GetKeyDown(KeyCode.G) && Globals.CheatsEnabled)
            {
                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
                    new PlayerActionCheat(GameInstance.LocalPlayer, CheatType.ClearAllGoals));
            }

            if (Input.GetKeyDown(KeyCode.M) && Globals.CheatsEnabled)
            {
                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
                    new PlayerActionCheat(GameInstance.LocalPlayer, CheatType.AddGold));
            }

            if (Input.GetKeyDown(KeyCode.W) && Globals.CheatsEnabled)
            {
                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
                    new PlayerActionCheat(GameInstance.LocalPlayer, CheatType.WorldReset));
            }

            if (Input.GetKeyDown(KeyCode.I))
            {
                // Marks the creep grid for recomputation and increments its change tick, so code
                // that compares ticks sees a new version.
                GameInstance.Game.World.CreepGrid.NeedsUpdate = true;
                GameInstance.Game.World.CreepGrid.LastChangedTick++;
            }

            if (Input.GetKeyDown(KeyCode.Equals) && Globals.CheatsEnabled)
            {
                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
                    new PlayerActionCheat(GameInstance.LocalPlayer, CheatType.SpeedUp));
            }

            if (Input.GetKeyDown(KeyCode.Minus) && Globals.CheatsEnabled)
            {
                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
                    new PlayerActionCheat(GameInstance.LocalPlayer, CheatType.SpeedDown));
            }
        }

        // The per-frame evaluation uses the non-dragging rules, so during a drag the ghost
        // reflects a click, not a drag placement.
        ActionOnClick action = GetActionOnClick();
        UpdateGhost(action);
        UpdateCursor(action);
    }

    #endregion

    /// <summary>
    /// Centres the camera on the local player's base while keeping the camera's own z. Returns
    /// false without moving when there is no local player or no base location.
    /// </summary>
    public bool FocusOnPlayer()
    {
        Player ourPlayer = GameInstance.LocalPlayer;
        if (ourPlayer == null)
        {
            return false;
        }

        WorldLoc ourCastle = ourPlayer.GetBaseLoc(GameInstance.Game);
        if (ourCastle == null)
        {
            return false;
        }

        Vector3 castleGlob = CameraController.WorldToGlobalScreen(ourCastle);
        castleGlob.z = CameraController.transform.position.z;
        CameraController.SetPosition(castleGlob);
        return true;
    }

    #region private functions

    /// <summary>
    /// Converts a pointer position to fractional cell coordinates on the isometric grid. The camera
    /// position is added, the screen centre subtracted and the result doubled. Then x' = y + x/2
    /// and y' = y - x/2, each divided by 64. For example, a point 64 px right of centre with the
    /// camera at the origin gives (128,0) after doubling, then (64,-64), and finally (1,-1).
    /// </summary>
    private Vector2 ScreenToWorld(Vector3 globalScreen)
    {
        // store a vector that just represents the index from the screen center
        globalScreen += CameraController.transform.position;
        globalScreen.x -= Screen.width / 2.0f;
        globalScreen.y -= Screen.height / 2.0f;

        // figure out how many pixels on screen correspond to one "pixel unit"
        globalScreen.x *= 2.0f;
        globalScreen.y *= 2.0f;

        // and convert that into a y basis, and an x basis.
        Vector2 ret = new Vector2();
        ret.x = globalScreen.y + globalScreen.x / 2.0f;
        ret.y = globalScreen.y - globalScreen.x / 2.0f;

        // scale slightly to align with c#
        ret.x /= 64;
        ret.y /= 64;
        return ret;
    }

    /// <summary>
    /// Finds the panel by tag on first use and caches it. A failed lookup is not cached, so it is
    /// retried on every access until the panel appears.
    /// </summary>
    private ResourcesPanel ResourcesPanel
    {
        get
        {
            if (_rawResourcesPanel == null)
            {
                GameObject resourcesContainer = GameObject.FindGameObjectWithTag("ResourcesPanel");
                if (resourcesContainer == null)
                {
                    return null;
                }

                _rawResourcesPanel = resourcesContainer.GetComponent<ResourcesPanel>();
            }

            return _rawResourcesPanel;
        }
    }

    /// <summary>
    /// Returns null outside edit mode. Otherwise it finds the editor through the tagged display
    /// once and reuses the cached instance afterwards.
    /// </summary>
    private MapEditor GetActiveMapEditor()
    {
        if (!GameInstance.Game.IsEditMode)
        {
            return null;
        }

        if (_activeMapEditor == null)
        {
            // map editor 
            GameObject mapEditorContainer = GameObject.FindGameObjectWithTag("MapEditorDisplay");
            if (mapEditorContainer == null)
            {
                return null;
            }

            MapEditorDisplay ed = mapEditorContainer.GetComponent<MapEditorDisplay>();
            if (ed == null)
            {
                return null;
            }

            _activeMapEditor = ed.GetActiveMapEditor();
        }

        return _activeMapEditor;
    }

    /// <summary>
    /// Selection and the other editor modes apply only while actually editing; play, map testing
    /// and a missing editor all report None.
    /// </summary>
    public MapEditorMode GetMapEditorMode()
    {
        if (!GameInstance.Game.IsEditMode)
        {
            return MapEditorMode.None;
        }

        if (GameInstance.Game.MapTesting)
        {
            return MapEditorMode.None;
        }

        if (GetActiveMapEditor() == null)
        {
            return MapEditorMode.None;
        }

        return GetActiveMapEditor().MapEditorMode;
    }

    /// <summary>
    /// In edit mode the selection comes from the map editor; in play it comes from the resources
    /// panel. Null means nothing is selected or the source is missing.
    /// </summary>
    public string GetSelectedResourceButton()
    {
        if (GameInstance.Game.IsEditMode)
        {
            if (GetActiveMapEditor() == null)
            {
                return null;
            }

            return GetActiveMapEditor().GetSelectedResource();
        }

        if (ResourcesPanel == null)
        {
            return null;
        }

        return ResourcesPanel.GetSelectedResourceButton();
    }

    /// <summary>
    /// Only valid in play mode, as the Assert states; MoveResource returns early in edit mode
    /// before calling this.
    /// </summary>
    private void SetSelectedResourceButton(WODesc desc)
    {
        Assert.Test(!GameInstance.Game.IsEditMode);
        if (ResourcesPanel == null)
        {
            return;
        }

        ResourcesPanel.SetSelectedByWODesc(desc);
    }

    #endregion

    #region input handling

    /// <summary>
    /// Handles every pointer event. Until the intro completes, only panning and flinging are
    /// allowed. After that, events from other cameras are ignored. CurrWorldLoc is reset and
    /// recomputed, with early exits for off-window positions, UI hits and blocking sub-windows.
    /// Ping taps and click overrides are served next, then releases, presses, hovers and plain
    /// drags are handled. The remaining taps and drags are turned into actions.
    /// </summary>
    private void MouseTouchPtrListener(POINTER_INFO ptr)
    {
        // if the intro isn't completed, any point of contact will 
        // flush it out. Execpt for pinch and tilt.
        if (!GameInstance.IntroCompleted)
        {
            // The intro panning path runs only when the current intro dialog requires a
            // click-drag; every event, handled or not, then returns without producing actions.
            if (GameInstance.CurrIntroDialog != null && GameInstance.CurrIntroDialog.RequireClickDrag)
            {
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS
                    || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
                    || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_PRESS
                    || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP)
                {
                    CameraController.StopMovement();
                }

                if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && !HelperFunctions.IsShiftDown()
                    && !HelperFunctions.IsCtrlDown())
                {
                    if (!_buttonDown)
                    {
                        _buttonDownPos = CameraController.transform.position;
                        _buttonDown = true;
                    }

                    // The camera follows the pointer in the opposite direction. A drag from
                    // (100,100) to (130,90) gives a move of (30,-10), so a camera that started at
                    // (0,0,z) is set to (-30,10,z).
                    Vector3 dragMove = ptr.devicePos - ptr.origPos;
                    Vector3 newPos = _buttonDownPos - dragMove;
                    _lastPanTime = Time.time;
                    CameraController.SetPosition(newPos);
                }

                if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
                    || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
                {
                    // A release within 0.05 s of the last pan step with a delta larger than 2 px
                    // (squared magnitude over 4) flings the camera. For example, a delta of (10,0)
                    // sets the velocity to (-500,0).
                    if (Time.time < _lastPanTime + 0.05f
                        && ptr.inputDelta.sqrMagnitude > 4)
                    {
                        CameraController.SetVelocity(-ptr.inputDelta / 0.02f);
                    }

                    _buttonDown = false;
                }
            }

            return;
        }

        // check if this was an actual hit on our game camera
        bool gameLayer =
            ((ptr.camera as Camera) ==
             UIManager.instance.uiCameras[UIManager.instance.uiCameras.Length - 1].camera);

        // if it's a game layer, check if it actually registered for the next tile in front of the camera.
        // if it didn't hit, just assume we're off the display and reset the index
        if (!gameLayer)
        {
            // Events from any camera other than the last UI camera are ignored before CurrWorldLoc
            // is reset, so the previous cell is kept.
            return;
        }

        // The cell is cleared first, so each early return below reports a null cursor position to
        // the renderer.
        CurrWorldLoc = null;

        if (ptr.devicePos.x < 0 || ptr.devicePos.y < 0) // happens when the mouse is outside the window
        {
            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // also don't do anything if a UI element is hit, e.g. a dialog box or a button.
        if (UIManager.instance.DidAnyPointerHitUI())
        {
            // reject pending actions if there's a tap on UI
            if (ptr.active && GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null)
            {
                // Only an active pointer over UI cancels a pending world action; hovering over UI
                // does not.
                GameInstance.PlayerActionQueueMgr.CancelPendingAction();
            }

            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // also reject when there's a subwindow
        if (!Globals.WindowMgr.CanAcceptInput(null))
        {
            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // The pointer's screen position becomes a cell, normalized against the world dimensions.
        Vector2 currLoc = ScreenToWorld(ptr.devicePos);
        CurrWorldLoc = new WorldLoc(currLoc.x, currLoc.y);
        CurrWorldLoc.Normalize(GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);

        // remaining steps are based on what kind of event we have
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP)
        {
            // ping mode
            if (_pingCallback != null)
            {
                // A right tap cancels ping mode with null and a left tap delivers the cell. Either
                // way, ping mode ends, and the next UpdateGhost clears the arrow.
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP)
                {
                    _pingCallback(null);
                }
                else
                {
                    _pingCallback(CurrWorldLoc);
                }

                _pingCallback = null;
                return;
            }

            if (_clickOverride != null)
            {
                // The override receives the cell and a right-tap flag. The cell is then cleared,
                // so no ghost shows where the override acted.
                _clickOverride(CurrWorldLoc, ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP);
                CurrWorldLoc = null;
                GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
                return;
            }
        }

        // releases always stop things
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            // A release ends any pan and can fling the camera, using the same 0.05 s and 2 px
            // thresholds as the intro path; releases produce no actions.
            if (Time.time < _lastPanTime + 0.05f
                && ptr.inputDelta.sqrMagnitude > 4)
            {
                CameraController.SetVelocity(-ptr.inputDelta / 0.02f);
            }

            _buttonDown = false;

            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // always stop any movement on presses, which happens before release or tap
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS
            || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_PRESS
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP)
        {
            // Presses and taps stop camera motion and also call PulseKeepAlive on the keep-alive
            // singleton when one exists.
            CameraController.StopMovement();

            if (KontagentApi.Instance != null)
            {
                KontagentApi.Instance.PulseKeepAlive();
            }
        }

        // ignore hovers for now
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.HOVER)
        {
            // While a pan is in progress, hovering reports no cell, so no ghost follows the
            // pointer.
            if (_buttonDown)
            {
                CurrWorldLoc = null;
            }
            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // drag holds only start if ... and place entities
        // other drags just pan the screen
        // if we're dragging, only allow normal left-clicks to pan the screen.
        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && !HelperFunctions.IsShiftDown()
                   && !HelperFunctions.IsCtrlDown()))
        {
            // A left drag without Shift or Ctrl only pans and never acts on the world. Drags with
            // Shift or Ctrl fall through to the placement and pickup handling below.
            CurrWorldLoc = null;

            // With LockCameraInput set, the drag still clears the cell but does not move the
            // camera.
            if (!LockCameraInput)
            {
                if (!_buttonDown)
                {
                    _buttonDownPos = CameraController.transform.position;
                    _buttonDown = true;
                }

                Vector3 dragMove = ptr.devicePos - ptr.origPos;
                Vector3 newPos = _buttonDownPos - dragMove;
                _lastPanTime = Time.time;
                CameraController.SetPosition(newPos);
            }

            GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);
            return;
        }

        // fix the ghost position
        GameInstance.MasterRenderMgr.UpdateCursorPosition(CurrWorldLoc);

        // no drags after this point
        if (_buttonDown)
        {
            // Any event that reaches this point ends a pan.
            _buttonDown = false;
        }

        // don't want to repeat taps every frame during drag - don't repeat unless
        // we're on a different cell than last time
        // do this before we set _lastDrag since we're waiting until that happen to act
        // pattern should be:
        //  (drag) tap at A -> _lastDrag = A -> do stuff ->  
        //  (drag) to B -> _lastDrag = A -> if B is diff from A -> do stuff ->  _lastDrag = B
        //  (drag) to B -> _lastDrag = B -> skip because B == B
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG && ptr.evt != POINTER_INFO.INPUT_EVENT.RIGHT_DRAG)
        {
            // Any event other than a left or right drag starts a new gesture, so the next drag
            // acts even in the cell it last acted on.
            _lastDrag = null; // reset on any new non-drag
        }

        // React to the given action; if RIGHT_TAP, remove foreground objects or cancel actions
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            LastClickWasRightClick = false;
            // Taps are always valid. A drag acts only when it has entered a different cell from
            // the last one it acted on, so holding still over one cell does not repeat placements.
            bool placeValid = (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG) || (!CurrWorldLoc.IsSameCell(_lastDrag));
            // True unless it's a DRAG for an invalid reason

            if (placeValid)
            {
                PlayerAction orderedAction = null;

                // The dragging flag makes GetActionOnClick skip the per-object rules, so a drag
                // never rotates, opens prompts or votes.
                switch (GetActionOnClick(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG))
                {
                    case ActionOnClick.Pickup:
                        // The pickup action is built here and queued after the switch.
                        orderedAction = CreatePickupResourceAction(CurrWorldLoc);
                        break;
                    case ActionOnClick.Rotate:
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            orderedAction = CreateRotateResourceAction(CurrWorldLoc);
                        }
                        break;
                    case ActionOnClick.Snapshot:
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            WOMuseum candidate = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc) as WOMuseum;
                            if (candidate != null)
                            {
                                // With no saved or an empty snapshot, the player can only save;
                                // otherwise the player can recover, clear or cancel.
                                if (this.GameInstance.LocalPlayer.Snapshot == null ||
                                    this.GameInstance.LocalPlayer.Snapshot.IsEmpty())
                                {
                                    PopupManager.ShowTwoButtonMessageBox(
                                        "Snapshot",
                                        "Save your current layout and recover it later!",
                                        delegate { TakeSnapshotCallback(); },
                                        delegate { },
                                        PopupPriority.High,
                                        "Save", "Cancel");
                                }
                                else
                                {
                                    PopupManager.ShowThreeButtonMessageBox(
                                        "Snapshot",
                                        "Recover your saved layout, or clear it to take a new snapshot.",
                                        delegate { RecoverSnapshotCallback(); },
                                        null,
                                        delegate { ClearSnapshotCallback(); },
                                        PopupPriority.High,
                                        "Recover", "Cancel", "Clear");
                                }
                            }
                        }
                        break;
                    // pop treasure if there's not a something that you can do on top of the treasure chest
                    case ActionOnClick.PopTreasure:
                        // Treasure is popped immediately, without building a queued action.
                        TreasurePrefabMgr.PopTreasureChestAtLoc(CurrWorldLoc);
                        break;
                    case ActionOnClick.Place:
                    {
                        // The failure markers are reset before each placement attempt, so they
                        // describe only this click.
                        LastInvalidClickLoc = null;
                        LastPlaceEmptyResource = null;
                        LastClickCouldNotAfford = false;
                        ShiftDownOnLastPlace = HelperFunctions.IsShiftDown();
                        string sel = GetSelectedResourceButton();
                        // In edit mode placement does not require the player to hold the resource.
                        if (GameInstance.Game.IsEditMode || GameInstance.LocalPlayer.HasResourceToPlace(GameInstance.Game, sel))
                        {
                            WODesc place = GameInstance.Game.Config.WODescMgr.GetWODesc(sel, GameInstance.LocalPlayer.PlayerIndex);
                            // Guest players outside the standalone debug flag cannot place a
                            // transfer station on maps that hide hints or have more than 5
                            // players, unless editor overrides list it in their inventory. The
                            // registration window opens instead.
                            if (Globals.ConnectionMgr.PlayerDescription.IsGuest && !Globals.DebugMgr.IsSet("Standalone"))
                            {
                                if (!GameInstance.Game.GameDescription.MapShortDesc.ShowHints ||
                                    GameInstance.Game.Players.Length > 5)
                                {
                                    if (GameInstance.Game.EditorGameOverrides == null ||
                                        !GameInstance.Game.EditorGameOverrides.InventoryOverrides.Contains(place.Key))
                                    {
                                        if (place.Key == "wo_transfer_station")
                                        {
                                            RegistrationPanel window = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
                                            Assert.Test(window != null, "registrationWindow != null");
                                            window.Subtitle.Text = "to use your " + place.DisplayName;
                                            // Returning here skips the _lastDrag update and the
                                            // final queueing.
                                            return;
                                        }
                                    }
                                }
                            }
                            // automatically place down past that.
                            List<WorldLoc> cellsToPlace = WorldLoc.Rasterize(_lastDrag, CurrWorldLoc, GameInstance.Game.World);
                            // Rasterize gives the cells between the previous drag cell and the
                            // current one. When it returns more than one cell, the first is
                            // dropped because the previous event already handled it; for a list
                            // [A, B, C] only B and C are placed.
                            if (cellsToPlace.Count > 1)
                            {
                                cellsToPlace.RemoveAt(0); // remove the 0th element for this case, since lastdrag is this position already
                            }

                            // Each pass first queues the action built in the previous pass and
                            // then builds one for its own cell. The last built action is queued
                            // after the switch. For cells [B, C]: the first pass builds B, the
                            // second queues B and builds C, and the code after the switch queues
                            // C.
                            while (cellsToPlace.Count > 0)
                            {
                                // place down anything that was already picked up, per cell.
                                if (orderedAction != null)
                                {
                                    GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(orderedAction);
                                }

                                WorldLoc cell = cellsToPlace[0];
                                cellsToPlace.RemoveAt(0);

                                // The value -2 is used when no player-index override is set.
                                int playerIndex = -2; // invalid general player index
                                if (_playerIndexOverride != null)
                                {
                                    playerIndex = _playerIndexOverride();
                                }

                                // XP stars are placed as collectables with the ghost's current
                                // rotation; they take no pickup metadata.
                                if (place.Type == "wotype_xpstar")
                                {
                                    orderedAction = new PlayerActionPlaceCollectable(
                                        GameInstance.LocalPlayer,
                                        GameInstance.Game,
                                        cell,
                                        sel,
                                        GameInstance.MasterRenderMgr.GhostRotation,
                                        !place.CanDestroy && !GameInstance.Game.IsEditMode,
                                        playerIndex);
                                }
                                else
                                {
                                    // if there's pickup metadata then use that, otherwise just paste a rotation
                                    WorldObjectMetadata metadata = GetPlacementMetadata();
                                    // Without pickup metadata, the ghost's current rotation is
                                    // pasted.
                                    if (metadata == null)
                                    {
                                        // default metadata if there's nothing pickedup, or we don't want to paste it
                                        metadata = new WorldObjectMetadata {Rotation = GameInstance.MasterRenderMgr.GhostRotation};
                                    }
                                    orderedAction = new PlayerActionPlaceResource(GameInstance.LocalPlayer,
                                        cell, sel,
                                        metadata,
                                        !place.CanDestroy && !GameInstance.Game.IsEditMode,
                                        playerIndex);
                                }		                            

                                // After a success, the pickup metadata is cleared, so only the
                                // first successful cell of a drag receives the picked-up object's
                                // metadata.
                                if (orderedAction.CanDoAction(GameInstance.Game))
                                {
                                    LastInvalidClickLoc = null;
                                    ClearLastPickupMetadata(); // we've used up the pickup metadata
                                }
                                else
                                {
                                    // cancel subsequent actions if there's an error
                                    orderedAction = null;

                                    // check for lack of edit permissions in the future
                                    if (!GameInstance.Game.IsEditMode)
                                    {
                                        if (!GameInstance.Game.World.CreepGrid.CanEdit(GameInstance.LocalPlayer,
                                            CurrWorldLoc,
                                            place.CanPlaceInOthersTerritory))
                                        {
                                            LastInvalidClickLoc = CurrWorldLoc;
                                            break;
                                        }

                                        // check for lack of funds
                                        CurrencySet cost =
                                            GameInstance.LocalPlayer.GetCurrentResourceCost(place, true);
                                        if (cost == null ||
                                            !GameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(cost,
                                                GameInstance.LocalPlayer.PlayerIndex))
                                        {
                                            LastClickCouldNotAfford = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Not holding the selected resource places nothing and records the
                            // pointer cell for later feedback.
                            LastPlaceEmptyResource = CurrWorldLoc;
                        }
                        break;
                    }

                    case ActionOnClick.Recipedia:

                        // Recipedia opens only on taps. A frozen recipe altar does not open the
                        // Court window, so nothing is shown.
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                            Court courtWindow = null;

                            if (to != null)
                            {
                                bool shortcutToAltarSelect = (to is WORecipeAltar) &&
                                                             ((to as WORecipeAltar).IsFrozen());
                                if (!shortcutToAltarSelect)
                                {
                                    courtWindow = Globals.WindowMgr.ShowSubWindow("Court") as Court;
                                }
                            }

                            if (courtWindow != null)
                            {
                                // The Court window is opened only inside the to != null branch
                                // above.
                                Assert.Test(to != null); // because courtWindow would be null if this is false

                                if (to is WORecipeAltar)
                                {
                                    courtWindow.DisplayCrafterMenu();
                                    // The selected recipe replaces the altar through
                                    // ReplaceWithRecipeAltar when the player picks one in the
                                    // window.
                                    courtWindow.EnterRecipeSelectionMode(
                                        delegate(string selectedGoodKey,
                                                 string selectedGoodSubKey,
                                                 int selectedGoodLevel)
                                        {
                                            WORecipeAltar altar = to as WORecipeAltar;
                                            if (altar != null)
                                            {
                                                altar.ReplaceWithRecipeAltar(selectedGoodKey,
                                                                             selectedGoodSubKey,
                                                                             selectedGoodLevel);
                                            }
                                        });
                                }
                                else if (to is WOHarvestable)
                                {
                                    WODesc harvestableDesc = to.WODesc;
                                    // A harvestable with PlayerIndex 0 or below uses the local
                                    // player's variant of its description.
                                    if (to.PlayerIndex <= 0)
                                    {
                                        harvestableDesc = to.WODescPackage.GetWODesc(Globals.GameInstance.LocalPlayer.PlayerIndex);
                                    }
                                    courtWindow.DisplayDetailedCrafterMenu(harvestableDesc.HarvestingDesc.GivesKey);
                                }
                                else if (to is WOAltar)
                                {
                                    WOAltar altar = to as WOAltar;
                                    if (altar.Offerings != null && altar.Offerings.Count > 0)
                                    {
                                        // Offerings are reduced to distinct good packages. A
                                        // single package opens its detailed menu; two or more open
                                        // a filtered menu.
                                        List<GoodDescPackage> descPacks =
                                            new List<GoodDescPackage>(altar.Offerings.Count);
                                        foreach (AltarBlock block in altar.Offerings)
                                        {
                                            GoodDescPackage currPack =
                                                GameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(
                                                    block.GoodKey);
                                            if (descPacks.Contains(currPack))
                                            {
                                                continue;
                                            }

                                            descPacks.Add(currPack);
                                        }

                                        if (descPacks.Count == 1)
                                        {
                                            courtWindow.DisplayDetailedCrafterMenu(descPacks[0].Key);
                                        }
                                        else
                                        {
                                            courtWindow.DisplayFilteredCrafterMenu(descPacks);
                                        }
                                    }
                                    else
                                    {
                                        // With no offerings, the window that was just opened is
                                        // hidden again.
                                        Globals.WindowMgr.HideSubWindow("Court");
                                    }
                                }
                                else if (to is WOIceTower)
                                {
                                    WOIceTower totem = to as WOIceTower;
                                    MapDesc map = this.GameInstance.Game.MapDesc;
                                    // This is the same totem test as in LaunchesRecipedia, so a
                                    // totem that stopped qualifying meanwhile only flashes the
                                    // window.
                                    if (!totem.IsLocked && (!totem.IsFrozen() || map.Level < 3))
                                    {
                                        courtWindow.DisplayDetailedCrafterMenu(totem.DesiredGood);
                                    }
                                    else
                                    {
                                        Globals.WindowMgr.HideSubWindow("Court");
                                    }
                                }
                            }
                        }

                        break;

                    case ActionOnClick.ShowActionsPrompt:
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            // just reject an action prompt on top of other action prompt
                            if (!ClearActionsPrompt())
                            {
                                TerrainObject candidateToClick = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                                // don't instantiate if the click isn't on a valid spot
                                if (candidateToClick is WORecipeAltar || candidateToClick is WOSellStore)
                                {
                                    SetActionsPrompt(candidateToClick);
                                }
                            }
                        }

                        break;

                    case ActionOnClick.Chat:
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            // Chat objects only show a message box pointing to the global chat
                            // button.
                            WOChat chatCandidate =
                                        this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc) as WOChat;
                            if (chatCandidate != null)
                            {
                                // open up chat dialog
                                PopupManager.ShowMessageBox(
                                                "Use Global Chat!",
                                                "Chat has moved! Select the chat button in the upper right to chat.",
                                                delegate()
                                {
                                },
                                                PopupPriority.Normal,
                                                "ok");
                            }
                        }

                        break;
                    case ActionOnClick.Unlock:
                    {
                        if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
                        {
                            WOIceFort candidate = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc) as WOIceFort;
                            if (candidate != null && candidate.IsLocked)
                            {
                                string key = GetSelectedResourceButton();
                                // The unlock action is queued after the switch only if CanDoAction
                                // accepts the selected key.
                                orderedAction = new PlayerActionUnlockMiniboss(this.GameInstance.LocalPlayer, CurrWorldLoc, key);
                                if (orderedAction.CanDoAction(this.GameInstance.Game))
                                {
                                    LastInvalidClickLoc = null;
                                }
                                else
                                {
                                    orderedAction = null;
                                }
                            }
                        }

                        break;
                    }

                    case ActionOnClick.FlushPending:
                        // This confirms the pending action on its own object, as GetActionOnClick
                        // decided.
                        GameInstance.PlayerActionQueueMgr.FlushPendingAction();
                        break;
                    case ActionOnClick.CancelPending:
                        GameInstance.PlayerActionQueueMgr.CancelPendingAction();
                        break;
                    case ActionOnClick.Switch:
                        // Observers switch only to human players other than the one currently
                        // viewed.
                        TerrainObject toSwitch = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                        if (toSwitch != null && toSwitch.PlayerIndex != GameInstance.LocalPlayer.PlayerIndex)
                        {
                            Player player = this.GameInstance.Game.GetPlayerByIndex(toSwitch.PlayerIndex);
                            if (player != null && player.IsHuman)
                            {
                                this.GameInstance.SwitchPlayer(toSwitch.PlayerIndex);
                            }
                        }
                        break;
                    case ActionOnClick.DemolishVote:
                    {
                        TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                        if (to is WOTower
                            && GameInstance.LocalPlayer.PlayerIndex != to.PlayerIndex)
                        {
                            Player owner = this.GameInstance.Game.GetPlayerByIndex(to.PlayerIndex);
                            if (owner != null && owner.IsHuman)
                            {
                                WOTower tower = to as WOTower;
                                // The message shows the current number of votes against and
                                // whether the local player is among them. The displayed total of 3
                                // is written into the format string.
                                bool alreadyVoted = tower.VotesAgainst.Contains(GameInstance.LocalPlayer.PlayerIndex);
                                string ownerName = this.GameInstance.Game.GetPlayerByIndex(tower.PlayerIndex).DisplayName;
                                string voteMessage = string.Format("Do you want to remove this tower (belonging to {0})?\n{1} votes yes{2}\n{3} total votes required", ownerName, tower.VotesAgainst.Count, alreadyVoted ? " (including you)" : string.Empty, 3);
                                string voteCancelMessage = alreadyVoted ? "Cancel Vote" : "Cancel";
                                PopupManager.ShowTwoButtonMessageBox("Vote to demolish?", voteMessage,
                                    delegate
                                    { 
                                        // Both buttons re-check that the tower is still alive when
                                        // pressed, since it can be destroyed while the popup is
                                        // open. Demolish sends a vote of true; the other button
                                        // sends false.
                                        if (to.WorldObjectState == WorldObjectState.Alive)
                                        {
                                            PlayerActionDemolishVote action = new PlayerActionDemolishVote(this.GameInstance.LocalPlayer, to.Loc, true);
                                            this.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                                        }
                                    },
                                    delegate 
                                    { 
                                        if (to.WorldObjectState == WorldObjectState.Alive)
                                        {
                                            PlayerActionDemolishVote action = new PlayerActionDemolishVote(this.GameInstance.LocalPlayer, to.Loc, false);
                                            this.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                                        }
                                    },
                                    PopupPriority.Normal,
                                    "Demolish", voteCancelMessage);
                            }
                        }
                        break;
                    }
                    case ActionOnClick.None:
                        break;
                }

                // The drag cell is recorded after handling, so the next drag event compares
                // against it and skips the same cell.
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
                {
                    _lastDrag = CurrWorldLoc;
                }

                // This queues the single action from Pickup, Rotate or Unlock, or the last cell's
                // placement.
                if (orderedAction != null)
                {
                    GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(orderedAction);
                }
            }
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_TAP)
        {
            // Observers ignore right taps. For others, the order is: close a prompt, else cancel a
            // pending action, else pick up.
            if (GameInstance.IsObserver)
            {
                return;
            }

            LastClickWasRightClick = true;

            // just reject a prompt clear on top of other prompt clearing
            if (!ClearActionsPrompt())
            {
                if (GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null)
                {
                    // if there's a pending action, flush it first
                    GameInstance.PlayerActionQueueMgr.CancelPendingAction();
                }
                else
                {
                    // priority: terrain first, then collectables
                    TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                    if (to != null)
                    {
                        // only pick up collectables for the editor
                        if (GameInstance.Game.IsEditMode)
                        {
                            // In the editor, a collectable at the cell is picked up instead of the
                            // terrain object.
                            CollectableObject collectableObject = GameInstance.Game.World.GetCollectableObject(to.Loc);
                            if (collectableObject != null)
                            {
                                // pick up the collectable, and don't process the terrain object action
                                PlayerActionPickupCollectable action = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, to.Loc);
                                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                                to = null;
                                LastInvalidClickLoc = null;
                            }
                        }

                        if (to != null)
                        {
                            // pickup command - don't care about distance checks just now.
                            PlayerActionPickupResource act = new PlayerActionPickupResource(GameInstance.LocalPlayer, CurrWorldLoc);
                            // The pickup is queued directly. A failure of any kind marks the cell
                            // as invalid, without the permission check that
                            // CreatePickupResourceAction makes.
                            if (act.CanDoAction(GameInstance.Game))
                            {
                                _justPickedUp = true;
                                _pickupRotation = to.Rotation;
                                LastPickupTime = Time.time;
                                LastInvalidClickLoc = null;
                                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(act);
                            }
                            else
                            {
                                LastInvalidClickLoc = CurrWorldLoc;
                            }
                        }
                    }
                    else if (GameInstance.Game.IsEditMode)
                    {
                        // An empty cell in the editor can still yield a collectable pickup.
                        CollectableObject co = GameInstance.Game.World.GetCollectableObject(CurrWorldLoc);
                        if (co != null)
                        {
                            PlayerActionPickupCollectable action = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, CurrWorldLoc);
                            GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                            LastInvalidClickLoc = null;
                        }
                    }
                }
            }
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_DRAG)
        {
            if (GameInstance.IsObserver)
            {
                return;
            }

            // A right drag that closes a prompt does nothing else for that event.
            if (ClearActionsPrompt())
            {
                return;
            }

            // Right drags pick up once per new cell. Towers are never picked up this way, and a
            // pending action is cancelled instead of picking up.
            if (GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null)
            {
                // if there's a pending action, flush it first
                GameInstance.PlayerActionQueueMgr.CancelPendingAction();
            }
            else
            {
                // not a hold pickup command - used for collectables though
                if (!CurrWorldLoc.Equals(_lastDrag))
                {
                    _lastDrag = CurrWorldLoc;
                    TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(CurrWorldLoc);
                    // Towers are excluded, so sweeping a right drag across the map cannot pick
                    // them up.
                    if (to != null && !to.WODesc.Type.Equals("wotype_tower"))
                    {
                        PlayerAction pickupAction = null;
                        // only pick up collectables for the editor
                        if (GameInstance.Game.IsEditMode)
                        {
                            CollectableObject collectableObject = GameInstance.Game.World.GetCollectableObject(to.Loc);
                            if (collectableObject != null)
                            {
                                pickupAction = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, to.Loc);
                                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(pickupAction);
                                LastInvalidClickLoc = null;
                            }
                        }

                        if (pickupAction == null)
                        {
                            // pickup command - don't care about distance checks just now.
                            pickupAction = new PlayerActionPickupResource(GameInstance.LocalPlayer, CurrWorldLoc);
                            if (pickupAction.CanDoAction(GameInstance.Game))
                            {
                                _justPickedUp = true;
                                _pickupRotation = to.Rotation;
                                LastInvalidClickLoc = null;
                                LastPickupTime = Time.time;
                                GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(pickupAction);
                            }
                            else
                            {
                                LastInvalidClickLoc = CurrWorldLoc;
                            }
                        }
                    }
                    else if (GameInstance.Game.IsEditMode)
                    {
                        CollectableObject co = GameInstance.Game.World.GetCollectableObject(CurrWorldLoc);
                        if (co != null)
                        {
                            PlayerActionPickupCollectable action = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, CurrWorldLoc);
                            GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                            LastInvalidClickLoc = null;
                        }
                    }
                }
            }
        }
        // last action - register whenever we stop pressing for auto behaviors
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.RIGHT_PRESS)
        {
            // A new press starts a gesture, so the following drag acts even in the cell where the
            // previous drag ended.
            _lastDrag = null;
        }
    }

    // CreateRotateResourceAction
    //  Spawn a PlayerAction that will rotate a resource at a given loc, if possible.
    //  Returns null if unable or ineligible to make such an action.
    //  action not automatically added to the queue because pickups might need a followup.
    public PlayerAction CreateRotateResourceAction(WorldLoc resourceLoc)
    {
        // The new rotation is one step counter-clockwise, modulo 4: rotation 0 becomes 3 and
        // rotation 2 becomes 1. The action is returned unqueued, and null is returned when
        // CanDoAction rejects it. A rejected rotation marks the cell invalid only when editing
        // there is not permitted.
        TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(resourceLoc);
        PlayerAction ret = new PlayerActionRotateResource(GameInstance.LocalPlayer,
            resourceLoc,
            (to.Rotation - 1 + 4) % 4);

        if (ret.CanDoAction(GameInstance.Game))
        {
            LastRotationTime = Time.time;
            LastInvalidClickLoc = null;
        }
        else
        {
            ret = null;
            if (!GameInstance.Game.World.CreepGrid.CanEdit(GameInstance.LocalPlayer, resourceLoc, false))
            {
                LastInvalidClickLoc = resourceLoc;
            }
        }

        return ret;
    }

    // CreatePickupResourceAction
    //  Spawn a PlayerAction that will pickup a resource at a given loc, if possible.
    //  Returns null if unable or ineligible to make such an action.
    //  action not automatically added to the queue because pickups require a followup.
    public PlayerAction CreatePickupResourceAction(WorldLoc resourceLoc)
    {
        // In the editor a collectable is preferred. Otherwise a resource pickup is validated:
        // success sets the just-picked-up state and timestamp, and a failure returns null and
        // marks the cell invalid only if editing is not permitted. The caller queues the returned
        // action.
        PlayerAction ret = null;
        TerrainObject to = this.GameInstance.Game.World.GetTerrainObject(resourceLoc);
        if (to != null)
        {
            // only pick up collectables for the editor
            if (GameInstance.Game.IsEditMode)
            {
                CollectableObject collectableObject = GameInstance.Game.World.GetCollectableObject(to.Loc);
                if (collectableObject != null)
                {
                    ret = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, resourceLoc);
                    LastInvalidClickLoc = null;
                }
            }

            if (ret == null)
            {
                // pickup command - don't care about distance checks just now.
                ret = new PlayerActionPickupResource(GameInstance.LocalPlayer, resourceLoc);
                if (ret.CanDoAction(GameInstance.Game))
                {
                    _justPickedUp = true;
                    _pickupRotation = to.Rotation;
                    LastInvalidClickLoc = null;
                    LastPickupTime = Time.time;
                }
                else
                {
                    ret = null;
                    if (!GameInstance.Game.World.CreepGrid.CanEdit(GameInstance.LocalPlayer, resourceLoc, false))
                    {
                        LastInvalidClickLoc = resourceLoc;
                    }
                }
            }
        }
        else if (GameInstance.Game.IsEditMode)
        {
            CollectableObject co = GameInstance.Game.World.GetCollectableObject(resourceLoc);
            if (co != null)
            {
                ret = new PlayerActionPickupCollectable(GameInstance.LocalPlayer, resourceLoc);
                LastInvalidClickLoc = null;
            }
        }

        return ret;
    }

    // MoveResource
    //  Move a given resource from one cell to another.
    public void MoveResource(WorldLoc resourceLoc)
    {
        // Picking up in play mode also selects the same resource in the panel and records the
        // object's metadata, so the next placement can paste it. The pickup is validated first,
        // then the selection changes, then the metadata is recorded with the panel's count, and
        // only then is the action queued.
        if (GameInstance.Game.IsEditMode)
        {
            return;
        }

        TerrainObject toPickup = this.GameInstance.Game.World.GetTerrainObject(resourceLoc);
        if (toPickup == null)
        {
            return;
        }

        PlayerAction pickupAction = CreatePickupResourceAction(resourceLoc);
        if (pickupAction != null)
        {
            SetSelectedResourceButton(toPickup.WODesc);
            SetLastPickupMetadata(toPickup);
            GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(pickupAction);
        }
    }

    /// <summary>
    /// Returns the stored metadata only while the panel exists and its SelectedResourceCount equals
    /// the count stored at pickup; otherwise returns null, and callers fall back to a rotation-only
    /// metadata.
    /// </summary>
    public WorldObjectMetadata GetPlacementMetadata()
    {
        if (ResourcesPanel == null || _lastPickupMetadata == null || _lastPickupMetadata._metadata == null ||
           _lastPickupMetadata._selectedResourceCountOnPickup != ResourcesPanel.SelectedResourceCount)
        {
            return null;
        }

        return _lastPickupMetadata._metadata;
    }

    private void ClearLastPickupMetadata()
    {
        _lastPickupMetadata = null;
    }

    private void SetLastPickupMetadata(TerrainObject to)
    {
        // Any previous metadata is dropped even when to is null.
        _lastPickupMetadata = null;
        if (to == null)
        {
            return;
        }

        _lastPickupMetadata = new LastPickupMetadata()
            {
                _metadata = to.GetMetadata(),
                _selectedResourceCountOnPickup = ResourcesPanel != null ? ResourcesPanel.SelectedResourceCount : 0
            };
    }

    /// <summary>
    /// The take, recover and clear callbacks each validate their snapshot action before queueing it
    /// and show an error popup when it cannot run.
    /// </summary>
    private void TakeSnapshotCallback()
    {
        PlayerActionSnapshot takeSnapshotAction = new PlayerActionSnapshot(GameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Take);
        if (takeSnapshotAction.CanDoAction(GameInstance.Game))
        {
            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(takeSnapshotAction);
        }
        else
        {
            PopupManager.ShowMessageBox("Error", "Unable to take snapshot at this time.", null, PopupPriority.High, "ok");
        }
    }

    private void RecoverSnapshotCallback()
    {
        PlayerActionSnapshot recoverSnapshotAction = new PlayerActionSnapshot(GameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Recover);
        if (recoverSnapshotAction.CanDoAction(GameInstance.Game))
        {
            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(recoverSnapshotAction);
        }
        else
        {
            PopupManager.ShowMessageBox("Error", "Unable to recover snapshot at this time.", null, PopupPriority.High, "ok");
        }
    }

    private void ClearSnapshotCallback()
    {
        PlayerActionSnapshot clearSnapshotAction = new PlayerActionSnapshot(GameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Clear);
        if (clearSnapshotAction.CanDoAction(GameInstance.Game))
        {
            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(clearSnapshotAction);
        }
        else
        {
            PopupManager.ShowMessageBox("Error", "Unable to clear snapshot at this time.", null, PopupPriority.High, "ok");
        }
    }

    #endregion
}
