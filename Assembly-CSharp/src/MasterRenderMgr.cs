/*
 * Drives the local player's cursor feedback: the helper arrow, the placement helpers under the
 * cursor and a ghost world object that previews placement. It also drives the pickup crane, the
 * god-ray and landing-zone frames and a gold cost label. UpdateCursorPosition additionally fades
 * large terrain objects near the cursor after it settles on a new cell. The ghost is created
 * through the game's WorldObjectsMgr and owned here until KillCurrentGhost destroys both its
 * GameObject and its world object. Switching GhostMode or ghost key always kills the previous
 * ghost first.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;
using LanleVo.Simulation;
using Object = UnityEngine.Object;

public class MasterRenderMgr : MonoBehaviour {
    [UsedImplicitly]
    public GameInstance GameInstance;

    [UsedImplicitly]
    public CameraController CameraController;

    [UsedImplicitly]
    public TerrainRenderMgr TerrainRenderMgr;

    [UsedImplicitly]
    public GameObject PlacementHelpers;
    [UsedImplicitly]
    public PackedSprite GodRay;
    [UsedImplicitly]
    public PackedSprite LandingZone;
    [UsedImplicitly]
    public PackedSprite DefaultCursor;

    [UsedImplicitly]
    public PackedSprite PickupCrane;
    [UsedImplicitly]
    public BTButton CostButton;

    [UsedImplicitly]
    public PackedSprite HelperArrow;

    [UsedImplicitly]
    public GameObject HelperArrowPlacement;

    [UsedImplicitly]
    public float GodRayFadeInTime = 0.15f;

    public GameObject MoteParent;

    public WorldLoc HelperArrowLoc { get; private set; }
    public bool IsRenderingNight { get; set; }

    /// <summary>
    /// The arrow does not move if the location is unchanged. Otherwise the arrow is snapped to the
    /// centre of the truncated cell (3.7 becomes 3.5) and wrapped into world bounds when a game
    /// exists.
    /// </summary>
    public void SetHelperArrow(WorldLoc loc) {
        Assert.Test(loc != null, "loc != null");
        if (loc.Equals(HelperArrowLoc)) {
            return;
        }

        // The stored value is a clone, so later changes to the caller's object do not count as
        // "unchanged".
        HelperArrowLoc = loc.Clone();
        var newLoc = loc.Clone();
        newLoc.X = (int)newLoc.X + 0.5f;
        newLoc.Y = (int)newLoc.Y + 0.5f;
        if (GameInstance != null && GameInstance.Game != null) {
            newLoc.Normalize(GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);
        }

        HelperArrowPlacement.transform.position = CameraController.WorldToGlobalScreen(newLoc, 0);
        HelperArrow.Hide(false);
    }

    public void ClearHelperArrow() {
        // Clearing the stored location lets the next SetHelperArrow reposition the arrow even at
        // the old spot.
        HelperArrowLoc = null;
        HelperArrow.Hide(true);
    }

    public enum GhostMode {
        None,
        Place,
        Pickup
    }

    /// <summary>
    /// Records which kind of ghost was last shown. A change of mode kills the existing ghost.
    /// </summary>
    private GhostMode _ghostMode;

    /// <summary>
    /// The preview object, and the WODesc key it was created from. The key is null when no ghost is
    /// shown.
    /// </summary>
    private WorldObject _currPlacementGhost;
    private string _currPlacementGhostKey;

    /// <summary>
    /// Carried across calls. It comes from metadata when that gives a rotation other than -1, or
    /// otherwise from the terrain object's best rotation.
    /// </summary>
    public int GhostRotation { get; private set; }

    /// <summary>
    /// MaxValue marks "no delay running". _lastAdjustedLoc is the cursor cell whose nearby terrain
    /// object is currently faded.
    /// </summary>
    private DateTime _delayTimeStart = DateTime.MaxValue;
    private WorldLoc _lastAdjustedLoc;


    public void Start() {
        CostButton.Hide(true);
        PickupCrane.Hide(true);
        HelperArrow.Hide(true);

        IsRenderingNight = false;
    }

    /// <summary>
    /// With a ghost, the snapping rule comes from the ghost's WODesc; without one, the location
    /// snaps to the cell centre and wraps. The fade logic then applies in both cases.
    /// </summary>
    public void UpdateCursorPosition(WorldLoc loc) {
        if (loc == null) {
            return;
        }

        var game = GameInstance.Game;
        Assert.Test(game != null);
        var newLoc = loc.Clone();
        if (_currPlacementGhostKey != null) {
            var wodesc = GameInstance.Game.Config.WODescMgr.GetWODesc(_currPlacementGhostKey, GameInstance.LocalPlayer.PlayerIndex);
            newLoc = wodesc.GetPlacementLocation(newLoc, GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);
            PlacementHelpers.transform.position = CameraController.WorldToGlobalScreen(newLoc, 0);
        }
        else {
            newLoc.X = (int) newLoc.X + 0.5f;
            newLoc.Y = (int) newLoc.Y + 0.5f;
            newLoc.Normalize(game.World.XSize, game.World.YSize);
            PlacementHelpers.transform.position = CameraController.WorldToGlobalScreen(newLoc, 0);
        }

        // fade the terrain object
        var doesFadeMatter = newLoc.IsSameCell(_lastAdjustedLoc) == false;
        if (doesFadeMatter == false) {
            _delayTimeStart = DateTime.MaxValue;
            return;
        }


        // The first call on a new cell only starts the delay. The delay keeps counting while the
        // cursor moves between other new cells.
        if (_delayTimeStart > DateTime.UtcNow) {
            // delay time hasnt been set, set it!
            _delayTimeStart = DateTime.UtcNow;
            return;
        }

        if (_delayTimeStart.AddMilliseconds(250) >= DateTime.UtcNow) {
            // delay threshold hasnt been crossed
            return;
        }

        // update the to transform
        var to = Globals.GameInstance.Game.World.TerrainObjectGrid.GetTerrainObject(newLoc.X - 1, newLoc.Y - 1);
        if (_lastAdjustedLoc != null) {
            // update the old transform
            var otherTo = Globals.GameInstance.Game.World.TerrainObjectGrid.GetTerrainObject(_lastAdjustedLoc.X - 1, _lastAdjustedLoc.Y - 1);
            // The previously faded object is restored before the new one fades, so at most one
            // object stays faded.
            AttemptToFade(otherTo, _lastAdjustedLoc, false);
        }
        _lastAdjustedLoc = newLoc;
        AttemptToFade(to, newLoc, true);
    }

    /// <summary>
    /// Does nothing for a null object or when the same object also occupies the cursor cell itself.
    /// Footprints with XS+YS of 2 (1x1) are skipped, while 2x1 (3) and larger fade. ForceUpdate
    /// applies the change immediately.
    /// </summary>
    private void AttemptToFade(TerrainObject to, WorldLoc mouseLoc, bool fade) {
        if (to != null) {
            var objAtLoc = Globals.GameInstance.Game.World.TerrainObjectGrid.GetTerrainObject(mouseLoc.X, mouseLoc.Y);
            if (objAtLoc == to) {
                return;
            }
            if (to.WODesc.XS + to.WODesc.YS > 2) { // mini props dont count.
                var toColor = to.GameObject.GetComponent<WOPrefabColor>();
                if (toColor != null) {
                    toColor.FadeForVisibility = fade;
                    toColor.ForceUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Compares truncated cell coordinates, so any point inside the ghost's cell matches.
    /// </summary>
    public bool HasGhostAtLoc(WorldLoc loc) {
        if (_currPlacementGhost == null) {
            return false;
        }

        if (_currPlacementGhost.Loc == null) {
            return false;
        }

        if ((int)loc.X != (int)_currPlacementGhost.Loc.X) {
            return false;
        }

        if ((int)loc.Y != (int)_currPlacementGhost.Loc.Y) {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// The Unity object is destroyed and its reference cleared before the world object's own
    /// Destroy runs. Every overlay is reset and the default cursor shown even when no ghost exists.
    /// </summary>
    public void KillCurrentGhost(Game game) {
        if (_currPlacementGhost != null) {
            if (_currPlacementGhost.GameObject != null) {
                UnityEngine.Object.Destroy(_currPlacementGhost.GameObject);
                _currPlacementGhost.ClearGameObject();
            }
            _currPlacementGhost.Destroy(game);
            _currPlacementGhost = null;
        }
        _currPlacementGhostKey = null;
        GodRay.StopAnim();
        LandingZone.StopAnim();
        CostButton.Hide(true);
        PickupCrane.Hide(true);
        TerrainRenderMgr.UnsetGhostCreep();
        DefaultCursor.Hide(false);
    }

    /// <summary>
    /// Order matters: the rotation is taken from metadata, then a mode or key change kills the old
    /// ghost. A null key then returns with nothing shown, otherwise a missing ghost is created and
    /// finally positioned. A null loc also kills the ghost.
    /// </summary>
    public void SetGhostObjectForPlacement(string key, WorldObjectMetadata metadata, WorldLoc loc, bool fromGround) {
        if (metadata != null) {
            if (metadata.Rotation != -1) {
                GhostRotation = metadata.Rotation;
            }
        }

        var game = GameInstance.Game;
        Assert.Test(game != null);

        if (_ghostMode != GhostMode.Place) {
            _ghostMode = GhostMode.Place;
            KillCurrentGhost(game);
        }

        if (key != _currPlacementGhostKey) {
            KillCurrentGhost(game);
        }

        if (key == null) {
            return;
        }

        
                    
        if (_currPlacementGhost == null) {
            // Mk ghost object!
            _currPlacementGhost = game.WorldObjectsMgr.CreateWorldObject(
                                    game.World,
                                    game.Config,
                                    key,
                                    metadata,
                                    Globals.GameInstance.LocalPlayer.PlayerIndex,
                                    -1,
                                    0,
                                    true,
                                    false,
                                    false, false);
       

            // The key is recorded even when creation returned null, so the same key does not
            // trigger a kill on the next call.
            _currPlacementGhostKey = key;
            if (_currPlacementGhost != null) {
                Assert.Test(_currPlacementGhost.GameObject != null);

                _currPlacementGhostKey = key;
                // Creation succeeded at this point, so the name is extended to tell the preview
                // apart in the scene hierarchy.
                _currPlacementGhost.GameObject.name = _currPlacementGhost.GameObject.name + " (Ghost)";
                if (_currPlacementGhost.GameObject.GetComponent<WOPrefabPlacement>() != null) {
                    _currPlacementGhost.GameObject.GetComponent<WOPrefabPlacement>().DoGhostRoutine(
                            _currPlacementGhost.GameObject.GetComponent<WOPrefabColor>(), fromGround);
                }
                // The shadow child is removed so the preview shows no shadow.
                Transform shadow = _currPlacementGhost.GameObject.transform.FindChild("shadow");
                if (shadow != null) {
                    Object.Destroy(shadow.gameObject);
                }
            }
        }

        // Update ghost object
        if (_currPlacementGhost != null && _currPlacementGhost.GameObject != null) {
            if (loc == null) {
                KillCurrentGhost(game);
            }
            else {
                DefaultCursor.Hide(true);
                // Only terrain objects get rotation, resource and placeability checks, creep and
                // the god ray. Any other ghost keeps isPlaceable and hasResource true.
                var to = _currPlacementGhost as TerrainObject;
                _currPlacementGhost.SetLoc(game.World, loc);

                if (to != null) {
                    // set the rotation if the game instance is not in "drag mode"
                    if (Globals.GameInstance.GameInputMgr.GetPlacementMetadata() == null) {
                        GhostRotation = to.GetBestRotation(game, loc, GhostRotation);
                        to.SetRotation(game.World, GhostRotation);
                    }
                }

                var wo = _currPlacementGhost.WODescPackage.GetWODesc(Globals.GameInstance.LocalPlayer.PlayerIndex);
                if (wo != null) {
                    var isPlaceable = true;
                    var hasResource = true;

                    var localPlayer = Globals.GameInstance.LocalPlayer;
                    if (to != null) {
                        hasResource = localPlayer.HasResourceToPlace(game, wo.Key);
                        isPlaceable = localPlayer.CanPlaceResource(game, loc, wo.Key, true, false, (woKey) => {});
                        // A positive creep radius previews that radius. The "wotype_catandcatcher"
                        // type uses a fixed radius of 11 with the last flag set. Anything else
                        // clears the creep preview.
                        if (to.CreepRadius > 0) {
                            TerrainRenderMgr.SetGhostCreep((int) loc.X, (int) loc.Y, to.CreepRadius, isPlaceable, false);
                        }
                        else if (wo.Type == "wotype_catandcatcher") {
                            TerrainRenderMgr.SetGhostCreep((int) loc.X, (int) loc.Y, 11, isPlaceable, true);
                        }
                        else {
                            TerrainRenderMgr.UnsetGhostCreep();
                        }

                        if (hasResource) {
                            // The frame index follows footprint width: XS 1 gives frame 0, XS 3
                            // gives frame 2.
                            GodRay.SetFrame("default", wo.XS - 1);
                        }
                        else {
                            GodRay.StopAnim();
                        }
                    }


                    LandingZone.SetFrame(isPlaceable ? "placeable" : "unplaceable", wo.XS - 1);
                    if (GameInstance.Game.EditorGameOverrides == null ||
                        GameInstance.Game.EditorGameOverrides.ShowGold) {
                        // The label shows only for player-placeable terrain objects outside edit
                        // mode. Its text is the modified gold cost with group separators, drawn
                        // black when affordable and placeable and red otherwise.
                        if (wo.IsPlaceableByPlayer && !game.IsEditMode && to != null) {
                            var cs = localPlayer.GetCurrentResourceCost(wo, true);
                            var costText = CostButton.transform.Find("cost_text").GetComponent<SpriteText>();
                            costText.Text = "-" + string.Format("{0:N0}", cs.GetGoldModified(localPlayer.PlayerIndex));
                            costText.SetColor(localPlayer.CurrencySetPlayer.HasSufficient(cs, localPlayer.PlayerIndex) &&
                                          isPlaceable
                                              ? new Color(0, 0, 0)
                                              : new Color(1, 0, 0));
                            // The button width is 35 plus the text width, and the button is
                            // shifted left by half of it. Example: text 45 wide gives width 80 at
                            // x = -40.
                            var ww = 35f + costText.GetWidth(costText.Text);
                            var half = ww/2f;
                            CostButton.SetSizeOnScreen(30f, ww);
                            var p = CostButton.transform.localPosition;
                            p.x = -half;
                            CostButton.transform.localPosition = p;
                            CostButton.Hide(false);
                        }
                    }

                    // The ghost is hidden entirely when the player lacks the resources, but the
                    // landing zone and label still update.
                    _currPlacementGhost.GameObject.SetActive(hasResource);
                }
            }
        }
    }

    /// <summary>
    /// The crane opens only over a terrain object that can be destroyed, belongs to the local
    /// player and is neither locked nor a tutorial object. In that case the location snaps to the
    /// object's own location. PlayAnim followed by PauseAnim holds the crane on a still frame.
    /// </summary>
    public void SetGhostObjectForPickup(WorldLoc loc) {
        var game = GameInstance.Game;
        Assert.Test(game != null);

        if (_ghostMode != GhostMode.Pickup) {
            _ghostMode = GhostMode.Pickup;
            KillCurrentGhost(game);
        }

        var to = game.World.GetTerrainObject(loc);

        var newLoc = loc.Clone();
        newLoc.X = (int)newLoc.X + 0.5f;
        newLoc.Y = (int)newLoc.Y + 0.5f;
        newLoc.Normalize(game.World.XSize, game.World.YSize);
        
        var good = false;
        WODesc wo = null;
        if (to != null) {
            wo = to.WODesc;
            if (wo.CanDestroy &&
                to.PlayerIndex == GameInstance.LocalPlayer.PlayerIndex &&
                to.Locked == false &&
                to.IsTutorialObject == false) {
                good = true;
                newLoc = to.Loc.Clone();
            }
        }

        
        PickupCrane.Hide(false);
        CostButton.Hide(true);
        if (!good) {
            PickupCrane.PlayAnim("Closed");
            PickupCrane.PauseAnim();
            // Frames fall back to index 0 when no object is under the cursor.
            GodRay.SetFrame("default", wo == null ? 0 : wo.XS - 1);
            LandingZone.SetFrame("unplaceable", wo == null ? 0 : wo.XS - 1);
        }
        else {
            PickupCrane.PlayAnim("Open");
            PickupCrane.PauseAnim();
            GodRay.SetFrame("default", wo == null ? 0 : wo.XS - 1);
            LandingZone.SetFrame("placeable", wo == null ? 0 : wo.XS - 1);
            if (GameInstance.Game.EditorGameOverrides == null ||
                GameInstance.Game.EditorGameOverrides.ShowGold) {
                if (wo != null && wo.IsPlaceableByPlayer) {
                    var cs = GameInstance.LocalPlayer.GetCurrentResourceCost(wo, false);
                    var costText = CostButton.transform.Find("cost_text").GetComponent<SpriteText>();
                    // A pickup shows a "+" refund, using the cost call with false, always in
                    // black.
                    costText.Text = "+" +
                                    string.Format("{0:N0}",
                                                  cs.GetGoldModified(
                                                          GameInstance.LocalPlayer.PlayerIndex));
                    costText.SetColor(new Color(0, 0, 0));
                    var ww = 35f + costText.GetWidth(costText.Text);
                    var half = ww/2f;
                    CostButton.SetSizeOnScreen(30f, ww);
                    var p = CostButton.transform.localPosition;
                    p.x = -half;
                    CostButton.transform.localPosition = p;
                    CostButton.Hide(false);
                }
            }
        }
    }
}
