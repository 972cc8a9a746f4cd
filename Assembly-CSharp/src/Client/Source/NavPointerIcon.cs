/*
 * Base edge marker with an arrow sprite and an icon. Each frame, Update asks CheckActive whether
 * to show anything and projects Loc into top-down screen pixels. If the point is off screen, it
 * places the arrow on the border of the confining rectangle toward it, sets the icon inward and
 * sizes a click area to cover both. Tapping focuses the camera on Loc. Subclasses override
 * CheckActive to decide visibility and may update Loc there, and may override ParseText, which
 * here returns the original text. Awake needs a child named MouseDetection that holds a BTButton.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class NavPointerIcon : MonoBehaviour, GameTextParser
{
    private const float Padding = 5;
    /// <summary>
    /// Screen-pixel rectangle with y growing downward; its centre starts the direction ray and the
    /// marker is clamped inside it.
    /// </summary>
    private Rect _confiningRect;
    private EZScreenPlacement _screenPlacement;
    public PackedSprite Sprite;
    public PackedSprite IconSprite;
    private BTButton _mouseDetection;
    private GameObject _mouseDetectionGO;

    /// <summary>
    /// Only this class and subclasses can set the location.
    /// </summary>
    public WorldLoc Loc { get; protected set; }
    public bool InUse { get; set; }
    public GameInstance GameInstance { get; private set; }

    public void SetGameInstance(GameInstance gameInstance)
    {
        GameInstance = gameInstance;
    }

    public virtual string ParseText(string orig, string id, Game game, out string caption)
    {
        caption = null;
        return orig;
    }

    public void SetConfiningRect(Rect rect)
    {
        _confiningRect = rect;
    }

    #region InputHandling
    public void OnInput(ref POINTER_INFO ptr)
    {
        // Only taps act; hover events are accepted and ignored.
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.MOVE:
                return;

            case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                return;

            case POINTER_INFO.INPUT_EVENT.TAP:
                GameInstance.MasterRenderMgr.CameraController.FocusOnWorldLoc(Loc, true);
                return;
        }
    }
    #endregion

    [UsedImplicitly]
    public void Awake()
    {
        // The click area is found by child name; without that child, Awake fails here.
        _mouseDetectionGO = transform.Find("MouseDetection").gameObject;
        _mouseDetection = _mouseDetectionGO.GetComponent<BTButton>();
        _mouseDetection.AddInputDelegate(OnInput);
        _screenPlacement = GetComponent<EZScreenPlacement>();
    }

    [UsedImplicitly]
    public void SetCamera(Camera renderCamera)
    {
        _screenPlacement.RenderCamera = renderCamera;
        Sprite.RenderCamera = renderCamera;
        IconSprite.RenderCamera = renderCamera;
        _mouseDetection.RenderCamera = renderCamera;
    }

    /// <summary>
    /// Whole objects are activated or deactivated rather than hidden, so the click area takes no
    /// input while off.
    /// </summary>
    protected void MakeVisualsActive(bool onoff)
    {
        Sprite.gameObject.SetActive(onoff);
        IconSprite.gameObject.SetActive(onoff);
        _mouseDetectionGO.SetActive(onoff);
    }

    /// <summary>
    /// The base rule needs a location, a game instance, a local player and a finished intro.
    /// </summary>
    protected virtual bool CheckActive()
    {
        if (Loc == null)
        {
            return false;
        }
        if (GameInstance == null || GameInstance.LocalPlayer == null || !GameInstance.IntroCompleted)
        {
            return false;
        }
        return true;
    }

    [UsedImplicitly]
    public void Update()
    {
        if (!CheckActive())
        {
            MakeVisualsActive(false);
            return;
        }
        MakeVisualsActive(true);

        var cameraController = GameInstance.MasterRenderMgr.CameraController;

        // Same conversion as NavPointer: camera-relative position, x shifted by half the width, y
        // flipped so (0,0) is the top-left pixel.
        var pos = CameraController.WorldToGlobalScreen(cameraController.NearestWorldLoc(Loc, false));
        pos -= cameraController.transform.position;
        pos.x += Screen.width / 2f;
        pos.y = Screen.height / 2f - pos.y;

        var origin = new Vector2((_confiningRect.xMin + _confiningRect.xMax) / 2, (_confiningRect.yMin + _confiningRect.yMax) / 2);
        var target = new Vector2(pos.x, pos.y);

        // A strictly on-screen target needs no marker.
        if (target.x > 0 && target.y > 0 && target.x < Screen.width && target.y < Screen.height)
        {
            Sprite.gameObject.SetActive(false);
            IconSprite.gameObject.SetActive(false);
            _mouseDetectionGO.SetActive(false);
            return;
        }

        Sprite.gameObject.SetActive(true);
        IconSprite.gameObject.SetActive(true);
        _mouseDetectionGO.SetActive(true);

        var d = target - origin;
        d.Normalize();

        // This is the same component already held in _mouseDetection.
        var button = _mouseDetectionGO.GetComponent<BTButton>();

        float t;
        int xOff = 0;
        int yOff = 0;
        SpriteRoot.ANCHOR_METHOD anchor;
        // The dominant axis picks the border, frame, anchor and icon side. For example, with
        // origin (960,540), yMin 70 and d=(0.6,-0.8): t=(70-540)/-0.8=587.5 and
        // x=960+0.6*587.5=1312.5. This gives frame 3, UPPER_CENTER, and the icon moves down.
        if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
        {
            if (d.x < 0)
            {
                Sprite.PlayAnim(0, 1);
                t = (_confiningRect.xMin - origin.x) / d.x;
                anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT;
                xOff = 1;
            }
            else
            {
                Sprite.PlayAnim(0, 2);
                t = (_confiningRect.xMax - origin.x) / d.x;
                anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT;
                xOff = -1;
            }
        }
        else
        {
            if (d.y < 0)
            {
                Sprite.PlayAnim(0, 3);
                t = (_confiningRect.yMin - origin.y) / d.y;
                anchor = SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
                yOff = 1;
            }
            else
            {
                Sprite.PlayAnim(0, 0);
                t = (_confiningRect.yMax - origin.y) / d.y;
                anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
                yOff = -1;
            }
        }
        Sprite.PauseAnim();

        // Clamping keeps corner cases on the rectangle, where the other coordinate can run past
        // its edge.
        var x = Mathf.Clamp(origin.x + d.x * t, _confiningRect.xMin, _confiningRect.xMax);
        var y = Mathf.Clamp(origin.y + d.y * t, _confiningRect.yMin, _confiningRect.yMax);

        float xSignX = xOff * (Sprite.PixelSize.x + Padding);
        float xSignY = yOff * (Sprite.PixelSize.y + Padding);
        // The icon sits inward by the arrow size plus padding; y is negated because local up is
        // opposite to top-down screen y.
        IconSprite.transform.localPosition = new Vector3(xSignX, -xSignY);

        Sprite.SetAnchor(anchor);
        IconSprite.SetAnchor(anchor);
        button.SetAnchor(anchor);
        // The click area covers the icon plus its offset from the arrow.
        _mouseDetection.SetSize(IconSprite.PixelSize.x + Mathf.Abs(xSignX), IconSprite.PixelSize.y + Mathf.Abs(xSignY));

        // y is negated back to the placement's convention and rounded to whole pixels.
        _screenPlacement.screenPos = new Vector3(Mathf.Round(x), -Mathf.Round(y), 0);
        _screenPlacement.PositionOnScreen();
    }
}
