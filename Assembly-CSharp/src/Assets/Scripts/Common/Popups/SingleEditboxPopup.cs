/*
 * An edit box popup. The initial value is stored and applied to the child field found in Start,
 * which also takes focus, and onNameChange passes the field's text to the callback and releases
 * the window.
 */
using System;
using UnityEngine;

public class SingleEditboxPopup : WindowWithOverlay
{
    private UITextField _textField;
    private string _initialValue;
    private Action<string> _callback;

    private void Start()
    {
        // The child path must match the prefab, or the lookup fails.
        _textField = transform.Find("Back/NameEdit").GetComponent<UITextField>();
        _textField.Text = _initialValue;
        UIManager.instance.FocusObject = _textField;
    }

    /// <summary>
    /// If called before Start, the value is only stored; after Start it is also written to the
    /// field.
    /// </summary>
    public void SetText(string value)
    {
        _initialValue = value;
        if (_textField != null)
        {
            _textField.Text = value;
        }
    }

    public void SetCallback(Action<string> callback)
    {
        _callback = callback;
    }

    public void onNameChange()
    {
        // Requires Start to have found the field.
        Assert.Test(_textField != null);
        if (_callback != null)
        {
            _callback(_textField.Text);
        }
        
        Release();
    }
}
