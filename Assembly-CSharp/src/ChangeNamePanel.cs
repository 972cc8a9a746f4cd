/*
 * Lets the player pick a new display name, filtering typed input and checking it before asking the
 * connection manager to change it. A rename goes straight through while the player description
 * reports free changes left. Otherwise it costs 1000 gems, which the player sees as crowns: with
 * enough gems the panel offers to pay, and without them it offers to open the gem store. The
 * spinner appears only after the local checks pass. Buttons are bound by method-name strings in
 * Start.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

public class ChangeNamePanel : WindowWithOverlay {
    [UsedImplicitly]
    public UITextField Name;

    [UsedImplicitly]
    public SpriteText ErrorMessage;

    [UsedImplicitly]
    public BTButton CancelButton;

    [UsedImplicitly]
    public BTButton ChooseButton;

    [UsedImplicitly]
    public PackedSprite Spinner;

	[UsedImplicitly]
    private void Start() {
        // Clears any leftover error and pre-fills the field with the current name, which OnChoose
        // rejects as unchanged.
        ErrorMessage.Text = string.Empty;
        Name.Text = Globals.ConnectionMgr.PlayerDescription.DisplayName;
        CancelButton.scriptWithMethodToInvoke = this;
        CancelButton.methodToInvoke = "OnCancel";
        ChooseButton.scriptWithMethodToInvoke = this;
        ChooseButton.methodToInvoke = "OnChoose";
        Name.SetValidationDelegate(OnInput);
    }

    override public void Update() {
		base.Update();
        // Every frame the name field has focus, the error is cleared, so a message stays visible
        // only until the player clicks back into the field.
        if (ReferenceEquals(UIManager.instance.FocusObject, Name)) {
            ErrorMessage.Text = string.Empty;
        }
    }

	[UsedImplicitly]
    public void OnCancel() {
        Globals.WindowMgr.HideSubWindow("ChangeName");
    }

	[UsedImplicitly]
    public void OnChoose() {
        // Checks run in order, empty name first and unchanged name second; each shows its own
        // message and returns before the spinner appears.
        if (Name.Text == string.Empty) {
            ErrorMessage.Text = "how do you pronounce that?";
            return;
        }
        if (Name.Text == Globals.ConnectionMgr.PlayerDescription.DisplayName) {
            ErrorMessage.Text = "that is already your name.";
            return;
        }
        Spinner.Hide(false);

        // Free changes come first, and the gem balance is looked at only once none remain. With 0
        // free changes, 1500 gems lead to the pay popup, while 999 gems lead to the store popup.
        if (Globals.ConnectionMgr.PlayerDescription.NumNameChangesAvailable > 0) {
            Globals.ConnectionMgr.ChangeDisplayName(Name.Text, (success, error) => {
                Spinner.Hide(true);
                if (success) {
                    Globals.WindowMgr.HideSubWindow("ChangeName");
                }
                else {
                    ErrorMessage.Text = error;
                }
            });
        }
        else if (Globals.ConnectionMgr.PlayerDescription.NumGems >= 1000) {
            PopupManager.ShowTwoButtonMessageBox(
                "pay to change?",
                "Your first name change was free but each additional change costs 1000 crowns. Would you like to change your name for 1000 crowns?",
                () => /* pay */ Globals.ConnectionMgr.PurchaseNameChange((success, result) => {
                    if (success) {
                        Globals.ConnectionMgr.ChangeDisplayName(Name.Text, (changeSuccess, changeError) => {
                            Spinner.Hide(true);
                            if (changeSuccess) {
                                Globals.WindowMgr.HideSubWindow("ChangeName");
                            }
                            else {
                                ErrorMessage.Text = changeError;
                            }
                        });
                    }
                    else {
                        Spinner.Hide(true);
                        ErrorMessage.Text = result;
                    }
                }),
                PopupPriority.Normal,
                "pay"
            );
        }
        else
        {
            PopupManager.ShowTwoButtonMessageBox(
                "not enough crowns",
                "Your first name change was free but each additional change costs 1000 crowns. You don't have enough crowns. Would you like to purchase more?",
                () => /* add gems */ {
                    Spinner.Hide(true);
                    Globals.WindowMgr.HideSubWindow("ChangeName");
                    Globals.WindowMgr.ShowSubWindow("AddGems");
                },
                PopupPriority.Normal,
                "add crowns"
            );
        }
    }

    /// <summary>
    /// Validation delegate for the name field: strips every character that is not an ASCII letter
    /// or digit, then caps the result at 10 characters. For "Bob_ the 3rd!" the regex leaves
    /// "Bobthe3rd", 9 characters, which is kept whole.
    /// </summary>
    private string OnInput(UITextField field, string text, ref int id) {
        text = Regex.Replace(text, "[^a-zA-Z0-9]", string.Empty);
        // At exactly 10 characters the Substring call returns the same text, so only longer input
        // is actually cut.
        if (text.Length >= 10) text = text.Substring(0, 10);
        return text;
    }
	
	public override void OnShow() {
		base.OnShow();
	}

}
