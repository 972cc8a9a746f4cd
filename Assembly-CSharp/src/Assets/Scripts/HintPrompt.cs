/*
 * Shows a hint bubble attached to a target UI or world object, with one pointer arrow and content
 * that bobs toward the target. Setup stores the text, anchor side, callbacks and bounce settings
 * and re-enables the component. Start then caches the original local positions of the arrows,
 * anchors and close button and collapses the scale before calling UIPanel.BringIn. The first
 * Update runs DoSetup, which fills the text, resizes the back, shifts arrows and anchors from
 * their cached positions, then measures the target's colliders, picks a layer and depth, and
 * parents itself to the target. Clicks arrive from the button messages, the Space key, or in
 * click-drag mode a mouse release after the camera has moved; the bounce loop starts after a delay
 * or at the first mouse press.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class HintPrompt : MonoBehaviour {
  /// <summary>
  /// Default only; every Setup overload overwrites it.
  /// </summary>
  private HintPromptAnchor _hintPromptAnchor = HintPromptAnchor.Bottom;

  /// <summary>
  /// Timing, in seconds, of half the entire loop (from full displacement to zero displacement)
  /// </summary>
  private float _bounceTiming = 0.25f;
  /// <summary>
  /// Seconds after Setup before the bounce starts on its own; a mouse press in Update can start it
  /// sooner.
  /// </summary>
  private float _bounceDelay = 5.0f;
  /// <summary>
  /// Zero turns the bounce off entirely (see StartBounceAnimation); both shorter Setup overloads
  /// pass zero.
  /// </summary>
  private int _bounceDistance = 25;

  /// <summary>
  /// Filled by Setup from the anchor side; for None, Boss and MiniBoss it stays zero.
  /// </summary>
  private Vector3 _bounceVector = Vector3.zero;

  [UsedImplicitly] public UIPanel UIPanel;
  [UsedImplicitly] public SpriteText LargeText;
  [UsedImplicitly] public SpriteText SmallText;
  [UsedImplicitly] public SpriteText OKText;
  [UsedImplicitly] public GameObject BounceNode;
  [UsedImplicitly] public BackAutosize BackAutosize;
  [UsedImplicitly] public PackedSprite LeftArrow;
  [UsedImplicitly] public PackedSprite RightArrow;
  [UsedImplicitly] public PackedSprite UpArrow;
  [UsedImplicitly] public PackedSprite DownArrow;
  [UsedImplicitly] public UIButton CloseButton;
  [UsedImplicitly] public GameObject LeftAnchor;
  [UsedImplicitly] public GameObject RightAnchor;
  [UsedImplicitly] public GameObject UpAnchor;
  [UsedImplicitly] public GameObject DownAnchor;
  [UsedImplicitly] public bool UseColorHighlighting;
  [UsedImplicitly] public Color MainTextColor;
  [UsedImplicitly] public Color HighlightTextColor;
  [UsedImplicitly] public Color EnabledOkColor;
  [UsedImplicitly] public Color DisabledOkColor;

  /// <summary>
  /// Captured in Start; DoSetup places each element relative to these cached values, not relative
  /// to where it currently is.
  /// </summary>
  private Vector3 _origLeftArrowPos;
  private Vector3 _origRightArrowPos;
  private Vector3 _origUpArrowPos;
  private Vector3 _origDownArrowPos;
  private Vector3 _origLeftAnchorPos;
  private Vector3 _origRightAnchorPos;
  private Vector3 _origUpAnchorPos;
  private Vector3 _origDownAnchorPos;
  private Vector3 _origCloseButtonPos;
  /// <summary>
  /// Becomes true after the first Update has run DoSetup; nothing shown here sets it back to false.
  /// </summary>
  private bool _isSetup;
  private string _largeText;
  private string _smallText;
  private string _clickText;
  private string _okText;
  private Vector2 _offset;
  /// <summary>
  /// Depth of the prompt under its target: DoSetup sets -10 for GameUI targets and -200 otherwise.
  /// </summary>
  private float _z = -1;
  /// <summary>
  /// While true, OnClicked and the Space key do nothing; Update clears it just before raising the
  /// click once a drag has finished.
  /// </summary>
  private bool _clickDrag;
  /// <summary>
  /// Camera centre recorded at the first left press in click-drag mode; it is kept as the reference
  /// for all later frames.
  /// </summary>
  private WorldLoc _camLoc;
  private bool _clickDragSatisfied;
  /// <summary>
  /// Lets DoSetup skip measuring and re-layering when the anchor object has not changed.
  /// </summary>
  private GameObject _lastUIGameObject;
  /// <summary>
  /// Bounds of the target's active box colliders, relative to the target's position; it grows from
  /// a zero rect, so it always contains the target's origin.
  /// </summary>
  private Rect _uiGameObjectRect;
  private Action _clicked;
  private Action _closeClicked;

  public GameObject AnchorObject { get; private set; }

  [UsedImplicitly]
  private void OnClicked() {
    if (_clickDrag) {
      return;
    }
    if (_clicked != null) {
      _clicked();
    }
  }

  [UsedImplicitly]
  private void OnCloseClicked() {
    if (_closeClicked != null) {
      _closeClicked();
    }
    else if (_clicked != null) {
      _clicked();
    }
  }

  public void SetOKEnabled(bool onoff) {
    if (onoff) {
      OKText.SetColor(EnabledOkColor);
    }
    else {
      OKText.SetColor(DisabledOkColor);
    }
  }

  /// <summary>
  /// Shorter overloads: no offset, no click-drag, and zero bounce distance, so these prompts never
  /// bounce.
  /// </summary>
  public void Setup(string largeText, string smallText, string clickText, HintPromptAnchor hintPromptAnchor, GameObject uiGameObject, Action clicked, Action closeClicked = null) {
    Setup(largeText, smallText, clickText, hintPromptAnchor, uiGameObject, Vector2.zero, false, clicked, closeClicked);
  }

  public void Setup(string largeText, string smallText, string clickText, HintPromptAnchor hintPromptAnchor, GameObject uiGameObject, Vector2 offset, bool clickDrag, Action clicked, Action closeClicked = null) {
    Setup(largeText, smallText, clickText, hintPromptAnchor, uiGameObject, offset, 0, 0, 0, clickDrag, clicked, closeClicked);
  }

  /// <summary>
  /// Resetting the start time makes _bounceDelay count from this call rather than from when the
  /// component was created.
  /// </summary>
  public void Setup(string largeText, string smallText, string clickText, HintPromptAnchor hintPromptAnchor, GameObject uiGameObject, Vector2 offset, int bounceDist, float bounceTiming, float bounceDelay, bool clickDrag, Action clicked, Action closeClicked = null) {
    _bounceDistance = bounceDist;
    _bounceTiming = bounceTiming;
    _bounceDelay = bounceDelay;
    _bounceStarted = false;
    _bounceStartTime = Time.time;

    _bounceVector = Vector3.zero;

    _clickDrag = clickDrag;
    
    // The vector points from the prompt toward its target. Example with distance 25: Top gives
    // (0,-25,0), Right (-25,0,0), and Left doubles the distance to (50,0,0).
    switch (hintPromptAnchor) {
      case HintPromptAnchor.Top:
        _bounceVector = new Vector3(0, -_bounceDistance, 0);
        break;
      case HintPromptAnchor.Left:
        _bounceVector = new Vector3(2 * _bounceDistance, 0, 0);
        break;
      case HintPromptAnchor.Right:
        _bounceVector = new Vector3(-_bounceDistance, 0, 0);
        break;
      case HintPromptAnchor.Bottom:
        _bounceVector = new Vector3(0, _bounceDistance, 0);
        break;
    }

    _clicked = clicked;
    _closeClicked = closeClicked;

    // With highlighting, "{" and "}" in the text become colour tags. Each channel is scaled by
    // 255, truncated and written as two hex digits; a white main colour gives "[#FFFFFF]", so "Tap
    // {here}" becomes "[#FFFFFF]Tap [highlight]here[#FFFFFF]".
    if (!UseColorHighlighting) {
      _largeText = largeText;
    }
    else if (string.IsNullOrEmpty(largeText)) {
      _largeText = string.Empty;
    }
    else {
      string baseString = string.Format("[#{0:X2}{1:X2}{2:X2}]", (int)(MainTextColor.r * 255), (int)(MainTextColor.g * 255), (int)(MainTextColor.b * 255));
      string compString = string.Format("[#{0:X2}{1:X2}{2:X2}]", (int)(HighlightTextColor.r * 255), (int)(HighlightTextColor.g * 255), (int)(HighlightTextColor.b * 255));

      _largeText = baseString + largeText;
      _largeText = _largeText.Replace("{", compString);
      _largeText = _largeText.Replace("}", baseString);
    }

    _smallText = smallText;
    _clickText = clickText;
    _offset = offset;
    _hintPromptAnchor = hintPromptAnchor;
    AnchorObject = uiGameObject;
    // Re-enables Update so a hidden or reused prompt resumes its input handling and bounce timing.
    enabled = true;
  }

  [UsedImplicitly]
  private void Start() {
    if (LeftArrow != null) {
      _origLeftArrowPos = LeftArrow.transform.localPosition;
    }

    if (RightArrow != null) {
      _origRightArrowPos = RightArrow.transform.localPosition;
    }

    if (UpArrow != null) {
      _origUpArrowPos = UpArrow.transform.localPosition;
    }

    if (DownArrow != null) {
      _origDownArrowPos = DownArrow.transform.localPosition;
    }

    if (LeftAnchor != null) {
      _origLeftAnchorPos = LeftAnchor.transform.localPosition;
    }

    if (RightAnchor != null) {
      _origRightAnchorPos = RightAnchor.transform.localPosition;
    }

    if (UpAnchor != null) {
      _origUpAnchorPos = UpAnchor.transform.localPosition;
    }

    if (DownAnchor != null) {
      _origDownAnchorPos = DownAnchor.transform.localPosition;
    }

    if (CloseButton != null) {
      _origCloseButtonPos = CloseButton.transform.localPosition;
    }

    // _clicked is read only here, so the OK text appears only if Setup supplied a click callback
    // before the component's first frame.
    _okText = _clicked != null ? _clickText : null;
    transform.localScale = new Vector3(0, 0, 1);
    UIPanel.BringIn();
  }


  /// <summary>
  /// Recursively assigns the layer to the root and every descendant.
  /// </summary>
  private static void MoveToLayer(Transform root, int layer) {
    root.gameObject.layer = layer;

    foreach (Transform child in root) {
      MoveToLayer(child, layer);
    }
  }

  /// <summary>
  /// Runs once, from the first Update. The text is set first so that BackAutosize.Update reports
  /// XSDiff and YSDiff for the new size. Side elements then move out by half the width change and
  /// down by half the height change; for example, XSDiff 40 moves the right arrow 20 to the right
  /// and the left arrow 20 to the left.
  /// </summary>
  private void DoSetup() {
    LargeText.Text = _largeText ?? string.Empty;
    SmallText.Text = _smallText ?? string.Empty;
    OKText.Text = _okText ?? string.Empty;

    BackAutosize.Update();

    if (CloseButton != null) {
      CloseButton.transform.localPosition = new Vector3(_origCloseButtonPos.x + BackAutosize.XSDiff / 2, _origCloseButtonPos.y, _origCloseButtonPos.z);
    }

    if (LeftArrow != null) {
      LeftArrow.transform.localPosition = new Vector3(_origLeftArrowPos.x - BackAutosize.XSDiff / 2, _origLeftArrowPos.y - BackAutosize.YSDiff / 2, _origLeftArrowPos.z);
    }

    if (RightArrow != null) {
      RightArrow.transform.localPosition = new Vector3(_origRightArrowPos.x + BackAutosize.XSDiff / 2, _origRightArrowPos.y - BackAutosize.YSDiff / 2, _origRightArrowPos.z);
    }

    if (UpArrow != null) {
      UpArrow.transform.localPosition = new Vector3(_origUpArrowPos.x, _origUpArrowPos.y, _origUpArrowPos.z);
    }

    if (DownArrow != null) {
      // The down arrow and down anchor follow the whole height change, because they sit on the
      // bottom edge; the arrow also gets an extra one-unit offset.
      DownArrow.transform.localPosition = new Vector3(_origDownArrowPos.x, _origDownArrowPos.y - BackAutosize.YSDiff + 1, _origDownArrowPos.z);
    }

    if (LeftAnchor != null) {
      LeftAnchor.transform.localPosition = new Vector3(_origLeftAnchorPos.x - BackAutosize.XSDiff / 2, _origLeftAnchorPos.y - BackAutosize.YSDiff / 2, _origLeftAnchorPos.z);
    }

    if (RightAnchor != null) {
      RightAnchor.transform.localPosition = new Vector3(_origRightAnchorPos.x + BackAutosize.XSDiff / 2, _origRightAnchorPos.y - BackAutosize.YSDiff / 2, _origRightAnchorPos.z);
    }

    if (UpAnchor != null) {
      UpAnchor.transform.localPosition = new Vector3(_origUpAnchorPos.x, _origUpAnchorPos.y, _origUpAnchorPos.z);
    }

    if (DownAnchor != null) {
      DownAnchor.transform.localPosition = new Vector3(_origDownAnchorPos.x, _origDownAnchorPos.y - BackAutosize.YSDiff, _origDownAnchorPos.z);
    }

    if (CloseButton != null) {
      // The close button is shown only when a close callback exists.
      CloseButton.Hide(_closeClicked == null);
    }

    Vector3 anchorLocalPos = Vector3.zero;

    // Picks the point of the prompt that should touch the target and shows at most one arrow. None
    // uses the rounded midpoint of the up and down anchors and hides every arrow.
    switch (_hintPromptAnchor) {
      case HintPromptAnchor.None:
        //Figure out a middle for the up & down anchors
        if (UpAnchor != null && DownAnchor != null) {
          anchorLocalPos = (UpAnchor.transform.localPosition + DownAnchor.transform.localPosition) / 2;
          anchorLocalPos.x = (float)Math.Round(anchorLocalPos.x);
          anchorLocalPos.y = (float)Math.Round(anchorLocalPos.y);
        }

        if (LeftArrow != null) {
          LeftArrow.Hide(true);
        }
        if (RightArrow != null) {
          RightArrow.Hide(true);
        }
        if (UpArrow != null) {
          UpArrow.Hide(true);
        }
        if (DownArrow != null) {
          DownArrow.Hide(true);
        }

        break;
      case HintPromptAnchor.Top:
        if (UpAnchor != null) {
          anchorLocalPos = UpAnchor.transform.localPosition;
        }

        if (LeftArrow != null) {
          LeftArrow.Hide(true);
        }
        if (RightArrow != null) {
          RightArrow.Hide(true);
        }
        if (UpArrow != null) {
          UpArrow.Hide(false);
        }
        if (DownArrow != null) {
          DownArrow.Hide(true);
        }
        break;

      case HintPromptAnchor.Left:
        if (LeftAnchor != null) {
          anchorLocalPos = LeftAnchor.transform.localPosition;
        }

        if (LeftArrow != null) {
          LeftArrow.Hide(false);
        }
        if (RightArrow != null) {
          RightArrow.Hide(true);
        }
        if (UpArrow != null) {
          UpArrow.Hide(true);
        }
        if (DownArrow != null) {
          DownArrow.Hide(true);
        }
        break;

      case HintPromptAnchor.Right:
        if (RightAnchor != null) {
          anchorLocalPos = RightAnchor.transform.localPosition;
        }

        if (LeftArrow != null) {
          LeftArrow.Hide(true);
        }
        if (RightArrow != null) {
          RightArrow.Hide(false);
        }
        if (UpArrow != null) {
          UpArrow.Hide(true);
        }
        if (DownArrow != null) {
          DownArrow.Hide(true);
        }
        break;


      case HintPromptAnchor.MiniBoss:
      case HintPromptAnchor.Boss:
      case HintPromptAnchor.Bottom:
        if (DownAnchor != null) {
          // Boss and MiniBoss use the down anchor shifted by a fraction of the left anchor's
          // position: 0.75 for Boss and 0.33 for MiniBoss.
          anchorLocalPos = DownAnchor.transform.localPosition +
            (_hintPromptAnchor == HintPromptAnchor.MiniBoss ? LeftAnchor.transform.localPosition * 0.33f :
              (_hintPromptAnchor == HintPromptAnchor.Boss ? LeftAnchor.transform.localPosition * 0.75f : Vector3.zero));
        }

        if (LeftArrow != null) {
          LeftArrow.Hide(true);
        }
        if (RightArrow != null) {
          RightArrow.Hide(true);
        }
        if (UpArrow != null) {
          UpArrow.Hide(true);
        }
        if (DownArrow != null) {
          DownArrow.Hide(false);
        }

        break;
    }

    // The whole placement block runs only when the anchor object has changed since the last
    // layout.
    if (AnchorObject != null && _lastUIGameObject != AnchorObject) {
      if (_lastUIGameObject != AnchorObject) {
        _lastUIGameObject = AnchorObject;
        // Example: a single collider centred on the target with size 100x40 gives xMin -50, xMax
        // 50, yMin -20 and yMax 20.
        _uiGameObjectRect = new Rect();

        //Figure out our dimensions, so we don't bury ourselves
        BoxCollider[] boxColliders = AnchorObject.GetComponentsInChildren<BoxCollider>(false);

        foreach (BoxCollider src in boxColliders) {
          Vector3 toBox = src.transform.position - AnchorObject.transform.position;
          _uiGameObjectRect.xMin = Mathf.Min(_uiGameObjectRect.xMin, toBox.x + src.center.x - src.size.x / 2);
          _uiGameObjectRect.yMin = Mathf.Min(_uiGameObjectRect.yMin, toBox.y + src.center.y - src.size.y / 2);
          _uiGameObjectRect.xMax = Mathf.Max(_uiGameObjectRect.xMax, toBox.x + src.center.x + src.size.x / 2);
          _uiGameObjectRect.yMax = Mathf.Max(_uiGameObjectRect.yMax, toBox.y + src.center.y + src.size.y / 2);
        }

        //Not click instance, confine to GameUINoInput
        if (AnchorObject.layer == LayerMask.NameToLayer("GameUI")) {
          MoveToLayer(gameObject.transform, _clicked != null ? LayerMask.NameToLayer("GameUI") : LayerMask.NameToLayer("GameUINoInput"));
          _z = -10;
        }
        else {
          MoveToLayer(gameObject.transform, LayerMask.NameToLayer("WorldUI"));
          _z = -200;
        }
      }

      Vector3 startPos = anchorLocalPos;

      // Moves the anchor point onto the facing edge of the target's bounds. For example, Bottom
      // with DownAnchor at (0,-60), yMax 20 and no offset gives a final y of 80, so the down
      // anchor lands at 20, the target's top edge. Sides without a case put the anchor point on
      // the target's origin plus the offset.
      switch (_hintPromptAnchor) {
        case HintPromptAnchor.Top:
          startPos.x -= (_uiGameObjectRect.xMin + _uiGameObjectRect.xMax) / 2;
          startPos.y -= (_uiGameObjectRect.yMin);
          break;
        case HintPromptAnchor.Left:
          startPos.x -= (_uiGameObjectRect.xMax);
          startPos.y -= (_uiGameObjectRect.yMin + _uiGameObjectRect.yMax) / 2;
          break;
        case HintPromptAnchor.Right:
          startPos.x -= (_uiGameObjectRect.xMin);
          startPos.y -= (_uiGameObjectRect.yMin + _uiGameObjectRect.yMax) / 2;
          break;
        case HintPromptAnchor.Bottom:
          startPos.x -= (_uiGameObjectRect.xMin + _uiGameObjectRect.xMax) / 2;
          startPos.y -= (_uiGameObjectRect.yMax);
          break;
      }

      // Parenting under the target makes the prompt follow it; the position below is in the
      // target's local space and truncated to whole units.
      transform.parent = AnchorObject.transform;
      transform.localPosition = new Vector3((int)-(startPos.x - _offset.x), (int)-(startPos.y - _offset.y), _z);
    }

    BackAutosize.SetReady(Vector3.zero);
  }

  /// <summary>
  /// The outward leg moves toward _bounceVector with a quadratic ease over _bounceTiming. The
  /// return leg is linear and takes half that time. Every outward leg after the first waits four
  /// times _bounceTiming first, so 0.25 gives 0.25s out, 0.125s back and a 1s pause. Each leg's
  /// completion callback starts the other leg.
  /// </summary>
  private void DoBounceAnimation(bool outward, bool initial) {
    Vector3 toPoint = outward ? _bounceVector : Vector3.zero;
    float time = outward ? _bounceTiming : _bounceTiming / 2;
    float delay = outward && !initial ? _bounceTiming * 4 : 0;

    if (outward) {
      AnimatePosition.Do(BounceNode, EZAnimation.ANIM_MODE.To, toPoint,
      new EZAnimation.Interpolator(EZAnimation.quadraticIn), time, delay, null, (a => DoBounceAnimation(false, false)));
    }
    else {
      AnimatePosition.Do(BounceNode, EZAnimation.ANIM_MODE.To, toPoint,
      new EZAnimation.Interpolator(EZAnimation.linear), time, delay, null, (a => DoBounceAnimation(true, false)));
    }
  }

  /// <summary>
  /// Set even when the bounce distance is zero, so Update stops checking the timer and the mouse.
  /// </summary>
  private bool _bounceStarted;
  private float _bounceStartTime;

  private void StartBounceAnimation() {
    if (_bounceStarted) {
      return;
    }

    _bounceStarted = true;

    if (_bounceDistance == 0) {
      return;
    }

    DoBounceAnimation(true, true);
  }

  [UsedImplicitly]
  private void Update() {
    // Layout is deferred to the first Update so that Start has cached the base positions and
    // Setup's values are in place.
    if (!_isSetup) {
      DoSetup();
      _isSetup = true;
    }
    if (!_clickDrag && Input.GetKeyDown(KeyCode.Space)) {
      OnClicked();
    }

    if (_isSetup && _clickDrag) {
      // In drag mode, the click fires on a left release only after the camera centre has moved
      // more than a squared distance of 1.5 from where it was at the first press. Clearing
      // _clickDrag first keeps the click from firing again.
      if (Input.GetMouseButtonDown(0) && _camLoc == null) {
        _camLoc = Globals.GameInstance.CameraController.ScreenCenter();
      }

      if (_camLoc != null) {
        WorldLoc camLoc = Globals.GameInstance.CameraController.ScreenCenter();
        if (camLoc.DistanceSquared(_camLoc) > 1.5) {
          _clickDragSatisfied = true;
        }
      }

      if (_clickDragSatisfied && Input.GetMouseButtonUp(0)) {
        _clickDrag = false;
        OnClicked();
      }
    }

    // The bounce starts when the delay runs out or at the first left or right mouse press,
    // whichever comes first.
    if (!_bounceStarted) {
      if (Time.time >= _bounceStartTime + _bounceDelay) {
        StartBounceAnimation();
      }

      if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
        StartBounceAnimation();
      }
    }
  }

}
