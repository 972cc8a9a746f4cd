/*
 * Moves the world camera over an isometric map that wraps at its edges, and keeps the view
 * centered in the part of the screen that UI panels leave uncovered. Panels register per-side
 * pixel offsets; Update folds them lazily into CenteringRect and CenteringOffset, which focus
 * moves then respect. Each position change goes through SetPositionInternal, which rounds to whole
 * pixels and calls ArrangeCameras; that wraps the view back onto the map and repositions the world
 * camera layers when the view crosses into another quadrant. Pans and velocity glides run as
 * coroutines, and starting one stops any that is running.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class CameraController : MonoBehaviour {

    // This number is a width of a cell at zoom factor 1 with no stretching currently
    public const float CellRenderWidth = 64f;
    [UsedImplicitly]
    public GameInstance GameInstance;
    [UsedImplicitly]
    public GameAudioMgr GameAudioMgr;
    [UsedImplicitly]
    public Transform ParentForCameras;
    [UsedImplicitly]
    public LayerMask GameUILayerMask;
    [UsedImplicitly]
    public List<WorldCameraLayer> WorldCameraLayers = new List<WorldCameraLayer>();
    [UsedImplicitly]
    public float Damping = 0.95f;
    /// <summary>
    /// Each side keeps one offset per requestor, so several panels can claim a side at once;
    /// UpdateCenteringRect uses the largest value on each side.
    /// </summary>
    readonly Dictionary<object, int> _leftOffsetRequests = new Dictionary<object, int>();
    readonly Dictionary<object, int> _rightOffsetRequests = new Dictionary<object, int>();
    readonly Dictionary<object, int> _topOffsetRequests = new Dictionary<object, int>();
    readonly Dictionary<object, int> _bottomOffsetRequests = new Dictionary<object, int>();
    /// <summary>
    /// -1 means the cameras have not been arranged yet; Update keeps calling ArrangeCameras until a
    /// quadrant is stored here.
    /// </summary>
    int _lastQuadrant = -1;
    /// <summary>
    /// Dirty flag, so the offset dictionaries are only rescanned on the frame after a change.
    /// </summary>
    bool _needsCenteringUpdate;
    UIManager _uiManager;

    /// <summary>
    /// Set in Awake from the first camera of a layer flagged as main; if several layers are
    /// flagged, the last one wins.
    /// </summary>
    public Camera MainCamera { get; private set; }

    public void AddLeftOffset(object requestor, int offset) {
        // Re-sending the same value for the same requestor is a no-op and does not mark the
        // centering data dirty.
        if (_leftOffsetRequests.ContainsKey(requestor) && _leftOffsetRequests[requestor]==offset) return;
        _leftOffsetRequests[requestor] = offset;
        _needsCenteringUpdate = true;
    }
    public void AddRightOffset(object requestor, int offset) {
        if (_rightOffsetRequests.ContainsKey(requestor) && _rightOffsetRequests[requestor] == offset) return;
        _rightOffsetRequests[requestor] = offset;
        _needsCenteringUpdate = true;
    }
    public void AddTopOffset(object requestor, int offset) {
        if (_topOffsetRequests.ContainsKey(requestor) && _topOffsetRequests[requestor] == offset) return;
        _topOffsetRequests[requestor] = offset;
        _needsCenteringUpdate = true;
    }
    public void AddBottomOffset(object requestor, int offset) {
        if (_bottomOffsetRequests.ContainsKey(requestor) && _bottomOffsetRequests[requestor] == offset) return;
        _bottomOffsetRequests[requestor] = offset;
        _needsCenteringUpdate = true;
    }

    /// <summary>
    /// Clears every side for one requestor; sides it never set are skipped without marking anything
    /// dirty.
    /// </summary>
    public void RemoveOffsets(object requestor) {
        RemoveLeftOffset(requestor);
        RemoveRightOffset(requestor);
        RemoveTopOffset(requestor);
        RemoveBottomOffset(requestor);
    }
    public void RemoveLeftOffset(object requestor) {
        if (!_leftOffsetRequests.ContainsKey(requestor)) return;
        _leftOffsetRequests.Remove(requestor);
        _needsCenteringUpdate = true;
    }
    public void RemoveRightOffset(object requestor) {
        if (!_rightOffsetRequests.ContainsKey(requestor)) return;
        _rightOffsetRequests.Remove(requestor);
        _needsCenteringUpdate = true;
    }
    public void RemoveTopOffset(object requestor) {
        if (!_topOffsetRequests.ContainsKey(requestor)) return;
        _topOffsetRequests.Remove(requestor);
        _needsCenteringUpdate = true;
    }
    public void RemoveBottomOffset(object requestor) {
        if (!_bottomOffsetRequests.ContainsKey(requestor)) return;
        _bottomOffsetRequests.Remove(requestor);
        _needsCenteringUpdate = true;
    }

    /// <summary>
    /// The rectangle of screen space that things should be centered in, not counting 6 pixel padding.
    /// </summary>
    public Rect CenteringRect { get; private set; }
    /// <summary>
    /// The amount to offset centering by in order to keep things centered in the visible region.
    /// </summary>
    public Vector3 CenteringOffset { get; private set; }

    void UpdateCenteringRect() {
        // Runs from Update each frame, but only does work after an offset was added, changed or
        // removed.
        if (!_needsCenteringUpdate) return;

        int left = 0, right = 0, top = 0, bottom = 0;
        foreach (var pair in _leftOffsetRequests) {
            if (pair.Value > left) {
                left = pair.Value;
            }
        }
        foreach (var pair in _rightOffsetRequests) {
            if (pair.Value > right) {
                right = pair.Value;
            }
        }
        foreach (var pair in _topOffsetRequests) {
            if (pair.Value > top) {
                top = pair.Value;
            }
        }
        foreach (var pair in _bottomOffsetRequests) {
            if (pair.Value > bottom) {
                bottom = pair.Value;
            }
        }
        
        // Example: Screen.width 1920, left 200, right 0 gives xMin 206 and xMax 1914 after the
        // padding.
        CenteringRect = new Rect {
            xMin = 0 + left + 6,
            xMax = Screen.width - right - 6,
            yMin = 0 + top + 6,
            yMax = Screen.height - bottom - 6
        };
        // Half the imbalance between opposite sides, cast to int so it truncates toward zero; left
        // 200 and right 0 give x = 100, top 50 and bottom 0 give y = -25, the sign flipped because
        // screen y grows the other way.
        CenteringOffset = new Vector3((int)((left - right) / 2f), (int)(-((top - bottom) / 2f)), 0);
        _needsCenteringUpdate = false;
    }

    /// <summary>
    /// If the camera input is locked, no outside thing can move it. Defaults to false. 
    /// </summary>
    public bool CameraInputLocked { get; private set; }
    /// <summary>
    /// The current velocity of the camera, based on PathMove and FocusMove. (Dragging doesn't count)
    /// </summary>
    public Vector3 ObservedVelocity { get; private set; }

    /// <summary>
    ///     Any moves from FocusMove and PathMove will not be allowed and StopMovement will not block. Dragging will work, though.
    /// </summary>
    public void LockCameraInput() {
        CameraInputLocked = true;
    }

    /// <summary>
    ///     Removed input lock as set by LockCameraInput.
    /// </summary>
    public void UnlockCameraInput() {
        CameraInputLocked = false;
    }

    [UsedImplicitly]
    public void Awake() {
        // If a UIManager-tagged object exists but has no UIManager component, Awake returns early:
        // no cameras are built and the audio listener is not enabled. If no tagged object exists,
        // layers are built with a null UI manager.
        _lastQuadrant = -1;
        // Find the UI manager if we have one
        GameObject uiManagerObj = GameObject.FindGameObjectWithTag("UIManager");
        if (uiManagerObj != null) {
            _uiManager = uiManagerObj.GetComponent<UIManager>();
            if (_uiManager == null) return;
        }
        
        foreach(var layer in WorldCameraLayers) {
            layer.BuildCameras(ParentForCameras, _uiManager, GameUILayerMask);
            if (layer.IsMainCamera) {
                MainCamera = layer.GetCamera(0);
            }
        }
        GameAudioMgr.SetListenerActive(true);
    }

    [UsedImplicitly]
    public void OnDisable() {
        // Removes the cameras the UI manager gained from this layout, keeping only the one at
        // index 0.
        if (_uiManager != null) {
            // Get rid of all the cameras we made as part of the current layout
            while(_uiManager.uiCameras.Length > 1) { // don't remove the first camera - that's the UI manager we're using
                _uiManager.RemoveCamera(1);
            }
        }
    }

    [UsedImplicitly]
    public void Update() {
        UpdateCenteringRect();
        // ArrangeCameras returns early while the world size is 0, so this retries every frame
        // until the world exists.
        if (_lastQuadrant == -1) {
            ArrangeCameras();
        }
    }

    /// <summary>
    /// Ignored while input is locked; unlike FocusOnWorldLoc, it neither stops a running coroutine
    /// nor eases.
    /// </summary>
    public void SetPosition(Vector3 pos) {
        if (CameraInputLocked) return;
        SetPositionInternal(pos);
    }

    /// <summary>
    /// Pans, over half a second, just far enough that a world UI element's center lies inside
    /// CenteringRect shrunk by half the element's size on each side; it does nothing when it
    /// already fits.
    /// </summary>
    public void EnsureWorldUIGameObjectInCenteringRect(LayoutInfo layoutInfo) {
        // See where the world UI object's center is, and see if it is within the centering rect
        // Center size/2, center size/2 and shrink the centering rect by the width/height of the
        // layoutinfo
        Vector2 wuiWorld = GlobalScreenToWorld(layoutInfo.transform.position);
        Vector2 cameraWorld = GlobalScreenToWorld(transform.position);
        WorldLoc wuiLoc = new WorldLoc(wuiWorld.x, wuiWorld.y);
        WorldLoc cameraLoc = new WorldLoc(cameraWorld.x, cameraWorld.y);
        // Diff takes the world's size, so the distance is measured around the map's wrap rather
        // than straight across.
        WorldLoc diff = wuiLoc.Diff(cameraLoc, GameInstance.Game.World);
        Vector3 wuiScreenPos = WorldToGlobalScreen(diff);
        wuiScreenPos.y *= -1; // Done here because the camera's SetPosition already does this

        // Moves the centering rect into coordinates whose origin is the screen center, to match
        // the camera-relative position of the element.
        Rect reduced = new Rect(CenteringRect.xMin - Screen.width/2f, CenteringRect.yMin - Screen.height/2f, CenteringRect.width, CenteringRect.height);
        Rect region = new Rect(
            reduced.xMin + layoutInfo.Width/2f,
            reduced.yMin + layoutInfo.Height / 2f,
            reduced.width - layoutInfo.Width,
            reduced.height - layoutInfo.Height
            );

        float xDelta = 0;
        float yDelta = 0;
        // Delta is the overshoot past the nearest edge; e.g. x = -500 with region.xMin = -400
        // gives xDelta = -100, moving the camera 100 pixels left.
        if (wuiScreenPos.x < region.xMin) {
            xDelta = wuiScreenPos.x - region.xMin;
        }
        else if (wuiScreenPos.x > region.xMax) {
            xDelta = wuiScreenPos.x - region.xMax;
        }

        if (wuiScreenPos.y < region.yMin) {
            yDelta = wuiScreenPos.y - region.yMin;
        } else if (wuiScreenPos.y > region.yMax) {
            yDelta = wuiScreenPos.y - region.yMax;
        }
        yDelta *= -1;

        if (xDelta != 0 || yDelta != 0) {
            var newpos = new Vector3((int)(transform.position.x + xDelta), (int)(transform.position.y + yDelta), transform.position.z);
            var desc = new PanToDesc { Position = newpos, Time = 0.5f };
            StopAllCoroutines();
            StartCoroutine(SmoothMoveToPosition(desc, () => { }));
        }

        print(wuiScreenPos);
        print("XDelta " + xDelta);
        print("YDelta " + yDelta);
        print(region);
    }

    void SetPositionInternal(Vector3 pos) {
        // Whole-pixel positions keep the sprites from landing on fractional pixels.
        transform.position = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        ArrangeCameras();
    }

    void ArrangeCameras() {
        int w = GameInstance.Game.World.XSize;
        int h = GameInstance.Game.World.YSize;
        if (w == 0 || h == 0) return;
        // Figure out where the center of the viewing area is in world coordinates, as well as for the world off-broders.
        Vector2 screenCenter = ScreenToWorld(new Vector3(Screen.width / 2f, Screen.height / 2f));
        Vector2 screenCenterOffBorders = screenCenter;
        // Wraps the view center into [0, w) x [0, h) so the camera never drifts off the map; the
        // camera jumps to the matching position on the map.
        screenCenterOffBorders.x = Mod(screenCenterOffBorders.x, w);
        screenCenterOffBorders.y = Mod(screenCenterOffBorders.y, h);
        if (!screenCenterOffBorders.Equals(screenCenter)) {
            // This adjusts the camera position to be in the middle of the screen off borders around the map.
            Vector3 newPosition = WorldToGlobalScreen((Vector3)screenCenterOffBorders);
            transform.position = new Vector3(newPosition.x, newPosition.y, transform.localPosition.z);
            screenCenter = screenCenterOffBorders;
        }
        // Figure out which quadrant the camera is centered over
        int quadrant;
        // w / 2 and h / 2 are integer divisions, so an odd size of 65 splits at 32.
        if (screenCenter.x < w / 2) {
            quadrant = screenCenter.y < h/2 ? 0 : 1;
        } else {
            quadrant = screenCenter.y > h/2 ? 2 : 3;
        }
        // Layers are only repositioned when the quadrant changes, not on every move.
        if (quadrant == _lastQuadrant) return;
        _lastQuadrant = quadrant;
        int precedence = 0;
        foreach(var layer in WorldCameraLayers) {
            layer.PositionForQuadrant(_lastQuadrant, precedence, w, h);
            // Each layer is given its own block of 4 precedence values.
            precedence += 4;
        }
    }

    /// <summary>
    /// Eases from the current position to the target over panToDesc.Time seconds. SmoothStep clamps
    /// t, so the last step lands exactly on the target even when t overshoots 1.
    /// </summary>
    IEnumerator SmoothMoveToPosition(PanToDesc panToDesc, System.Action completed) {
        var startpos = transform.position;
        var endpos = panToDesc.Position;
        var seconds = panToDesc.Time;
        var t = 0f;
        var lastpos = startpos;
        while (t <= 1.0) {
            t += Time.deltaTime / seconds;
            // Nesting SmoothStep twice gives a slower start and end than a single SmoothStep.
            var newpos = Vector3.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)));
            SetPositionInternal(newpos);
            ObservedVelocity = (newpos - lastpos) / Time.deltaTime;
            lastpos = newpos;
            yield return null;
        }
        ObservedVelocity = new Vector3(0, 0, 0);
        // When a callback is given, the input lock taken by FocusOnWorldLoc is released before the
        // callback runs, so the callback can move the camera again.
        if (completed != null) {
            CameraInputLocked = false;
            completed();
        }
    }

    IEnumerator SetVelocityInternal(Vector3 velocity) {
        var position = transform.position;
        // The glide stops once speed is at most 0.02 units per second.
        while (velocity.sqrMagnitude > 0.0004f) {
            position = position + velocity * Time.deltaTime;
            SetPositionInternal(position);
            // Damping raised to the frame time makes the decay independent of frame rate: with
            // 0.95, velocity drops to 95% after one second however many frames it took.
            var damping = Mathf.Pow(Damping, Time.deltaTime);
            velocity.Scale(new Vector3(damping, damping, damping));
            ObservedVelocity = velocity;
            yield return null;
        }
        ObservedVelocity = new Vector3(0, 0, 0);
    }

    public void FocusOnWorldObject(WorldObject wo, bool ease) {
        FocusOnWorldObject(wo, new WorldLoc(0, 0), ease);
    }

    /// <summary>
    /// A dynamic object is focused at its current connector's location and a terrain object at its
    /// own location; any other object, or a dynamic object with no connector, leaves the camera
    /// where it is. The location is cloned so adding the offset does not move the object's own
    /// location.
    /// </summary>
    public void FocusOnWorldObject(WorldObject wo, WorldLoc locOffset, bool ease) {
        if (CameraInputLocked) return;
        WorldLoc loc = null;
        var dynamicObject = (wo as DynamicObject);
        if (dynamicObject != null) {
            if (dynamicObject.CurrConnector != null) {
                loc = dynamicObject.CurrConnector.Loc.Clone();
            }
        }
        else {
            var asTerrainObject = wo as TerrainObject;
            if (asTerrainObject != null) {
                loc = asTerrainObject.Loc.Clone();
            }
        }
        if (loc == null) return;
        loc.X += locOffset.X;
        loc.Y += locOffset.Y;
        // Wraps the offset location back onto the map before focusing.
        loc.Normalize(GameInstance.Game.World.XSize, GameInstance.Game.World.YSize);
        FocusOnWorldLoc(loc, ease);
    }

    public void FocusOnWorldLoc(WorldLoc loc, bool ease) {
        FocusOnWorldLoc(loc, ease, null);
    }

    public void FocusOnWorldLoc(WorldLoc loc, bool ease, System.Action completed) {
        FocusOnWorldLoc(loc, ease, Vector2.zero, completed);
    }

    public void FocusOnWorldLoc(WorldLoc loc, bool ease, Vector3 offset, System.Action completed) {
        // When locked, the callback still runs at once so any chain of calls waiting on it goes
        // on.
        if (CameraInputLocked) {
            if (completed != null) completed();
            return;
        }
        // A callback locks input for the length of the move, so other focus moves cannot cut in.
        if (completed != null) {
            CameraInputLocked = true;
        }
        // Picks the wrapped copy of the target nearest the current view, so the pan takes the
        // short way around the map edge.
        var pos = WorldToGlobalScreen(NearestWorldLoc(loc, true));
        pos.z = transform.position.z;// Make sure not to move in the z direction
        pos += offset;
        
        // Shifts the target so it appears centered in the area left free by UI panels rather than
        // in the middle of the screen.
        pos -= CenteringOffset;
        var newPanToDesc = new PanToDesc { Position = pos, Time = 1f };
        
        if (!ease) {
            var position = pos;
            transform.position = position;
            SetPositionInternal(position);
            if (completed != null) {
                CameraInputLocked = false;
                completed();
            }
        }
        else {
            StopAllCoroutines();
            StartCoroutine(SmoothMoveToPosition(newPanToDesc, completed));
        }
    }

    public void FocusOnPlayer(Game game, Player player, bool ease) {
        if (CameraInputLocked) return;

        if (player != null) {
            var pos = player.GetBaseLoc(game);
            if (pos != null) {
                FocusOnWorldLoc(pos, ease);
            }
        }
    }

    public void StopMovement() {
        if (CameraInputLocked) return;
        ObservedVelocity = new Vector3(0, 0, 0);
        StopAllCoroutines();
    }

    public void SetVelocity(Vector3 velocity) {
        if (CameraInputLocked) return;
        StopMovement();
        // A zero velocity only stops movement and starts no glide.
        if (velocity.magnitude > 0f) {
            StartCoroutine(SetVelocityInternal(velocity));
        }
    }

    /// <summary>
    /// Remainder that is never negative for positive n: Mod(-1, 10) = ((-1 + 10) % 10) = 9, and
    /// Mod(13, 10) = 3.
    /// </summary>
    float Mod(float a, float n) {
        return ((a % n) + n) % n;
    }

    #region Conversions

    public WorldLoc ScreenCenter() {
        return GlobalScreenToWorldLoc(transform.position);
    }

    /// <summary>
    /// Tries the target plus each combination of -1, 0 and 1 world widths and heights, 9
    /// candidates, and returns the one nearest the wrapped view center. Example: w = 100, target X
    /// 95, view center X 5 gives candidates -5, 95 and 195, and -5 wins at distance 10.
    /// </summary>
    public WorldLoc NearestWorldLoc(WorldLoc loc, bool debug) {
        int w = GameInstance.Game.World.XSize;
        int h = GameInstance.Game.World.YSize;
        WorldLoc closestLoc = ScreenCenter();
        closestLoc.X = Mod(closestLoc.X, w);
        closestLoc.Y = Mod(closestLoc.Y, h);
        WorldLoc found = null;
        float minDistSquared = float.MaxValue;
        WorldLoc test = new WorldLoc();
        for (int y = -1; y <= 1; y++) {
            for (int x = -1; x <= 1; x++) {
                test.X = loc.X + x * w;
                test.Y = loc.Y + y * h;
                float d = test.DistanceSquared(closestLoc);
                if (d < minDistSquared) {
                    found = test.Clone();
                    minDistSquared = d;
                }
            }
        }
        
        return found;
    }

    public static Vector3 WorldToGlobalScreen(WorldLoc loc) {
        return WorldToGlobalScreen(loc, 0);
    }
    /// <summary>
    /// Isometric projection: x = (X - Y) * 32 and y = (X + Y) * 16, so X 2, Y 1 gives (32, 48).
    /// heightOffset raises y and lowers z by the same amount; x and y are rounded, z is not.
    /// </summary>
    public static Vector3 WorldToGlobalScreen(WorldLoc loc, float heightOffset) {
        Vector3 ret = new Vector3();
        ret.x = loc.X - loc.Y;
        ret.y = (loc.X + loc.Y) / 2f;
        ret.x *= 32;
        ret.y *= 32;
        ret.z = ret.y - heightOffset;
        ret.y += heightOffset;
        ret.x = Mathf.Round(ret.x);
        ret.y = Mathf.Round(ret.y);
        return ret;
    }

    public static Vector3 WorldToGlobalScreen(Vector3 loc) {
        // The world to global screen function but the input is a world loc in a Vector3 and the output is a global screen loc in a vector3
        Vector3 ret = new Vector3();
        ret.x = loc.x - loc.y;
        ret.y = (loc.x + loc.y) / 2f;
        ret.x *= 32;
        ret.y *= 32;
        // Here the height offset is half of loc.z.
        ret.z = ret.y - loc.z/2f;
        ret.y += loc.z / 2f;
        ret.x = Mathf.Round(ret.x);
        ret.y = Mathf.Round(ret.y);
        return ret;
    }

    Vector2 ScreenToWorld(Vector3 globalScreen) {
        // Turns a pixel position on the screen into global screen units by taking the camera
        // position as the screen center, then converts that to world units.
        return GlobalScreenToWorld(globalScreen + gameObject.transform.position - new Vector3(Screen.width/2f, Screen.height/2f, 0f));
    }

    /// <summary>
    /// Inverse of WorldToGlobalScreen without height: (32, 48) doubles to (64, 96), giving x = (96
    /// + 32) / 64 = 2 and y = (96 - 32) / 64 = 1.
    /// </summary>
    public static Vector2 GlobalScreenToWorld(Vector3 globalScreen) {
        globalScreen.x *= 2;
        globalScreen.y *= 2;
        Vector2 ret = new Vector2();
        ret.x = globalScreen.y + globalScreen.x / 2f;
        ret.y = globalScreen.y - globalScreen.x / 2f;
        ret.x /= (CellRenderWidth);
        ret.y /= (CellRenderWidth);
        return ret;
    }

    public static WorldLoc GlobalScreenToWorldLoc(Vector3 globalScreen) {
        Vector2 ret = GlobalScreenToWorld(globalScreen);
        return new WorldLoc(ret.x, ret.y);
    }

    #endregion
}
