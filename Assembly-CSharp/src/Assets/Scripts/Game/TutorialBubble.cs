/*
 * Shows a tutorial bubble that sizes itself to its text, fades in, waits, fades out and destroys
 * itself. Values passed to Setup take effect only if Setup runs before the first Update, because
 * that frame reads the text, parent and options to lay the bubble out. Update then runs a small
 * state machine: FadeIn and FadeOut each take 0.3 seconds, and Hold either times out after the
 * duration or, for a modal bubble, waits for OnClicked. A modal bubble also builds a screen-wide
 * click catcher whose button calls OnClicked, and each click runs the completed callback.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;

public class TutorialBubble : MonoBehaviour
{
    private const float FADE_TIMING = 0.3f; // Seconds

    private enum Phase
    {
        None,     // One-time Setup
        FadeIn,   // Fading In
        Hold,     // Holding
        FadeOut,  // Fading Out
    }

    [UsedImplicitly] public BTButton BackSprite;
    [UsedImplicitly] public SpriteText SpriteText;
    [UsedImplicitly] public SpriteText OKText;
    /// <summary>
    /// Pixel sizes as authored in the prefab, captured before the text changes so the growth of
    /// each text can be measured against them.
    /// </summary>
    private float _origBackHeight;
    private float _origSpriteTextHeight;
    private float _origBackWidth;
    private float _origSpriteTextWidth;

    // After Setup()
    private string _text = "Testing...";
    private string _okText = "(OK)";
    private float _duration = 200.0f;
    private float _startTime = 0.0f;

    private Transform _mgrTranform;
    private GameObject _parent;
    private float _heightOffset;
    private Action<TutorialBubble> _completed;

    private bool _makeModal;
    private GameObject _modalOverlay;

    public void Setup(Transform mgrTransform, GameObject parent, string text, string okText, float duration, float heightOffset, bool makeModal, Action<TutorialBubble> completed)
    {
        _mgrTranform = mgrTransform;
        _parent = parent;
        _text = text;
        _okText = okText;
        _duration = duration;
        _heightOffset = heightOffset;
        _makeModal = makeModal;
        _completed = completed;
    }

    private Phase _phase = Phase.None;

    [UsedImplicitly]
    private void Start()
    {
        // Everything starts hidden, so nothing shows with prefab text before the first Update lays
        // the bubble out.
        BackSprite.Hide(true);
        SpriteText.Hide(true);
        OKText.Hide(true);
    }

    [UsedImplicitly]
    public void OnClicked()
    {
        // Only a modal bubble starts fading out on a click; a non-modal one just reports the click
        // and keeps its own timing.
        if (_makeModal)
        {
            _phase = Phase.FadeOut;
            _startTime = Time.time;

            if (_modalOverlay != null)
            {
                Destroy(_modalOverlay);
                _modalOverlay = null;
            }
        }

        if (_completed != null)
            _completed(this);
    }

    private void SetupDisplay()
    {
        // Rearrange to be Underneath this HintPrompt's gameobject
        if (_parent != null)
        {
            transform.parent = _parent.transform;
            transform.localPosition = Vector3.zero;
        }

        _origBackHeight = BackSprite.PixelSize.y;
        _origSpriteTextHeight = SpriteText.PixelSize.y;
        _origBackWidth = BackSprite.PixelSize.x;
        _origSpriteTextWidth = SpriteText.PixelSize.x;

        // Sizes are read before Text is assigned, so the growth caused by the new text can be
        // taken from the difference.
        float origOKTextWidth = OKText.PixelSize.x;
        float origOKTextHeight = OKText.PixelSize.y;

        SpriteText.Text = _text;

        if (_okText != null)
            OKText.Text = _okText;

        float newOKTextWidth = _okText == null ? 0.0f : OKText.PixelSize.x;
        float newOKTextHeight = _okText == null ? 0.0f : OKText.PixelSize.y;

       
        // The background grows by as much as the texts grew. For example, a 200-wide back whose
        // message widens from 150 to 190 and whose 30-wide OK text is dropped (null gives 0) ends
        // up 200 + 40 - 30 = 210 wide.
        float yPadding = _origBackHeight + (SpriteText.PixelSize.y - _origSpriteTextHeight) + (newOKTextHeight - origOKTextHeight);
        float xPadding = _origBackWidth + (SpriteText.PixelSize.x - _origSpriteTextWidth) + (newOKTextWidth - origOKTextWidth);

        BackSprite.SetSizeOnScreen((int)xPadding, (int)yPadding);
        BackSprite.Start(); // Hack to rewrap the 9grid

        float dOrigX = xPadding - _origBackWidth;
        float dOrigY = yPadding - _origBackHeight;

        // Now a Bunch of Manual Adjustments.
        // So we want the upper left to be the same, if the size changes
        Vector3 origLoc = BackSprite.transform.localPosition;
        // The back moves left by the width growth and up by the height growth plus the caller's
        // offset, and the OK text moves the opposite way; the int casts truncate positions to
        // whole units.
        Vector3 loc = new Vector3((int)(origLoc.x - dOrigX), (int)(origLoc.y + dOrigY + _heightOffset), origLoc.z);
        BackSprite.transform.localPosition = loc;

        // Also adjust ok text (d offset)
        Vector3 okOrigLoc = OKText.transform.localPosition;
        Vector3 okLoc = new Vector3((int)(okOrigLoc.x + dOrigX), (int)(okOrigLoc.y - dOrigY), okOrigLoc.z);
        OKText.transform.localPosition = okLoc;

        if (_makeModal)
        {
            // The overlay sits under the manager transform at z 10000 with a 20000 by 20000
            // trigger box, and its UIButton invokes OnClicked by name on this bubble.
            _modalOverlay = new GameObject("TutorialBubbleModalOverlay");
            _modalOverlay.transform.parent = _mgrTranform;
            _modalOverlay.transform.localPosition = new Vector3(0.0f, 0.0f, 10000.0f);
            _modalOverlay.layer = gameObject.layer;

            BoxCollider bc = _modalOverlay.AddComponent<BoxCollider>();
            if (bc != null)
            {
                bc.extents = new Vector3(20000.0f, 20000.0f);
                bc.isTrigger = true;
            }

            UIButton uiButton = _modalOverlay.AddComponent<UIButton>();
            uiButton.scriptWithMethodToInvoke = this;
            uiButton.methodToInvoke = "OnClicked";
        }
    }

    private void SetAlpha(float alpha)
    {
        BackSprite.Color = new Color(BackSprite.Color.r, BackSprite.Color.g, BackSprite.Color.b, alpha);
        SpriteText.Color = new Color(SpriteText.Color.r, SpriteText.Color.g, SpriteText.Color.b, alpha);

        if (_okText != null)
            OKText.Color = new Color(OKText.Color.r, OKText.Color.g, OKText.Color.b, alpha);
    }

    [UsedImplicitly]
    private void Update()
    {
        if (_phase == Phase.None)
        {
            BackSprite.Hide(false);
            SpriteText.Hide(false);

            if (_okText != null)
                OKText.Hide(false);

            SetupDisplay();

            _phase = Phase.FadeIn;
            _startTime = Time.time;
        }

        switch (_phase)
        {
            case Phase.FadeIn:
            {
                // Alpha is the elapsed time over 0.3 seconds, clamped, so a fade that is 0.15
                // seconds old gives 0.5.
                float alpha = Mathf.Clamp01((Time.time - _startTime) / FADE_TIMING);
                SetAlpha(alpha);

                if (alpha >= 1.0f)
                {
                    // A zero duration on a non-modal bubble skips Hold and starts fading out right
                    // away.
                    _phase = _duration != 0f || _makeModal ? Phase.Hold : Phase.FadeOut;
                    _startTime = Time.time;
                }
            } break;

            case Phase.Hold:
            {
                // A negative duration on a non-modal bubble never leaves Hold, and neither does a
                // modal bubble until it is clicked.
                if (_duration > 0.0f && !_makeModal) // Do not auto fade away modals
                {
                    float alpha = Mathf.Clamp01((Time.time - _startTime) / _duration);

                    if (alpha >= 1.0f)
                    {
                        _phase = Phase.FadeOut;
                        _startTime = Time.time;
                    }
                }
            } break;

            case Phase.FadeOut:
            {
                float alpha = Mathf.Clamp01((Time.time - _startTime) / FADE_TIMING);
                SetAlpha(1.0f - alpha);

                // Destroying the GameObject ends the bubble; the completed callback is not called
                // from here.
                if (alpha >= 1.0f)
                    Destroy(gameObject);
            } break;
        }
    }
}
