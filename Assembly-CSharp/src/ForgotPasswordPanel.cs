/*
 * Asks for an email address and sends a password-recovery request for it through the connection
 * manager, with links back to login and on to registration. The field starts from the player's
 * stored email. Typing strips whitespace and schedules a validity check a tenth of a second later,
 * which shows or clears a warning whose text is taken from the scene in Start. IsValidEmail first
 * converts a Unicode domain to ASCII through DomainMapper, which reports failure through the
 * shared _invalid flag, and then matches the whole address against a pattern.
 */
using System.Text.RegularExpressions;
using System.Globalization;
using System;
using UnityEngine;
using JetBrains.Annotations;

public class ForgotPasswordPanel : WindowWithOverlay {
    public UITextField EmailEntry;
    public BTButton SubmitButton;
    public BTButton CancelButton;
    public SpriteText EmailWarning;
    public UIActionBtn RegisterButton;
    public SpriteText RegisterText;
    /// <summary>
    /// Scene-authored warning text, saved in Start before Reset blanks the label.
    /// </summary>
    private string _default_email_warning;
 
    /// <summary>
    /// Set by DomainMapper during the Regex.Replace call in IsValidEmail and read right after it;
    /// it is reset at the start of each IsValidEmail call.
    /// </summary>
    private bool _invalid;
    private Color _baseColor;

    public float HoverTintMultiplier = 1.2f;
	
	[UsedImplicitly]
    private void Start() {
		_default_email_warning = EmailWarning.Text;
		CancelButton.scriptWithMethodToInvoke = this;
		CancelButton.methodToInvoke = "OnCancel";
		SubmitButton.scriptWithMethodToInvoke = this;
		SubmitButton.methodToInvoke = "OnSubmit";
        RegisterButton.scriptWithMethodToInvoke = this;
        RegisterButton.methodToInvoke = "OnRegister";
        Reset();
        EmailEntry.SetValidationDelegate(OnInput);

        RegisterButton.AddInputDelegate(OnMouseEnterRegister);
        _baseColor = RegisterText.Color;
    }

    private void OnMouseEnterRegister(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            RegisterText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            RegisterText.Color = _baseColor;
        }
    }

    private void Reset() {
        EmailEntry.Text = Globals.ConnectionMgr.PlayerDescription.Email;
        EmailWarning.Text = string.Empty;
    }

	override public void Update() {
		base.Update();
		if (ReferenceEquals(UIManager.instance.FocusObject, EmailEntry)) {
			// While the field has focus, the literal placeholder "Unregistered" is cleared so the
			// user does not have to delete it.
			if (EmailEntry.Text == "Unregistered")
                EmailEntry.Text = string.Empty;
		}
	}

	private string OnInput(UITextField field, string text, ref int id) {
        text = text.Replace(" ", string.Empty);
		text = text.Replace("\n", string.Empty);
		text = text.Replace("\r", string.Empty);
		text = text.Replace("\t", string.Empty);
		if (!IsInvoking("ValidateForm")) {
			Invoke("ValidateForm", 0.1f);
		}		
		return text;
	}
    
    private bool ValidateForm() {
		// The warning is cleared first and set again only when the address fails the check.
		EmailWarning.Text = string.Empty;
        if (!IsValidEmail(EmailEntry.Text)) {
            EmailWarning.Text = _default_email_warning;
            return false;
        }
		EmailWarning.Text = string.Empty;
		return true;
	}
    
	[UsedImplicitly]
    public void OnRegister() {
        Reset();
        Globals.WindowMgr.HideSubWindow("ForgotPassword");
        Globals.WindowMgr.ShowSubWindow("Register");
    }

	[UsedImplicitly]
    public void OnCancel() {
        Reset();
        Globals.WindowMgr.HideSubWindow("ForgotPassword");
        Globals.WindowMgr.ShowSubWindow("Login");
    }

	[UsedImplicitly]
    public void OnSubmit() {
        // Nothing is sent when the address fails; the warning set by ValidateForm stays in place.
        if (ValidateForm()) {
			Globals.ConnectionMgr.RecoverPassword(EmailEntry.Text, (success, result) => {
				// The result message is shown whether or not recovery succeeded, and its ok button
				// closes this panel.
				ScheduleCallback(() => {
					PopupManager.ShowMessageBox(
						"recover password",
						result,
						() => Globals.WindowMgr.HideSubWindow("ForgotPassword"),
						PopupPriority.High,
						"ok"
					);
				}, -1f);
			});
            // Reset runs right after the request starts rather than in its callback, so the field
            // is refilled with the stored email immediately.
            Reset();
        }
    }

    private bool IsValidEmail(string strIn) {
        _invalid = false;
        if (string.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper);
        if (_invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        return Regex.IsMatch(strIn,
            @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
            @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
            RegexOptions.IgnoreCase);
    }
    
    /// <summary>
    /// IdnMapping.GetAscii throws ArgumentException for a domain it cannot convert; that sets
    /// _invalid and leaves the domain as typed, and IsValidEmail then returns false.
    /// </summary>
    private string DomainMapper(Match match) {
        IdnMapping idn = new IdnMapping();
        string domainName = match.Groups[2].Value;
        try {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException) {
            _invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
	
	public override void OnShow() {
		base.OnShow();
	}
}
