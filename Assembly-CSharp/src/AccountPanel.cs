/*
 * Shows the signed-in player's display name and email from the connection manager's player
 * description. It routes the panel's buttons to handlers that either swap sub-windows through the
 * window manager or call the connection manager. Start binds each button by giving it a target
 * object and a method name string, so the handler names must keep matching those strings. The four
 * link texts share one base color captured from the change-name text and brighten while the
 * pointer moves over them. Update re-runs Start whenever the shown display name no longer matches
 * the stored one, which picks up a rename made in another panel.
 */
using UnityEngine;
using JetBrains.Annotations;

public class AccountPanel : WindowWithOverlay {
    [UsedImplicitly]
    public SpriteText DisplayName;

    [UsedImplicitly]
    public SpriteText Email;

    [UsedImplicitly]
    public BTButton DoneButton;

    [UsedImplicitly]
    public UIActionBtn ChangeName;

    [UsedImplicitly]
    public UIActionBtn ChangePassword;

    [UsedImplicitly]
    public UIActionBtn SignIn;

    [UsedImplicitly]
    public UIActionBtn SignOut;

    [UsedImplicitly]
    public PackedSprite Spinner;

    [UsedImplicitly]
    public SpriteText ChangeNameText;

    [UsedImplicitly]
    public SpriteText ChangePasswordText;

    [UsedImplicitly]
    public SpriteText SignInText;

    [UsedImplicitly]
    public SpriteText SignOutText;

    /// <summary>
    /// Base text color taken from ChangeNameText in Start and reused for all four link texts, both
    /// as the color restored on MOVE_OFF and as the source of the hover tint.
    /// </summary>
    private Color _baseColor;

    [UsedImplicitly]
    public float HoverTintMultiplier = 1.2f;

	private void Start() {
        DisplayName.Text = Globals.ConnectionMgr.PlayerDescription.DisplayName;
        Email.Text = Globals.ConnectionMgr.PlayerDescription.Email;
        // Each button calls the method whose name is given here on this object, so renaming
        // OnChangeName or the other handlers means changing these strings too.
        ChangeName.scriptWithMethodToInvoke = this;
        ChangeName.methodToInvoke = "OnChangeName";
        ChangePassword.scriptWithMethodToInvoke = this;
        ChangePassword.methodToInvoke = "OnChangePassword";
        SignIn.scriptWithMethodToInvoke = this;
        SignIn.methodToInvoke = "OnSignIn";
        SignOut.scriptWithMethodToInvoke = this;
        SignOut.methodToInvoke = "OnSignOut";
        DoneButton.scriptWithMethodToInvoke = this;
        DoneButton.methodToInvoke = "OnDone";
        // Must be set before any hover event arrives, since every hover handler reads _baseColor.
        _baseColor = ChangeNameText.Color;
        ChangeName.AddInputDelegate(OnMouseEnterChangeName);
        ChangePassword.AddInputDelegate(OnMouseEnterChangePassword);
        SignIn.AddInputDelegate(OnMouseEnterSignIn);
        SignOut.AddInputDelegate(OnMouseEnterSignOut);
    }

    /// <summary>
    /// Tints on MOVE events and restores on MOVE_OFF; any other pointer event leaves the color as
    /// it is. The other three hover handlers follow the same pattern for their own texts.
    /// </summary>
    private void OnMouseEnterChangeName(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            ChangeNameText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            ChangeNameText.Color = _baseColor;
        }
    }

    private void OnMouseEnterChangePassword(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            ChangePasswordText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            ChangePasswordText.Color = _baseColor;
        }
    }

    private void OnMouseEnterSignIn(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            SignInText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            SignInText.Color = _baseColor;
        }
    }

    private void OnMouseEnterSignOut(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE) {
            SignOutText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            SignOutText.Color = _baseColor;
        }
    }

    override public void Update() {
		base.Update();
        // Comparing against the stored display name every frame lets the panel refresh after a
        // name change finishes elsewhere; Start then re-reads both the name and the email.
        if (DisplayName.Text != Globals.ConnectionMgr.PlayerDescription.DisplayName) {
            Start();
        }
    }

	[UsedImplicitly]
    public void OnDone() {
        Globals.WindowMgr.HideSubWindow("Account");
    }

    [UsedImplicitly]
    public void OnSignIn() {
        // The account panel is hidden before the login panel is shown, so only one of the two is
        // open at a time.
        Globals.WindowMgr.HideSubWindow("Account");
        Globals.WindowMgr.ShowSubWindow("Login");
    }
	
	[UsedImplicitly]
    public void OnSignOut() {
        // Hide(false) shows the spinner while the request runs; the callback hides it again
        // whether or not the request succeeded.
        Spinner.Hide(false);
        Globals.ConnectionMgr.BecomeGuest((success, error) => {
			Spinner.Hide(true);
            if (!success) {
                // A failure is only printed to the log, and the panel closes either way.
                print(error);
            }
            Globals.WindowMgr.HideSubWindow("Account");
            return;
		});
    }

	[UsedImplicitly]
    public void OnChangePassword() {
		// Passes null as the email argument and shows whatever result text comes back, on success
		// or failure, in a message box whose button does nothing further.
		Globals.ConnectionMgr.RecoverPassword(null, (success, result) => {
			// The popup is posted through ScheduleCallback with a delay argument of -1f instead of
			// being opened directly inside the connection callback.
			ScheduleCallback(() => {
				PopupManager.ShowMessageBox(
					"recover password",
					result,
					() => {},
					PopupPriority.High,
					"ok"
				);
			}, -1f);
		});
    }

	[UsedImplicitly]
    public void OnChangeName() {
        Globals.WindowMgr.HideSubWindow("Account");
        Globals.WindowMgr.ShowSubWindow("ChangeName");
    }
	
	public override void OnShow() {
		base.OnShow();
	}
}
