/*
 * Registration form window. Start caches the warning texts set on the panel, then blanks them and
 * wires the buttons by method name and each text field through a validation delegate. Every edit
 * passes through OnInput, which strips spaces and control characters and schedules ValidateForm
 * shortly after, so warnings appear while typing. ValidateForm checks the email, the password
 * length, the retyped password and the terms toggle in that order. OnRegister runs the same check,
 * then sends the credentials through the connection manager and either hides the window or shows
 * the server error. Reset returns the form to its starting state whenever the panel is left.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

public class RegistrationPanel : WindowWithOverlay
{
	public UITextField EmailEntry;
	public UITextField PasswordEntry;
	public UITextField RetypePasswordEntry;
	
	public BTButton RegisterButton;
	public BTButton CancelButton;
	public SpriteText EmailWarning;
	public SpriteText PasswordWarning;
	public SpriteText RetypePasswordWarning;
	public SpriteText TermsWarning;

	public UIActionBtn LoginButton;
	
	public UIActionBtn TermsButton;
	public UIActionBtn PrivacyButton;
	public UIStateToggleBtn AcceptsTerms;

	/// <summary>
	/// Passwords shorter than this fail ValidateForm; with a value of 0 an empty password passes,
	/// since 0 &lt; 0 is false.
	/// </summary>
	public int MinPasswordLength;

	public PackedSprite Spinner;
	
	public SpriteText LoginText;
	public SpriteText TermsText;
	public SpriteText PrivacyText;
	/// <summary>
	/// Each RGB channel of the captured base color is scaled by this while hovering; e.g. 0.5
	/// becomes 0.6 with the default 1.2.
	/// </summary>
	public float HoverTintMultiplier = 1.2f;

	public SpriteText Subtitle;
	
	/// <summary>
	/// Captured from LoginText at the end of Start and restored on hover-off by all three link
	/// handlers, so the terms and privacy texts also return to LoginText's color.
	/// </summary>
	private Color _baseColor;
	
	/// <summary>
	/// These hold the messages set on the warning texts before Start clears them; ValidateForm puts
	/// them back when a check fails.
	/// </summary>
	private string _defaultEmailWarning;
	private string _defaultPasswordWarning;
	private string _defaultRetypePasswordWarning;
	private string _defaultTermsWarning;
    /// <summary>
    /// Set by DomainMapper when the domain cannot be converted; IsValidEmail resets it at the start
    /// of each check.
    /// </summary>
    private bool _invalid;

	[UsedImplicitly]
	private void Start()
	{
		// These reads must come before the warnings are blanked below, or the messages would be
		// lost.
		_defaultEmailWarning = EmailWarning.Text;
		_defaultPasswordWarning = PasswordWarning.Text;
		_defaultRetypePasswordWarning = RetypePasswordWarning.Text;
		_defaultTermsWarning = TermsWarning.Text;
		
		// The buttons find these handlers by their string names, so renaming OnCancel, OnRegister
		// or OnSignIn means updating these strings too.
		CancelButton.scriptWithMethodToInvoke = this;
		CancelButton.methodToInvoke = "OnCancel";
		
		RegisterButton.scriptWithMethodToInvoke = this;
		RegisterButton.methodToInvoke = "OnRegister";
		
		LoginButton.scriptWithMethodToInvoke = this;
		LoginButton.methodToInvoke = "OnSignIn";
		
		// Placeholder text: Update clears it once the email field has focus, and if it is left in
		// place IsValidEmail rejects it because it has no @.
		EmailEntry.Text = "Your email address";
		PasswordEntry.Text = string.Empty;
		RetypePasswordEntry.Text = string.Empty;
		// State 1 counts as not accepted: ValidateForm passes only when StateNum is 0.
		AcceptsTerms.SetState(1);
		
		EmailWarning.Text = string.Empty;
		PasswordWarning.Text = string.Empty;
		RetypePasswordWarning.Text = string.Empty;
		TermsWarning.Text = string.Empty;
		
		EmailEntry.SetValidationDelegate(OnInput);
		PasswordEntry.SetValidationDelegate(OnInput);
		RetypePasswordEntry.SetValidationDelegate(OnInput);
		
		AcceptsTerms.SetValueChangedDelegate(OnToggle);

		// Hover tint handlers only; clicks are routed through scriptWithMethodToInvoke.
		LoginButton.AddInputDelegate(OnMouseEnterInputDelegate);
		
		TermsButton.AddInputDelegate(OnTermsMouseEnterInputDelegate);
		TermsButton.scriptWithMethodToInvoke = this;
		
		PrivacyButton.AddInputDelegate(OnPrivacyMouseEnterInputDelegate);
		PrivacyButton.scriptWithMethodToInvoke = this;
		
		_baseColor = LoginText.Color;
	}

	private void OnMouseEnterInputDelegate(ref POINTER_INFO ptr)
	{
		// MOVE can arrive repeatedly while the pointer stays over the button, so the tint is
		// computed from _baseColor each time rather than from the current color, which keeps it
		// from compounding.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			LoginText.Color = new Color(_baseColor.r * HoverTintMultiplier,
				_baseColor.g * HoverTintMultiplier,
				_baseColor.b * HoverTintMultiplier);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			LoginText.Color = _baseColor;
		}
	}
	
	private void OnTermsMouseEnterInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			TermsText.Color = new Color(_baseColor.r * HoverTintMultiplier,
				_baseColor.g * HoverTintMultiplier,
				_baseColor.b * HoverTintMultiplier);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			TermsText.Color = _baseColor;
		}
	}
	
	private void OnPrivacyMouseEnterInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			PrivacyText.Color = new Color(_baseColor.r * HoverTintMultiplier,
				_baseColor.g * HoverTintMultiplier,
				_baseColor.b * HoverTintMultiplier);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			PrivacyText.Color = _baseColor;
		}
	}

	/// <summary>
	/// Restores the state Start sets up, plus the default subtitle, which BuyGemsPanel replaces
	/// before showing this window to guests.
	/// </summary>
	private void Reset()
	{
		Subtitle.Text = "in order to save your progress";
		
		EmailEntry.Text = "Your email address";
		PasswordEntry.Text = string.Empty;
		RetypePasswordEntry.Text = string.Empty;
		AcceptsTerms.SetState(1);
		
		EmailWarning.Text = string.Empty;
		PasswordWarning.Text = string.Empty;
		RetypePasswordWarning.Text = string.Empty;
		TermsWarning.Text = string.Empty;
	}

	/// <summary>
	/// Tab release cycles focus Email -&gt; Password -&gt; Retype -&gt; Email. The email
	/// placeholder is cleared on the first frame the email field has focus.
	/// </summary>
	public override void Update()
	{
		base.Update();

        if (ReferenceEquals(UIManager.instance.FocusObject, EmailEntry))
        {
        	// Only the exact placeholder is cleared, so an address the user typed is kept.
        	if (EmailEntry.Text == "Your email address")
        	{
        		EmailEntry.Text = string.Empty;
        	}
        	
        	if (Input.GetKeyUp(KeyCode.Tab))
        	{
        		UIManager.instance.FocusObject = PasswordEntry;
        	}
        }
		else if (ReferenceEquals(UIManager.instance.FocusObject, PasswordEntry))
        {
        	if (Input.GetKeyUp(KeyCode.Tab))
        	{
        		UIManager.instance.FocusObject = RetypePasswordEntry;
        	}
        }
		else if (ReferenceEquals(UIManager.instance.FocusObject, RetypePasswordEntry))
        {
        	if (Input.GetKeyUp(KeyCode.Tab))
        	{
        		UIManager.instance.FocusObject = EmailEntry;
        	}
        }
	}

	/// <summary>
	/// Any change of the toggle clears its warning; the next ValidateForm call checks the toggle
	/// again.
	/// </summary>
	private void OnToggle(IUIObject sender)
	{
		TermsWarning.Text = string.Empty;
	}
	
	/// <summary>
	/// Checks stop at the first failure, so at most one of the email, password and retype warnings
	/// shows; e.g. a bad email with a short password shows only the email warning. TermsWarning is
	/// not cleared here, only by OnToggle.
	/// </summary>
	private bool ValidateForm()
	{
		EmailWarning.Text = string.Empty;
		PasswordWarning.Text = string.Empty;
		RetypePasswordWarning.Text = string.Empty;

		if (!IsValidEmail(EmailEntry.Text))
		{
			EmailWarning.Text = _defaultEmailWarning;
			return false;
		}
		else
		{
			EmailWarning.Text = string.Empty;

			// Length is measured after OnInput has removed spaces and control characters.
			if (PasswordEntry.Text.Length < MinPasswordLength)
			{
				PasswordWarning.Text = _defaultPasswordWarning;
				return false;
			}
			else
			{
				PasswordWarning.Text = string.Empty;
				
				if (PasswordEntry.Text != RetypePasswordEntry.Text)
				{
					RetypePasswordWarning.Text = _defaultRetypePasswordWarning;
					return false;
				}
				else
				{
					RetypePasswordWarning.Text = string.Empty;
					
					if (AcceptsTerms.StateNum != 0)
					{
						TermsWarning.Text = _defaultTermsWarning;
						return false;
					}
					
					return true;
				}
			}
		}
	}

	[UsedImplicitly]
	public void OnSignIn()
	{
		Reset();
		
		Globals.WindowMgr.HideSubWindow("Register");
		Globals.WindowMgr.ShowSubWindow("Login");
	}
	
	[UsedImplicitly]
	public void OnCancel()
	{
		Reset();
		
		Globals.WindowMgr.HideSubWindow("Register");
	}

	[UsedImplicitly]
	public void OnRegister()
	{
		Spinner.Hide(false);
		
		// The spinner shows before validation and is hidden on both paths; on the network path the
		// callback hides it.
		bool passed = ValidateForm();
		if (passed)
		{
			// On failure the server's error text goes into the email warning slot.
			Globals.ConnectionMgr.Register(EmailEntry.Text, PasswordEntry.Text, delegate(bool success, string error)
			{
				Spinner.Hide(true);

				if (success)
				{
					Globals.WindowMgr.HideSubWindow("Register");
				}
				else
				{
					EmailWarning.Text = error;
				}
			});
		}
		else
		{
			Spinner.Hide(true);
		}
	}
	
	[UsedImplicitly]
	public void OnViewTerms()
	{
		// The web player opens the hosted page in a new browser window; other builds run the same
		// script with a relative page path.
		if (Application.isWebPlayer)
		{
			Application.ExternalEval("window.open('http://www.game.example/termsofservice.html','LanleVo Terms of Service')");
		}
		else
		{
			Application.ExternalEval("window.open('termsofservice.html','VeldeNia Terms of Service')");
		}
	}
	
	[UsedImplicitly]
	public void OnViewPrivacy()
	{
		if (Application.isWebPlayer)
		{
			Application.ExternalEval("window.open('http://www.game.example/privacypolicy.html','LanleVo Terms of Service')");
		}
		else
		{
			Application.ExternalEval("window.open('privacypolicy.html','VeldeNia Privacy Policy')");
		}
	}

    /// <summary>
    /// Validation delegate for all three fields. It returns the text without spaces or control
    /// characters and moves the caret back once per removed character; e.g. "a b" with insertPt 3
    /// gives "ab" and insertPt 2. Null input is treated as empty.
    /// </summary>
    string OnInput(UITextField field, string text, ref int insertPt)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        string accepted = string.Empty;

        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            if (c != ' ' && !char.IsControl(c))
            {
                accepted += text[i];
            }
            else
            {
                insertPt--;
            }
        }

        // The IsInvoking guard keeps rapid keystrokes from queueing more than one pending
        // ValidateForm.
        if (this != null && !IsInvoking("ValidateForm"))
        {
            // defer the validation, let the focus update first
            Invoke("ValidateForm", 0.1f);
        }

        return accepted;
    }

    /// <summary>
    /// Rejects null or empty input and converts the domain to its ASCII IDNA form through
    /// DomainMapper, failing if that conversion threw. The result must then match a local part
    /// (quoted, or starting and ending alphanumeric with no double dots) followed by dotted labels
    /// ending in a 2-17 character label, or by a bracketed four-number address.
    /// </summary>
    bool IsValidEmail(string strIn)
    {
        _invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names. 
        strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper);
        if (_invalid)
            return false;

        // Return true if strIn is in valid e-mail format. 
        return Regex.IsMatch(strIn, @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
             @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
             RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Replacement callback: it returns "@" plus the ASCII-encoded domain, or the domain unchanged
    /// with _invalid set when GetAscii throws ArgumentException.
    /// </summary>
    string DomainMapper(Match match)
    {
        // IdnMapping class with default property values. 
        IdnMapping idn = new IdnMapping();

        string domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            _invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }

    public override void OnShow()
    {
        base.OnShow();
    }

    /// <summary>
    /// Focus is cleared only when it sits in one of this form's fields, so typing and Update's Tab
    /// handling stop reaching the hidden form, while focus elsewhere is left alone.
    /// </summary>
    public override void OnHide()
    {
        if (ReferenceEquals(UIManager.instance.FocusObject, EmailEntry)
            || ReferenceEquals(UIManager.instance.FocusObject, PasswordEntry)
            || ReferenceEquals(UIManager.instance.FocusObject, RetypePasswordEntry))
        {
            UIManager.instance.FocusObject = null;
        }

        base.OnHide();
    }
}
