/*
 * Collects the old password, a new one and its retype, and submits them to the connection manager
 * after local checks. The error texts for the new and retyped fields are authored in the scene:
 * Start saves them and blanks the labels, and ValidateEntry puts them back when a check fails.
 * Typing is filtered to drop whitespace and schedules a validation shortly after, so errors can
 * appear while the user types. Update moves focus between the three fields on Tab and submits on
 * Return from the last one.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

public class ChangePasswordPanel : WindowWithOverlay {
    public UITextField OldPassword;
    public UITextField NewPassword;
    public UITextField RetypePassword;
	
    public SpriteText OldPasswordError;
    public SpriteText NewPasswordError;
    public SpriteText RetypePasswordError;

    public BTButton CancelButton;
    public BTButton SubmitButton;

    public PackedSprite Spinner;
	
	/// <summary>
	/// Original text of the new-password label, saved in Start and shown again when the new
	/// password has fewer than 6 characters.
	/// </summary>
	string _new_password_error;
	string _retype_password_error;
	
	void Start() {
        OldPasswordError.Text = string.Empty;
		_new_password_error = NewPasswordError.Text;
        NewPasswordError.Text = string.Empty;
		_retype_password_error = RetypePasswordError.Text;
        RetypePasswordError.Text = string.Empty;
		CancelButton.scriptWithMethodToInvoke = this;
		CancelButton.methodToInvoke = "OnCancel";
		SubmitButton.scriptWithMethodToInvoke = this;
		SubmitButton.methodToInvoke = "OnSubmit";
        OldPassword.SetValidationDelegate(OnInput);
        NewPassword.SetValidationDelegate(OnInput);
        RetypePassword.SetValidationDelegate(OnInput);
	}

    override public void Update() {
		base.Update();
        // Tab moves from old to new, from new to retype, and wraps from retype back to old. Return
        // on the old field also advances, and Return on the retype field submits.
        if (ReferenceEquals(UIManager.instance.FocusObject, OldPassword)) {
            if (Input.GetKeyUp(KeyCode.Tab) || Input.GetKeyUp(KeyCode.Return)) {
                UIManager.instance.FocusObject = NewPassword;
            }
        }
        else if (ReferenceEquals(UIManager.instance.FocusObject, NewPassword)) {
            if (Input.GetKeyUp(KeyCode.Tab)) {
                UIManager.instance.FocusObject = RetypePassword;
            }
        }
        else if (ReferenceEquals(UIManager.instance.FocusObject, RetypePassword)) {
            if (Input.GetKeyUp(KeyCode.Tab)) {
                UIManager.instance.FocusObject = OldPassword;
            }
            else if (Input.GetKeyUp(KeyCode.Return)) {
                OnSubmit();
            }
        }
    }

    /// <summary>
    /// Removes spaces, newlines, carriage returns and tabs, then queues ValidateEntry 0.1 seconds
    /// later unless a call is already queued, so a burst of keystrokes triggers a single check.
    /// Invoke looks the method up by name, so renaming ValidateEntry means changing this string
    /// too.
    /// </summary>
    private string OnInput(UITextField field, string text, ref int id) {
        text = text.Replace(" ", string.Empty);
        text = text.Replace("\n", string.Empty);
        text = text.Replace("\r", string.Empty);
        text = text.Replace("\t", string.Empty);
        if (!IsInvoking("ValidateEntry")) {
            Invoke("ValidateEntry", 0.1f);
        }
        return text;
    }

    public void OnCancel() {
        Globals.WindowMgr.HideSubWindow("ChangePassword");
    }

    public void OnSubmit() {
        Spinner.Hide(false);

        // The spinner is shown before validation and hidden again at once if validation fails.
        if (ValidateEntry()) {
            Globals.ConnectionMgr.ChangePassword(OldPassword.Text, NewPassword.Text, (success, error) => {
                Spinner.Hide(true);
                if (success) {
                    Globals.WindowMgr.HideSubWindow("ChangePassword");
                }
                else {
                    // Any server error is shown under the old-password field, whatever its cause.
                    OldPasswordError.Text = error;
                }
            });
        }
        else {
            Spinner.Hide(true);
        }
    }
	
	/// <summary>
	/// Length is checked before the match, so at most one error is set per call. "abc" typed twice
	/// fails on length, while "abcdef" against "abcdeg" fails on the match.
	/// </summary>
	bool ValidateEntry() {
        if (NewPassword.Text.Length < 6) {
            NewPasswordError.Text = _new_password_error;
            return false;
        }
        if (NewPassword.Text != RetypePassword.Text) {
            RetypePasswordError.Text = _retype_password_error;
            return false;
        }
		return true;
	}
}
