/*
 * Options window showing sound, music and fullscreen toggles with On/Off labels, plus an
 * observer-link button while a game is running. Start runs the base Update, syncs the toggles,
 * then attaches ButtonClicked to all three toggles. Every Update re-reads the stored prefs and the
 * window manager's fullscreen state, so changes made elsewhere show up. ButtonClicked writes both
 * audio prefs from the toggle states and switches fullscreen only when the toggle disagrees with
 * the real state. The callback stored by Setup runs both on OK and before a fullscreen switch.
 */
using LanleVo.Simulation;
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;
using JetBrains.Annotations;

public class OptionsWin : Window
{
	public UIStateToggleBtn SoundCheckbox;

	public SpriteText SoundText;

	public UIStateToggleBtn MusicCheckbox;

	public SpriteText MusicText;

	public UIStateToggleBtn FullscreenCheckbox;

	public SpriteText FullscreenText;

	public BTButton CopyGameButton;

	public SpriteText CopyGameText;

	private Action _okClicked;

	public void Setup(Action okClicked) {
		_okClicked = okClicked;
	}

	public void OnOKClicked() {
		if (_okClicked != null) {
			_okClicked();
		}
	}

	public void OnCopyGameClicked() {

		if (GameInstance != null) {
			// The message box is shown only when a game instance exists; otherwise the click does
			// nothing.
			GameInstance.GameInputMgr.CopyObserverLinkToClipboard();
			PopupManager.ShowMessageBox("Observer link created",
				"An observer link has been copied to your clipboard!  Share your map with friends!",
				() => { },
				PopupPriority.Normal,
				"ok");
		}
	}

	[UsedImplicitly]
	private void Start() {
		// Need to call update so LayoutTools will run so the sim interface acutally exists.
		base.Update();
		// Syncing happens before the delegates are attached, so the initial toggle states are set
		// before ButtonClicked is registered.
		UpdateToggleStates();
		SoundCheckbox.AddValueChangedDelegate(this.ButtonClicked);
		MusicCheckbox.AddValueChangedDelegate(this.ButtonClicked);
		FullscreenCheckbox.AddValueChangedDelegate(this.ButtonClicked);
	}

	/// <summary>
	/// Evenhandler for a change in any of the checkboxes.
	/// </summary>
	public void ButtonClicked(IUIObject iuiObject) {
		//Option values be changed AFTER this window has opened.
		Globals.BrowserBasedPrefs.SetBool(BrowserPref.AudioOn, SoundCheckbox.StateNum == 1);
		Globals.BrowserBasedPrefs.SetBool(BrowserPref.AudioMusicOn, MusicCheckbox.StateNum == 1);
		bool shouldBeFullScreen = FullscreenCheckbox.StateNum == 1;
		// Comparing with the actual state keeps a sound or music change from also flipping
		// fullscreen.
		if (Globals.WindowMgr.IsFullscreen() != shouldBeFullScreen) {
			// The OK callback runs first, before the screen mode changes.
			if (_okClicked != null)
				_okClicked();
			Globals.WindowMgr.ToggleFullscreen();
		}
	}

	[UsedImplicitly]
	public override void Update() {
		//Copy link doesn't make sense if we're not in a game.
		base.Update();
		CopyGameButton.gameObject.SetActive(GameInstance != null);
		CopyGameText.gameObject.SetActive(GameInstance != null);
		UpdateToggleStates();
	}

	private void UpdateToggleStates() {
		// A missing pref counts as on, so both audio toggles start checked by default.
		UpdateToggleState(SoundCheckbox, Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioOn, true) ? 1 : 0);
		UpdateToggleState(MusicCheckbox, Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioMusicOn, true) ? 1 : 0);
		UpdateToggleState(FullscreenCheckbox, Globals.WindowMgr.IsFullscreen() ? 1 : 0);
		UpdateText(SoundText, "Sound", Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioOn, true));
		UpdateText(MusicText, "Music", Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioMusicOn, true));
		UpdateText(FullscreenText, "Fullscreen", Globals.WindowMgr.IsFullscreen());
	}

	private static void UpdateToggleState(UIStateToggleBtn toggleBtn, int state) {
		// Sets the toggle only when its state differs.
		if (toggleBtn.StateNum != state) {
			toggleBtn.SetToggleState(state, true);
		}
	}

	private static void UpdateText(SpriteText spriteText, string label, bool onoff) {
		spriteText.Text = string.Format("{0}: {1}", label, onoff ? "On" : "Off");
	}
}
