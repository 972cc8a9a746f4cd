/*
 * Decides each frame which mouseover, if any, should show a tooltip and drives the matching
 * display. The pointer listener records the UI target, the last input event and the time of the
 * last press; Update consumes these, first hiding the tooltip during a recent press or a pending
 * player action. If no UI object is under the pointer, registered non-UI handlers are asked in
 * order; otherwise the Mouseover component on the target is used. SetMouseover follows redirects,
 * hides the previous tooltip and shows the new one through a display looked up by the mouseover's
 * display type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class MouseoverMgr : MonoBehaviour
{
    /// <summary>
    /// Seconds after a press on the UI camera during which tooltips stay hidden.
    /// </summary>
    private const float DownTimeDelay = 1.0f;
    
    [UsedImplicitly]
    public UIManager UIManager;
    
    [UsedImplicitly]
    public Camera UICamera;

    [UsedImplicitly]
    public List<MouseoverDisplayEntry> DisplayPrefabs = new List<MouseoverDisplayEntry>();
    /// <summary>
    /// Built in Start from DisplayPrefabs; a repeated key keeps the last entry.
    /// </summary>
    private readonly Dictionary<string, MouseoverDisplayEntry> _displayPrefabLookup = new Dictionary<string, MouseoverDisplayEntry>();

    private readonly List<NonUIMouseoverHandler> _nonUIMouseoverHandlers = new List<NonUIMouseoverHandler>();

    private Mouseover _currMouseover;
    private MouseoverDisplay _currMouseoverDisplay;
    private Vector3 _lastPos;
    /// <summary>
    /// True only when the cursor did not move since last frame and a tooltip is showing, so the
    /// current tooltip is kept without rechecking.
    /// </summary>
    private bool _mouseStill;
    private IUIObject _uiTargetObject;
    private POINTER_INFO.INPUT_EVENT _lastInputEvent;
    private float _timeLastDown;

    public bool MouseoversEnabled { get; private set; }

    public void AddNonUIMouseoverHandler(NonUIMouseoverHandler handler)
    {
        _nonUIMouseoverHandlers.Add(handler);
    }

    public void RemoveNonUIMouseoverHandler(NonUIMouseoverHandler handler)
    {
        _nonUIMouseoverHandlers.Remove(handler);
    }

    public void EnableMouseovers()
    {
        MouseoversEnabled = true;
    }

    public void DisableMouseovers()
    {
        MouseoversEnabled = false;
        SetMouseover(null);
    }

    [UsedImplicitly]
    private void Start()
    {
        MouseoversEnabled = true;

        UIManager.AddMouseTouchPtrListener(MouseTouchListener);

        foreach (MouseoverDisplayEntry mde in DisplayPrefabs)
        {
            // Instantiates each display up front so the first hover does not create it.
            mde.GetInstance(this, UICamera);
            _displayPrefabLookup[mde.Key] = mde;
        }
    }

    public void ClearCurrentMouseover()
    {
        SetMouseover(null);
    }

    private void SetMouseover(Mouseover mouseoverInput)
    {
        Mouseover mouseover = mouseoverInput;
        // A redirect is followed one level only; the redirect target's own redirect is ignored.
        if (mouseover != null && mouseover.MouseoverRedirect != null)
            mouseover = mouseover.MouseoverRedirect;

        if (mouseover == _currMouseover)
        {
            // Nothing to do unless we need to close a old dialog.
            if (_currMouseover == null && _currMouseoverDisplay != null)
            {
                Hide(null);
                _currMouseover = null;
            }
            return;
        }

        if (_currMouseover != null)
        {
            // Hide previous tooltip.
            _currMouseover.IsActive = false;
            Hide(_currMouseover);
            _currMouseover = null;
        }

        if (mouseover != null)
        {
            // Show new tooltip.
            _currMouseover = mouseover;
            _currMouseover.IsActive = true;
            // If no display is found or the display's Setup fails, the mouseover is cleared and
            // marked inactive.
            if (!Show(_currMouseover))
            {
                _currMouseover.IsActive = false;
                _currMouseover = null;
            }
        }
    }

    private void MouseTouchListener(POINTER_INFO ptr)
    {
        if (ptr.camera == UICamera)
        {
            // Only presses on the UI camera restart the hide delay.
            if (ptr.active)
                _timeLastDown = Time.time;
            _lastInputEvent = ptr.evt;
        }

        // Keeps the first target reported since the last Update; Update clears it each frame.
        if (_uiTargetObject == null)
            _uiTargetObject = ptr.targetObj;
    }

    private void Update()
    {
        IUIObject uiTargetObject = _uiTargetObject;
        _uiTargetObject = null;

        _mouseStill = Input.mousePosition == _lastPos && _currMouseover != null;
        _lastPos = Input.mousePosition;

        // Checked before MouseoversEnabled, so a press or pending action hides the tooltip even
        // when mouseovers are disabled.
        if (Time.time < _timeLastDown + DownTimeDelay)
        {
            SetMouseover(null);
            return;
        }

        if (Globals.GameInstance != null && Globals.GameInstance.PlayerActionQueueMgr != null &&
            Globals.GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null) // Hide while movement is in progress
        {
            SetMouseover(null);
            return;
        }

        if (!MouseoversEnabled)
            return;

        if (_mouseStill)
            return;

        Mouseover mouseover = null;
        // Handlers are asked in list order and the first non-null result wins; none found clears
        // the tooltip.
        if (uiTargetObject == null) // Modal dialogs block the UI from getting mouseovers, need to check those to.
        {
            foreach (NonUIMouseoverHandler handler in _nonUIMouseoverHandlers)
            {
                mouseover = handler.CheckForMouseover();
                if (mouseover != null)
                    break;
            }
            SetMouseover(mouseover);
        }
        else
        {
            try
            {
                // Any exception from the lookup leaves mouseover null.
                mouseover = uiTargetObject.gameObject.GetComponent<Mouseover>();
            }
            catch (Exception)
            {
            }

            // Events other than MOVE and MOVE_OFF leave the current tooltip unchanged.
            switch (_lastInputEvent)
            {
                case POINTER_INFO.INPUT_EVENT.MOVE:
                    SetMouseover(mouseover);
                    break;
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    SetMouseover(null);
                    break;
            }
        }
    }

    private MouseoverDisplay GetMouseoverDisplay(string key)
    {
        if (!_displayPrefabLookup.ContainsKey(key))
            key = "default";

        MouseoverDisplayEntry mde = _displayPrefabLookup[key];
        GameObject instance = mde.GetInstance(this, UICamera);
        if (instance == null)
            return null;
        instance.transform.parent = transform;
        return instance.GetComponent<MouseoverDisplay>();
    }

    private bool Show(Mouseover mouseover)
    {
        _currMouseoverDisplay = GetMouseoverDisplay(mouseover.GetDisplayType());
        if (_currMouseoverDisplay == null)
            return false;

        mouseover.IsActive = true;
        
        // The display is still recorded as current, so a later Hide closes it, but its Show and
        // Setup are not run.
        if(mouseover.SkipStandardDisplay)
            return true;

        if (!_currMouseoverDisplay.Show(mouseover))
        {
            mouseover.IsActive = false;
            return false;
        }
        return true;
    }

    private void Hide(Mouseover mouseover)
    {
        if (mouseover != null)
            mouseover.IsActive = false;
        if (_currMouseoverDisplay != null)
        {
            _currMouseoverDisplay.Hide();
            _currMouseoverDisplay = null;
        }
    }
}
