/*
 * Signs a player in with email and password through the connection manager and links to the
 * registration and forgot-password panels. Start binds the buttons by method-name strings, fills
 * the fields through Reset, and gives both fields an input filter and a focus handler. Guests get
 * empty fields, while other players get the last login email and password. Update clears each
 * field's warning while it has focus and toggles focus between the two fields on Tab. The login
 * callback routes a server error to the password or email warning by its leading word.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

public class LoginPanel : WindowWithOverlay {

    [UsedImplicitly]
    public UITextField EmailEntry;
    
    [UsedImplicitly]
    public UITextField PasswordEntry;

    [UsedImplicitly]
    public BTButton SignInButton;

    [UsedImplicitly]
    public BTButton CancelButton;

    [UsedImplicitly]
    public UIActionBtn RegisterButton;

    [UsedImplicitly]
    public UIActionBtn ForgotPasswordButton;

    [UsedImplicitly]
    public SpriteText EmailWarning;

    [UsedImplicitly]
    public SpriteText PasswordWarning;

    [UsedImplicitly]
    public PackedSprite Spinner;

    [UsedImplicitly]
    public SpriteText RegisterText;

    [UsedImplicitly]
    public SpriteText ForgotPasswordText;

    /// <summary>
    /// Captured from RegisterText only and used as the base color for both link texts.
    /// </summary>
    private Color _baseColor;

    [UsedImplicitly]
    public float HoverTintMultiplier = 1.2f;

	[UsedImplicitly]
    private void Start() {
		EmailWarning.Text = string.Empty;
		PasswordWarning.Text = string.Empty;
        SignInButton.scriptWithMethodToInvoke = this;
        SignInButton.methodToInvoke = "OnSignIn";
        CancelButton.scriptWithMethodToInvoke = this;
        CancelButton.methodToInvoke = "OnCancel";
        RegisterButton.scriptWithMethodToInvoke = this;
        RegisterButton.methodToInvoke = "OnRegister";
        ForgotPasswordButton.scriptWithMethodToInvoke = this;
        ForgotPasswordButton.methodToInvoke = "OnForgotPassword";
        Reset();
		EmailEntry.SetValidationDelegate(OnInput);
        EmailEntry.SetFocusDelegate(OnFocus);
		PasswordEntry.SetValidationDelegate(OnInput);
        PasswordEntry.SetFocusDelegate(OnFocus);
        _baseColor = RegisterText.Color;
        RegisterButton.AddInputDelegate(OnMouseEnterRegister);
        ForgotPasswordButton.AddInputDelegate(OnMouseEnterForgotPassword);
    }

    private void OnMouseEnterRegister(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            RegisterText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            RegisterText.Color = _baseColor;
        }
    }

    private void OnMouseEnterForgotPassword(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            ForgotPasswordText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            ForgotPasswordText.Color = _baseColor;
        }
    }

	override public void Update() {
		base.Update();
		// Warnings clear on focus, so a login error stays visible until the user returns to that
		// field.
		if (ReferenceEquals(UIManager.instance.FocusObject, EmailEntry)) {
			EmailWarning.Text = string.Empty;
			if (Input.GetKeyUp(KeyCode.Tab)) {
				UIManager.instance.FocusObject = PasswordEntry;
			}
		}
		else if (ReferenceEquals(UIManager.instance.FocusObject, PasswordEntry)) {
			PasswordWarning.Text = string.Empty;
			if (Input.GetKeyUp(KeyCode.Tab)) {
				UIManager.instance.FocusObject = EmailEntry;
			}
		}
	}

	private void Reset() {
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest) {
            EmailEntry.Text = string.Empty;
            PasswordEntry.Text = string.Empty;
        }
        else {
            // A null stored email falls back to the text "Your Name", and a null stored password
            // to an empty field.
            EmailEntry.Text = Globals.ConnectionMgr.LastLoginEmail ?? "Your Name";
            PasswordEntry.Text = Globals.ConnectionMgr.LastLoginPassword ?? string.Empty;
        }
    }
    
    /// <summary>
    /// Attached to both fields; it empties whichever field takes focus, each time it does, so
    /// prefilled text is cleared on click. The cast relies on this delegate being set only on
    /// UITextField objects.
    /// </summary>
    private void OnFocus(IUIObject focusObject) {
        UITextField field = focusObject as UITextField;
        field.Text = string.Empty;
    }
	
    /// <summary>
    /// Static because it uses no panel state; it only filters and never schedules a validation.
    /// </summary>
    private static string OnInput(UITextField field, string text, ref int id) {
		// prevent spaces, linebreaks and tabs
        text = text.Replace(" ", string.Empty);
		text = text.Replace("\n", string.Empty);
		text = text.Replace("\r", string.Empty);
		text = text.Replace("\t", string.Empty);
		return text;
	}
     
	[UsedImplicitly]
    public void OnRegister() {
        Globals.WindowMgr.HideSubWindow("Login");
        Globals.WindowMgr.ShowSubWindow("Register");
    }

	[UsedImplicitly]
    public void OnForgotPassword() {
        Globals.WindowMgr.HideSubWindow("Login");
        Globals.WindowMgr.ShowSubWindow("ForgotPassword");
    }
     
    public void OnSignIn() {
        // The spinner is shown for the request and hidden first thing in the callback.
        Spinner.Hide(false);
        Globals.ConnectionMgr.Login(EmailEntry.Text, PasswordEntry.Text, (success, error) => {
            Spinner.Hide(true);
            if (success) {
                Globals.WindowMgr.HideSubWindow("Login");
            } else if (error.StartsWith("password")) {
                PasswordWarning.Text = error;
            } else {
                EmailWarning.Text = error;
            }
        });
    }

	[UsedImplicitly]
    public void OnCancel() {
        Globals.WindowMgr.HideSubWindow("Login");
    }
	
	public override void OnShow() {
		base.OnShow();
	}
}
