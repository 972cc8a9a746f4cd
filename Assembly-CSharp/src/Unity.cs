/*
 * Turns simulation goods and world objects into sprites, pooled prefabs and icons. A
 * GoodsPrefabContainer keeps a lookup of good prefabs and a pool of recycled instances keyed by
 * good key. Each instance carries a GoodRender whose GoodProxy holds the simulated Good. Move
 * descriptions are queued through AddMoveDesc and started in Update once their start time passes.
 * SetupNewOwner then reparents the sprite onto the new owner's render node, and UpdatePosition
 * moves it there by a straight line, a gravity arc or a shake. BackOverlay draws a tinted quad
 * behind UI, and the WOIcon classes pick frames or animations for world-object icons.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

/// <summary>
/// Builds one screen-sized quad, tinted by Color through vertex colours, as a child of this object
/// on the WorldUI layer, with a BoxCollider and a UIPanel attached.
/// </summary>
public class BackOverlay : MonoBehaviour
{
    [UsedImplicitly]
    public Shader Shader;

    private GameObject _overlay;
    private MeshRenderer _meshRenderer;
    /// <summary>
    /// Screen size captured when the overlay was last built, so CreateOverlay can skip rebuilding
    /// when the window size is unchanged.
    /// </summary>
    private int _overlayScreenWidth, _overlayScreenHeight;

    [UsedImplicitlyAttribute]
    public Color Color = new Color(0, 0, 0, 0.5f);

    void Start()
    {
        CreateOverlay();
    }

    public void Update()
    {

    }

    private void CreateOverlay()
    {
        if (_overlay != null)
        {
            // If window size hasn't changed, then we don't need to create a new mesh.
            if (_overlayScreenWidth == Screen.width && _overlayScreenHeight == Screen.height)
                return;
            // The old overlay object, with its mesh, renderer and collider, is destroyed before a
            // fresh one is built for the new size.
            Destroy(_overlay);
            _overlay = null;
        }

        _overlayScreenWidth = Screen.width;
        _overlayScreenHeight = Screen.height;

        _overlay = new GameObject("Overlay");

        // Corners run counter-clockwise from the bottom left in pixels centred on the parent,
        // pushed 10 units past the screen edge on each side.
        var verts = new Vector3[]
		              	{
		              		new Vector3(-Screen.width/2f-10,-Screen.height/2f-10,0),
		              		new Vector3(Screen.width/2f+10,-Screen.width/2f-10,0),
		              		new Vector3(Screen.width/2f+10,Screen.width/2f+10,0),
		              		new Vector3(-Screen.width/2f-10,Screen.width/2f+10,0)

		              	};

        var uvs = new Vector2[]
              		{
              			new Vector2(0,1),
              			new Vector2(1,1),
              			new Vector2(1,0),
              			new Vector2(0,0)
              		};

        // Two triangles, (2,1,3) and (1,0,3), share the diagonal between vertices 1 and 3 and
        // together cover the quad.
        int[] tris = { 2, 1, 3, 1, 0, 3 };

        // Every vertex gets the same Color, so the shader receives a uniform tint; the default is
        // black at half alpha.
        var colors = new Color[verts.Length];
        for (int i = 0; i < colors.Length; ++i)
            colors[i] = Color;

		MeshFilter curFilter = (MeshFilter) _overlay.AddComponent(typeof(MeshFilter));
		Mesh mesh = curFilter.mesh;
		mesh.Clear();

		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
        mesh.colors = colors;

		_meshRenderer = (MeshRenderer) _overlay.AddComponent(typeof(MeshRenderer));

		// HideAndDontSave keeps the runtime material and its shader out of the hierarchy and out
		// of saved scenes.
		_meshRenderer.material = new Material(Shader) { hideFlags = HideFlags.HideAndDontSave, shader = {hideFlags = HideFlags.HideAndDontSave} };

		var boxCollider = (BoxCollider) _overlay.AddComponent(typeof(BoxCollider));
        // The collider spans the full screen with zero depth, and is sized from Screen rather than
        // from the mesh corners.
        boxCollider.size = new Vector3(Screen.width, Screen.height, 0);
		_overlay.AddComponent(typeof(UIPanel));

		_overlay.transform.parent = gameObject.transform;
		// A local z of 1 puts the overlay one unit behind its parent along z.
		_overlay.transform.localPosition = new Vector3(0, 0, 1);
		_overlay.layer = LayerMask.NameToLayer("WorldUI");
    }
}

public class GoodIconSprite : PackedSprite
{
    public Shader UiShader;
    public Shader GoldenShader;
    private GoodRenderType _renderType;
    /// <summary>
    /// Shared by every instance and filled on the first successful GetGoodAnimation call, so the
    /// container lookup runs once.
    /// </summary>
    private static GoodRender _animationAssetContainer;

    /// <summary>
    /// Returns null if no object carries the GoodsPrefabContainer tag, or if the "multi" object has
    /// no GoodRender; neither result is cached, so a later call tries again.
    /// </summary>
    public static UVAnimation GetGoodAnimation(string animName)
    {
        if (_animationAssetContainer == null)
        {
            GameObject cons = GameObject.FindGameObjectWithTag("GoodsPrefabContainer");
            if (cons == null) return null;

            GoodsPrefabContainer pfcon = cons.GetComponent<GoodsPrefabContainer>();

            _animationAssetContainer = pfcon.GetGameObject("multi", false).GetComponent<GoodRender>();

            if (_animationAssetContainer == null)
                return null;

            // The GoodRender object is only used as an animation source, so it is deactivated to
            // keep it from rendering or updating.
            _animationAssetContainer.gameObject.SetActive(false);
        }

        return _animationAssetContainer.SpriteContainer.GetAnim(animName);
    }

    // Good render
    public void SetRenderType(GoodRenderType type)
    {
        // A request for the current type, which starts as the enum's default value, changes
        // nothing.
        if (_renderType == type) return;

        switch (type)
        {
            // Only UI and Golden are handled here; any other value throws, and _renderType keeps
            // its previous value.
            case GoodRenderType.UI:  renderer.material.shader = UiShader; break;
            case GoodRenderType.Golden:  renderer.material.shader = GoldenShader; break;
            default: throw new ArgumentOutOfRangeException("type");
        }

        _renderType = type;
    }
}

[UsedImplicitly]
public class GoodProxy : MonoBehaviour
{
	/// <summary>
	/// Set by SetupGood and nulled by ClearGood; while it is null, GoodRender.Update does nothing.
	/// </summary>
	public Good Good { get; private set; }
    public GameInstance GameInstance { get; private set; }

    public void SetupGood(GameInstance gameInstance, Good good)
    {
        Good = good;
        GameInstance = gameInstance;
    }

    public void ClearGood()
    {
        Good = null;
        GameInstance = null;
    }
}

// This component is responsible for converting a good here in the simulation
// over to a visible sprite over the sim world.
public class GoodRender : MonoBehaviour 
{
    public GoodProxy GoodProxy;
	public PackedSprite GoodSprite;
	public GameObject SpriteContainerPrefab;
	/// <summary>
	/// One hidden instance of SpriteContainerPrefab is shared by all GoodRender components and
	/// created by the first Awake.
	/// </summary>
	private static PackedSprite _spriteContainer;

    public GameObject AnimNode;
    public Material SpriteMaterial;

    public Shader NormalShader;
    public Shader UiShader;
    public Shader GoldenShader;
    public Shader GrayscaleShader;
    /// <summary>
    /// Shared by all instances and built on the first SetRenderType call from that instance's
    /// SpriteMaterial and shaders.
    /// </summary>
    private static Material _normalShaderMaterial, _uiShaderMaterial, _goldenShaderMaterial, _grayscaleShaderMaterial;

    private WorldObject _currOwner;
	private WorldObjectProxy _currWorldObjectProxy;
    private float _startTime;
	private Vector3 _moveFromPosition;
    /// <summary>
    /// DateTime.MinValue means no shake is running; SetupNewOwner sets a real end time for shake
    /// moves, and GetShakeOffset resets it once that time has passed.
    /// </summary>
    private DateTime _shakeEndTime = DateTime.MinValue;
	/// <summary>
	/// _currDesc is the move being played and _lastDesc the one before it; SetupNewOwner starts the
	/// sprite from _lastDesc's slot.
	/// </summary>
	private GoodMoveDesc _currDesc;
	private GoodMoveDesc _lastDesc;

	/// <summary>
	/// Pending moves in the order AddMoveDesc received them; Update starts the first one once its
	/// StartTime is reached.
	/// </summary>
	private List<GoodMoveDesc> _moveDescQueue = new List<GoodMoveDesc>();
	private GravityArcMovement _gravityArcMovement;
	/// <summary>
	/// A clone of the last queued description, used only to drop an identical description that
	/// arrives next.
	/// </summary>
	private GoodMoveDesc _lastAddedGoodMoveDesc;

    /// When we get to the end of the move the good is always in seemingly the
    /// same location, but this is actually checked dozens of times per second
    /// even when nothing has changed position so we set a flag in this case.
    private bool _noPosChange;

    private GoodRenderType _renderType;

    /// <summary>
    /// Used as the local position when no owner proxy is set, with z = -1.
    /// </summary>
    private static readonly Vector3 CenteredPosition = new Vector3(0, 0, -1);

    /// Component was added by clicking Reset in the Inspector.
    /// Also called when the script is first attached.
    [UsedImplicitly]
    void Reset()
    {
		// Makes sure a GoodProxy exists, so the assignment after it finds one.
		if (GetComponent<GoodProxy>() == null) gameObject.AddComponent<GoodProxy>();
		GoodProxy = GetComponent<GoodProxy>();

		GoodSprite = GetComponent<PackedSprite>();
		if (GoodSprite != null) GoodSprite.SetColor(Color.gray);

        _noPosChange = false;
    }

    /// Awake is called when the script instance is being loaded.
    [UsedImplicitly]
    void Awake()
    {
        // Only the first GoodRender to wake creates the shared container; later instances reuse
        // the static reference.
        if (_spriteContainer == null)
		{
            var go = Instantiate(SpriteContainerPrefab) as GameObject;
            _spriteContainer = go.GetComponent<PackedSprite>();
            go.SetActive(false);
        }

        SpriteContainer = _spriteContainer;
    }

    public PackedSprite SpriteContainer { get; private set; }

    // Normal, UI, Golden, Grayscale
    public void SetRenderType(GoodRenderType type)
    {
        if (_renderType == type) return;

        // The normal material is the assigned SpriteMaterial itself, while the other three are
        // copies of it with a different shader.
        if(_normalShaderMaterial == null)
        {
            _normalShaderMaterial = SpriteMaterial;
            _uiShaderMaterial = new Material(SpriteMaterial) {shader = UiShader};
            _goldenShaderMaterial = new Material(SpriteMaterial) {shader = GoldenShader};
            _grayscaleShaderMaterial = new Material(SpriteMaterial) { shader = GrayscaleShader };
        }

        switch (type)
        {
            case GoodRenderType.Normal: GoodSprite.renderer.material = _normalShaderMaterial; break;
            case GoodRenderType.UI:  GoodSprite.renderer.material = _uiShaderMaterial; break;
            case GoodRenderType.Golden: GoodSprite.renderer.material = _goldenShaderMaterial; break;
            case GoodRenderType.Grayscale: GoodSprite.renderer.material = _grayscaleShaderMaterial; break;
            default: throw new ArgumentOutOfRangeException("type");
        }

        _renderType = type;
    }

    /// <summary>
    /// Maps a tile-space offset to isometric screen space, 32 units per step, with z set to half of
    /// y for depth ordering. For example, X=2 and Y=1 give x=(2-1)*32=32, y=(3*0.5)*32=48 and z=24.
    /// </summary>
    public static Vector3 OffsetToScreenSpace(WorldLoc offset)
    {
        Vector3 ret = new Vector3(offset.X - offset.Y, (offset.X + offset.Y) * .5f);
        ret.x *= 32;
        ret.y *= 32;
        ret.z = ret.y / 2;

        return ret;
    }

    /// <summary>
    /// The resting position of the good inside the current owner's slot; it falls back to
    /// CenteredPosition when no owner proxy is set.
    /// </summary>
    Vector3 GetCurrentOffset()
    {
        if (_currWorldObjectProxy == null)
            return CenteredPosition;

        var offset = _currWorldObjectProxy.GetGoodOffset(_currDesc.Slot);

        return OffsetToScreenSpace(offset);
    }

    /// <summary>
    /// Returns the slot offset with random jitter that grows with the square of the elapsed share
    /// of the shake. For example, with MoveTiming 1 s and 500 ms left, shakeValue is
    /// 0.25*500²/1000² = 0.0625 tile units on each axis.
    /// </summary>
    Vector3 GetShakeOffset()
    {
        if (_currWorldObjectProxy == null)
            return CenteredPosition;

        var offset = _currWorldObjectProxy.GetGoodOffset(_currDesc.Slot);
        if (_shakeEndTime != DateTime.MinValue)
        {
            var now = DateTime.UtcNow;
            if (_shakeEndTime < now)
                _shakeEndTime = DateTime.MinValue;
            else
            {
                var totalShakeTime = _currDesc.MoveTiming * 1000f;
                var shakeSum = totalShakeTime - (float)(_shakeEndTime - now).TotalMilliseconds;
                var shakeValue = (.25f * shakeSum * shakeSum) / (totalShakeTime * totalShakeTime);
                offset.X += UnityEngine.Random.Range(-shakeValue, shakeValue);
                offset.Y += UnityEngine.Random.Range(-shakeValue, shakeValue);
            }
        }

        return OffsetToScreenSpace(offset);
    }

    /// <summary>
    /// Positions more than 100 units away (squared length over 10000) are assumed to cross the
    /// map's wraparound. Four copies, shifted by one world width along each isometric axis, are
    /// tried, and the one closest to the parent is kept.
    /// </summary>
    Vector3 DetermineRelativePosition(Vector3 localPosition)
    {
        Vector3 mod = localPosition;
        if (mod.sqrMagnitude > 10000)  // If too far away, need to compute nearest distance based on wraparound.
        {
            int xWidth = GoodProxy.GameInstance.Game.World.XSize;
            int yWidth = GoodProxy.GameInstance.Game.World.YSize;
            // A shift of XSize tiles along an axis is XSize*32 across and XSize*16 up; for
            // example, a world of XSize 64 shifts east by (-2048, -1024).
            var east = new Vector3(-xWidth * 32, -xWidth * 16, 0) + mod;
            var west = new Vector3(yWidth * 32, -yWidth * 16, 0) + mod;
            var north = new Vector3(xWidth * 32, xWidth * 16, 0) + mod;
            var south = new Vector3(-yWidth * 32, yWidth * 16, 0) + mod;
            // The z values are recomputed with the same y/2 depth rule as OffsetToScreenSpace, and
            // they also count in the squared lengths compared below.
            east.z = east.y / 2;
            west.z = west.y / 2;
            north.z = north.y / 2;
            south.z = south.y / 2;
            Vector3 modLockedOnCurTile = mod;
            if (east.sqrMagnitude < modLockedOnCurTile.sqrMagnitude)
                modLockedOnCurTile = east;
            if (west.sqrMagnitude < modLockedOnCurTile.sqrMagnitude)
                modLockedOnCurTile = west;
            if (north.sqrMagnitude < modLockedOnCurTile.sqrMagnitude)
                modLockedOnCurTile = north;
            if (south.sqrMagnitude < modLockedOnCurTile.sqrMagnitude)
                modLockedOnCurTile = south;
            mod = modLockedOnCurTile;
        }
        return mod;
    }

    /// <summary>
    /// Clears _noPosChange so the resting check in UpdatePosition does not skip the next frames
    /// after a shake.
    /// </summary>
    void DoShake()
    {
        _noPosChange = false;
        gameObject.transform.localPosition = GetShakeOffset();
        if (_shakeEndTime != DateTime.MinValue)
        {
            var now = DateTime.UtcNow;
            if(_shakeEndTime > now)
            {
                var totalShakeTime = _currDesc.MoveTiming * 1000f;
                // Despite its name, this value is the elapsed time, so the shake factor grows from
                // 0 to 1 as the shake runs.
                var remainingTime = totalShakeTime - (_shakeEndTime - now).TotalMilliseconds;
                // The factor is the cube of the elapsed share: halfway through it is 0.125, giving
                // a scale of 1.125 and an alpha of 1-0.015625.
                float shake = (float)(remainingTime * remainingTime * remainingTime) / (totalShakeTime * totalShakeTime * totalShakeTime);

                gameObject.transform.localScale = new Vector3(1 + shake, 1 + shake);
                GoodSprite.SetColor(new Color(.5f, .5f, .5f, 1f - shake * shake));
            }
        }
    }

    /// <summary>
    /// Each frame, moves the sprite along the current move by the elapsed share of MoveTiming;
    /// shake moves are handed to DoShake instead.
    /// </summary>
    void UpdatePosition()
    {
        if (_currDesc.MoveType == MoveType.Shake)
        {
            DoShake();
            return;
        }

        float progress;
        // A MoveTiming of zero would divide by zero, so such moves jump straight to the end.
        if (_currDesc.MoveTiming == 0)
			progress = 1;
        else
            progress = (Time.time - _startTime) / _currDesc.MoveTiming;
        // For example, MoveTiming 2 s with 0.5 s elapsed gives progress 0.25; clamping keeps
        // overdue moves at 1.
        progress = Mathf.Clamp01(progress);

        if (progress >= 1)
        {
            // Set only for goods at rest on a WOAnt, so their position is not rewritten every
            // frame.
            if (_noPosChange)
                return;

            gameObject.transform.localPosition = GetCurrentOffset();

            // Play the goods glow effect when it's finished moving on the gravity arc
            if (_gravityArcMovement != null)
            {
                if (AnimNode.animation != null)
                {
                    // The glow plays at 2.5 times normal speed, once, when an arc move lands,
                    // because _gravityArcMovement is cleared right after.
                    AnimNode.animation["CraftedGood"].speed = 2.5f;
                    AnimNode.animation.Play("CraftedGood");
                }

                _gravityArcMovement = null;
            }

            // Make sure this good doesn't move anymore.
            if (_currOwner != null && _currOwner is WOAnt)
            {
                _noPosChange = true;
            }
        }
        else // In transit
        {
            // Need to interpolate over world position in this case.
            if (_gravityArcMovement != null)
            {
                float x, y, z;
                // The arc is sampled by elapsed seconds (progress times MoveTiming) in world
                // coordinates, then converted back to screen space.
                _gravityArcMovement.FillCurrPos(progress * _currDesc.MoveTiming, out x, out y, out z);
                gameObject.transform.localPosition = CameraController.WorldToGlobalScreen(new Vector3(x, y, z));
            }
            else
            {
                // A straight line runs from the start point fixed in SetupNewOwner to the slot
                // offset, which is re-read each frame in case the slot moves.
                gameObject.transform.localPosition = Vector3.Lerp(_moveFromPosition, GetCurrentOffset(), progress);
            }
        }
    }

	/// <summary>
	/// Called by Update each time a queued move starts, after _lastDesc and _currDesc have been
	/// advanced.
	/// </summary>
	void SetupNewOwner()
    {
        _noPosChange = false;

        // Parking the sprite at the previous owner's slot first gives the new move a correct
        // starting point, even if the sprite was somewhere else.
        if (_lastDesc != null && _lastDesc.Owner.GameObject != null)
        {
            var proxy = _lastDesc.Owner.GameObject.GetComponent<WorldObjectProxy>();

            Assert.Test(proxy != null);
            var parent = proxy.GetGoodRenderNode(_lastDesc.Slot);

            var offset = proxy.GetGoodOffset(_lastDesc.Slot);

            gameObject.transform.parent = parent.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = OffsetToScreenSpace(offset);
        }

        // If the new owner has no scene object, the render is reset and hidden, and no move
        // starts.
        if (_currDesc.Owner.GameObject == null)
        {
            Clear();
            return;
        }

        WorldObjectProxy curProxy = _currDesc.Owner.GameObject.GetComponent<WorldObjectProxy>();

        Assert.Test(curProxy != null);
		var curParent = curProxy.GetGoodRenderNode(_currDesc.Slot);

        // Changing the parent keeps the world position, so the local position read below is the
        // old spot relative to the new owner.
        gameObject.transform.parent = curParent.transform;
        gameObject.transform.localScale = Vector3.one;

        // With wraparound, the start point is the copy of the old spot nearest the new owner, so
        // the good does not fly across the whole map.
        _moveFromPosition = DetermineRelativePosition(gameObject.transform.localPosition);

        var desc = _currDesc;
        if (desc.MoveType == MoveType.Linear)
        {
            _gravityArcMovement = null;
        }
        else if (desc.MoveType == MoveType.Shake)
        {
            // The shake length uses MoveTiming seconds converted to milliseconds; DoShake reads
            // this end time each frame.
            _shakeEndTime = DateTime.UtcNow.AddMilliseconds(1000 * _currDesc.MoveTiming);
        }
        else
        {
            // Gravity arc.
            // Create a new gravity arc going from the current position to the new position.

            var fromPos = CameraController.GlobalScreenToWorld(_moveFromPosition);

            // The target is also passed through the wraparound check before it is converted to
            // world coordinates for the arc.
            var toLoc = curProxy.GetGoodOffset(desc.Slot);
            var modRelativePositions = DetermineRelativePosition(OffsetToScreenSpace(toLoc));

            var toPos = CameraController.GlobalScreenToWorld(modRelativePositions);

            _gravityArcMovement = new GravityArcMovement(fromPos.x, fromPos.y, 0, toPos.x, toPos.y, 0, _currDesc.MoveTiming, -3000);
        }

        GoodSprite.Hide(false);
        _currWorldObjectProxy = curProxy;
        _currOwner = _currDesc.Owner;
    }

    /// <summary>
    /// Sets the sprite to the first frame of the named animation from the shared container and
    /// pauses there; unknown keys are ignored.
    /// </summary>
    public void PlayAnim(string key)
    {
        var anim = SpriteContainer.GetAnim(key);
        if (anim != null)
        {
            GoodSprite.PlayAnim(anim);
            GoodSprite.PauseAnim();
        }
    }

	/// <summary>
	/// Per frame, this hides goods that have no owner or are input goods, starts queued moves whose
	/// time has come, and then advances the active move.
	/// </summary>
	[UsedImplicitly]
    void Update ()
    {
        if (GoodSprite == null)
            return;

        Assert.Test(GoodProxy != null);

		var good = GoodProxy.Good;
        if (good == null) return;

		if (good.Owner == null || good.IsInputGood)
        {
            GoodSprite.Hide(true);
            return;
        }

		// With no current owner, the sprite shows the good's own animation frame before any move
		// starts.
		if (_currOwner == null)
		{
			PlayAnim(good.GoodDesc.Key);
		}

		if (_moveDescQueue.Count > 0)
		{
			// Only the head of the queue is checked, so at most one move starts per frame, and a
			// later-timed head holds back everything behind it.
			if (_moveDescQueue.Count > 0 && _moveDescQueue[0].StartTime <= Time.time) //to keep goods idle before their move animation
			{
				_lastDesc = _currDesc;
				_currDesc = _moveDescQueue[0];
				_moveDescQueue.RemoveAt(0);

				_startTime = Time.time;

				SetupNewOwner();
			}
		}

        if (_currOwner != null) UpdatePosition();
	}

    /// <summary>
    /// Resets all move state and hides the sprite in gray; GoodsPrefabContainer calls this before
    /// pooling the object.
    /// </summary>
    public void Clear()
    {
        _noPosChange = false;
        _currOwner = null;
        _currDesc = null;
        _lastDesc = null;
        _moveDescQueue = new List<GoodMoveDesc>();
        _currWorldObjectProxy = null;

        GoodSprite.SetColor(Color.gray);
        GoodSprite.Hide(true);
    }

	/// <summary>
	/// Queues a move unless it equals the one queued just before it. A copy is stored so that later
	/// changes to the caller's object cannot affect the duplicate check.
	/// </summary>
	[UsedImplicitly]
	public void AddMoveDesc(GoodMoveDesc goodMoveDesc)
	{
		// Avoid certain network packages b/c they were also distributed directly.
		// These are rare, but they do show up.
		if (goodMoveDesc.Equals(_lastAddedGoodMoveDesc))
			return;

		// A negative timing would make progress in UpdatePosition negative, which the clamp would
		// then hold at zero.
		Assert.Test(goodMoveDesc.MoveTiming >= 0);

		// Make a copy so we compare to the right value later.
		_lastAddedGoodMoveDesc = goodMoveDesc.Clone();

		_moveDescQueue.Add(_lastAddedGoodMoveDesc);
	}
}

[System.Serializable]
public class GoodsPrefabEntry
{
    public string Key;
    public GameObject Prefab;
    public GameObject IconPrefab;
}

public class GoodsPrefabContainer : MonoBehaviour
{
    private GameObject _orphanRoot;
    public List<GoodsPrefabEntry> PrefabEntries= new List<GoodsPrefabEntry>();
		
    private Dictionary<string, GoodsPrefabEntry> _prefabLookup = new Dictionary<string, GoodsPrefabEntry>();
    
    /// <summary>
    /// Stacks of deactivated instances keyed by the key passed to GetGameObject; RecycleGameObject
    /// pushes onto these stacks using the object's name.
    /// </summary>
    private readonly Dictionary<string, Stack<GameObject>> _prefabsRecycler = new Dictionary<string, Stack<GameObject>>();

    [UsedImplicitly]
    void Awake()
    {
        // Each key maps to one entry; if a key repeats, the later entry in PrefabEntries wins.
        _prefabLookup = new Dictionary<string, GoodsPrefabEntry>(PrefabEntries.Count);

        foreach (var prefabEntry in PrefabEntries)
        {
            _prefabLookup[prefabEntry.Key] = prefabEntry;
        }


        _orphanRoot = new GameObject("RecycledGoods");
        _orphanRoot.transform.parent = gameObject.transform;
    }

    // Only icons should have isIconOverlay set, others will just return the first instance of the GoodRender.
    public GameObject GetGameObject(string key, bool isIconOverlay)
    {
        // The lookup uses the lower-case key, and any key not found falls back to the "multi"
        // entry.
        var lookupKey = key.ToLower();
        if (!_prefabLookup.ContainsKey(lookupKey))
            lookupKey = "multi";

        // Only non-icon requests use the pool; a pooled instance is reactivated and its sprite
        // unhidden before it is returned.
        if (!isIconOverlay)
        {

            Stack<GameObject> prefabQueue;
            // Creating the stack on first request also registers the key, which RecycleGameObject
            // asserts on.
            if (!_prefabsRecycler.ContainsKey(key))
            {
                prefabQueue = new Stack<GameObject>(10);
                _prefabsRecycler[key] = prefabQueue;
            }
            else
            {
                prefabQueue = _prefabsRecycler[key];
            }

            if (prefabQueue.Count > 0)
            {
                var ret = prefabQueue.Pop();
                ret.SetActive(true);
                var sprite = ret.GetComponent<GoodRender>().GoodSprite;
                if (sprite != null) sprite.Hide(false);
                return ret;
            }
        }

        var entry = _prefabLookup[lookupKey];
        var go = (GameObject)Instantiate(isIconOverlay ? entry.IconPrefab : entry.Prefab);

        if (isIconOverlay)
        {
            // Icon instances are set to the first frame of the animation named by the key, and
            // their "animnode" child loses its "mouseover" object.
            var seal = go.transform.FindChild("animnode");
            if (seal != null)
            {
                // Set defaults
                var sprite = seal.GetComponent<PackedSprite>();
                if (sprite != null)
                {
                    var anim = sprite.GetAnim(key);
                    if (anim != null)
                    {
                        sprite.PlayAnim(anim);
                        sprite.PauseAnim();
                    }
                }

                // Destroy mouseover
                var mouseover = seal.Find("mouseover");
                if (mouseover != null)
                {
                    Destroy(mouseover.gameObject);
                }
            }
        }

        // New instances, both icons and pooled prefabs, start under the RecycledGoods root until
        // the caller reparents them.
        go.transform.parent = _orphanRoot.transform;
        return go;
    }

    /// <summary>
    /// Returns an instance to the pool after clearing its GoodRender; the object's name must match
    /// a key already seen by GetGameObject.
    /// </summary>
    public void RecycleGameObject(GameObject go)
    {
        Assert.Test(_prefabsRecycler.ContainsKey(go.name));

        var render = go.GetComponent<GoodRender>();
        Assert.Test(render != null, "render != null");

        render.Clear();

        go.transform.parent = _orphanRoot.transform;
        go.SetActive(false);

        _prefabsRecycler[go.name].Push(go);
    }
}

public class IconInfo : MonoBehaviour
{
    public int Width = 68;
    public int Height = 68;
}

public class WOIcon : MonoBehaviour
{
    public PackedSprite Sprite;
    public MouseoverResource MouseoverResource;

    /// <summary>
    /// Tries animName first and then animNameBackup; if neither animation exists, the sprite is
    /// left unchanged.
    /// </summary>
    private void SetIcon(string animName, string animNameBackup, bool parchmentStyle)
    {
        Assert.Test(Sprite != null);
        Assert.Test(MouseoverResource != null);
        var anim = Sprite.GetAnim(animName);
        if (anim == null && !string.IsNullOrEmpty(animNameBackup))
        {
            anim = Sprite.GetAnim(animNameBackup);
        }
        if (anim != null)
        {
            // Frame 1 holds the parchment-style look and frame 0 the normal one.
            var frame= parchmentStyle ? 1 : 0;
            Sprite.SetFrame(anim, frame);
        }
    }

    public virtual void Setup(WODesc desc, bool parchmentStyle)
	{
        MouseoverResource.woDesc = desc;

        // Boss maps use one shared "map_icon" animation with no fallback; other types try their
        // key first and then their type name.
        if (desc.Type == "wotype_bossmap")
        {
            SetIcon("map_icon", null, parchmentStyle);
        }
        else
        {
            SetIcon(desc.Key, desc.Type, parchmentStyle);
        }
    }
}

public class WOIconTotem : WOIcon
{
    public PackedSprite BaseSprite;
    public PackedSprite MiddleSprite;
    public PackedSprite TopSprite;

    /// <summary>
    /// The base-class setup is not called; the three layered sprites each show the first frame of
    /// the animation named by one totem art enum value.
    /// </summary>
    public override void Setup(WODesc desc, bool parchmentStyle)
    {
        Assert.Test(BaseSprite != null);
        Assert.Test(MiddleSprite != null);
        Assert.Test(TopSprite != null);

        var totemDesc = desc.TotemDesc;

        BaseSprite.PlayAnim(totemDesc.TotemArtScope.ToString());
        MiddleSprite.PlayAnim(totemDesc.TotemArtBoostSize.ToString());
        TopSprite.PlayAnim(totemDesc.TotemArtBoostProperty.ToString());

        BaseSprite.PauseAnim();
        MiddleSprite.PauseAnim();
        TopSprite.PauseAnim();

        MouseoverResource.woDesc = desc;
    }

    /// <summary>
    /// Builds the display name, a "---" line, then one line per modifier, joined with CRLF; for
    /// example, two modifiers A and B give "Name\r\n---\r\nA\r\nB". With no modifiers, only the
    /// name is returned.
    /// </summary>
    public string GetMouseoverText(WODesc woDesc)
    {
        Assert.Test(woDesc.Type == "wotype_totem");

        if (woDesc.Modifiers.Count == 0)
            return woDesc.DisplayName;

        string str = woDesc.DisplayName;
        str += "\r\n---";

        foreach (var mod in woDesc.Modifiers)
        {
            str += "\r\n";
            str += mod.GetDescription();
        }

        return str;
    }
}

// This class holds lists of gameobject prefabs. You'll need to instantiate a new object from them. 
// The lists give a friendly way to set these up in a GUI
[System.Serializable]
public class WOPrefabEntry
{
    [UsedImplicitly]
    public string Key;
    [UsedImplicitly]
    public GameObject Prefab;
    [UsedImplicitly]
    public GameObject IconPrefab;
    [UsedImplicitly]
    public GameObject TutorialPrefab;
}

[System.Serializable]
public class WOAudioPrefabEntry
{
    [UsedImplicitly]
    public string Key;
    [UsedImplicitly]
    public GameObject Prefab;
}

[System.Serializable]
public class WORecipeAltarSpriteEntry
{
    [UsedImplicitly]
    public string Key;
    [UsedImplicitly]
    public string DisplayName;
    [UsedImplicitly]
    public GameObject Prefab;
}
