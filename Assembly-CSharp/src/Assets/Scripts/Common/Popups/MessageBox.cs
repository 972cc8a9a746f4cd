/*
 * A message box window with up to three buttons: Back confirms, while Cancel and Decline run their
 * own callbacks, and each handler releases the window after its callback. Buttons are bound by
 * handler name, and any button missing from the prefab is skipped. SetText prepares the optional
 * autosizing background before the text changes, and the first Update passes the screen offset to
 * it, so SetScreenOffset has to be called before that frame.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class MessageBox : WindowWithOverlay
{
    [UsedImplicitly] public SpriteText Caption;
    [UsedImplicitly] public SpriteText Body;
    [UsedImplicitly] public BTButton Back;
    [UsedImplicitly] public BTButton Cancel;
    [UsedImplicitly] public BTButton Decline;
    [UsedImplicitly] public BackAutosize BackAutosize;

    private Action _callback;
    private Action _cancelCallback;
    private Action _declineCallback;
    private bool _isReadyCompleted;
    /// <summary>
    /// Read only once, on the first Update; setting it later has no effect on the layout.
    /// </summary>
    private Vector3 _screenOffset = Vector3.zero;

    public void SetText(string caption, string value, string buttonText)
    {
        if (BackAutosize != null)
        {
            // Runs before the caption and body change, so the background is prepared for the new
            // text.
            BackAutosize.DoPrep();
        }

        Caption.Text = caption;
        Body.Text = value;
        if (Back != null)
        {
            Back.Text = buttonText;
        }
    }

    public void SetCancelCallbackAndText(string text, Action callback)
    {
        _cancelCallback = callback;
        if (Cancel != null)
        {
            Cancel.scriptWithMethodToInvoke = this;
            Cancel.methodToInvoke = "OnCancel";
            Cancel.Text = text;
        }
    }

    public void SetDeclineCallbackAndText(string text, Action callback)
    {
        _declineCallback = callback;
        if (Decline != null)
        {
            Decline.scriptWithMethodToInvoke = this;
            Decline.methodToInvoke = "OnDecline";
            Decline.Text = text;
        }
    }

    /// <summary>
    /// Binds every button that exists to its handler but stores only the confirm callback. A Cancel
    /// or Decline with no stored callback just releases the window.
    /// </summary>
    public void SetCallback(Action callback)
    {
        if (Cancel != null)
        {
            Cancel.scriptWithMethodToInvoke = this;
            Cancel.methodToInvoke = "OnCancel";
        }

        if (Back != null)
        {
            Back.scriptWithMethodToInvoke = this;
            Back.methodToInvoke = "OnOKClicked";
        }

        if (Decline != null)
        {
            Decline.scriptWithMethodToInvoke = this;
            Decline.methodToInvoke = "OnDecline";
        }
        _callback = callback;
    }

    public void SetScreenOffset(Vector3 screenOffset)
    {
        _screenOffset = screenOffset;
    }

    /// <summary>
    /// Dismissing counts as cancelling, so the cancel callback runs if one was set.
    /// </summary>
    public void Dismiss()
    {
        OnCancel();
    }

    [UsedImplicitly]
    public void OnOKClicked()
    {
        if (_callback != null)
        {
            _callback();
        }

        Release();
    }
    
    [UsedImplicitly]
    public void OnCancel()
    {
        if (_cancelCallback != null)
        {
            _cancelCallback();
        }

        Release();
    }
    
    [UsedImplicitly]
    public void OnDecline()
    {
        if (_declineCallback != null)
        {
            _declineCallback();
        }

        Release();
    }

    [UsedImplicitly]
    public override void Update()
    {
        base.Update();
        // Readiness work happens once; later frames only run the base update.
        if (_isReadyCompleted)
        {
            return;
        }

        if (BackAutosize != null)
        {
            BackAutosize.SetReady(_screenOffset);
        }

        _isReadyCompleted = true;
    }
}
