/*
 * Chat entry window: submitting empty text keeps focus on the field; otherwise the text is queued
 * as a local PlayerActionChat with a fixed WorldLoc of (10, 11), the field is cleared and the
 * window released. Showing the window focuses the field.
 */
using System;
using UnityEngine;
using LanleVo.Simulation;

public class ChatInput : WindowWithOverlay {
	public UITextField TextField;

	// Use this for initialization
	void Start () {
	
	}

	public void OnTextEntered() {
		if(String.IsNullOrEmpty(TextField.Text)) {
			UIManager.instance.FocusObject = TextField;
			return;
		}
		Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionChat(Globals.GameInstance.LocalPlayer, TextField.Text, false, new WorldLoc(10f,11f)));
		TextField.Text = String.Empty;
		Release();
	}

	override public void OnShow() {
		base.OnShow();
		UIManager.instance.FocusObject = TextField;
	}
}
