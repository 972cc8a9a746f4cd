/*
 * A popup with one text entry. Setup clears the field, hooks a validator that strips whitespace
 * from input, and binds the submit and optional cancel buttons to handlers by name. Submit passes
 * the entered text to the submit callback, while cancel or Dismiss runs the cancel callback; both
 * then release the popup.
 */
using System;
using UnityEngine;

public class InviteEntryPopup : WindowWithOverlay
{
    public SpriteText EntryLabel;
    public UITextField Entry;
    public BTButton Submit;
    public BTButton Cancel;

    private Action<string> _callback;
    private Action _cancelCallback;
    private bool _isReadyCompleted;

    public void SetScreenOffset(Vector3 screenOffset)
    {
    }

    public void Setup(string text, Action<string> submitCallback, Action cancelCallback)
    {
        Entry.Text = string.Empty;
        // The validator runs on typed input, so the stored text never contains spaces, newlines,
        // carriage returns or tabs.
        Entry.SetValidationDelegate(OnInput);
        Entry.SetFocusDelegate(OnFocus);

        EntryLabel.Text = text;
        _callback = submitCallback;
        Submit.scriptWithMethodToInvoke = this;
        // The button calls the handler by its string name, so renaming OnOKClicked would silently
        // break the binding.
        Submit.methodToInvoke = "OnOKClicked";

        _cancelCallback = cancelCallback;
        if (Cancel != null)
        {
            Cancel.scriptWithMethodToInvoke = this;
            Cancel.methodToInvoke = "OnCancel";
        }
    }

    private void OnFocus(IUIObject focusObject)
    {
        // Focusing the field empties it and discards any text already entered.
        var action = focusObject as UITextField;
        action.Text = string.Empty;
    }

    private static string OnInput(UITextField field, string text, ref int id)
    {
        // Each whitespace kind is removed in turn, so typing "ab c" leaves "abc".
        text = text.Replace(" ", string.Empty);
        text = text.Replace("\n", string.Empty);
        text = text.Replace("\r", string.Empty);
        text = text.Replace("\t", string.Empty);
        return text;
    }

    public void Dismiss()
    {
        // Dismissing counts as cancelling, so the cancel callback runs if one was given.
        OnCancel();
    }

    public void OnOKClicked()
    {
        if (_callback != null)
        {
            _callback(Entry.Text);
        }

        Release();
    }

    public void OnCancel()
    {
        if (_cancelCallback != null)
        {
            _cancelCallback();
        }

        Release();
    }

    public override void Update()
    {
        base.Update();
        if (_isReadyCompleted)
        {
            return;
        }

        _isReadyCompleted = true;
    }
}
