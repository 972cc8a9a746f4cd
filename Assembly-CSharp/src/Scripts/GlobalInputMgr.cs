/*
 * Polls global debug hotkeys every frame. F2 flips _showUI on the MovieCaptureGUI under "UI/Clear
 * Camera", and Shift+Alt+P saves a screenshot named with a timestamp. Shift+Alt+V creates a
 * "VideoCapture" object with a VideoCapture component or destroys the existing one, so repeated
 * presses alternate between the two.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;

public class GlobalInputMgr : MonoBehaviour {
	[UsedImplicitly] private void Update() {
		if (Input.GetKeyDown(KeyCode.F2)) {
			var cleanCamera = GameObject.Find("UI/Clear Camera");

			if (cleanCamera != null) {
				var captureGUI = cleanCamera.GetComponent<MovieCaptureGUI>();

				if (captureGUI != null)
					captureGUI._showUI = !captureGUI._showUI;
			}
		}
		if (HelperFunctions.IsShiftDown() && HelperFunctions.IsAltDown()) {
			if (Input.GetKeyDown (KeyCode.P)) {
				// The time pattern uses dashes and an underscore instead of colons and spaces, and
				// names sort in time order.
				var screenShotName = string.Format("ScreenCapture{0}.png", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
				Log.LogInfo(LogCategory.None, "Screenshot taken: {0}", screenShotName);
				Application.CaptureScreenshot(screenShotName);
			}
		}
		if (HelperFunctions.IsShiftDown() && HelperFunctions.IsAltDown()) {
			if(Input.GetKeyDown(KeyCode.V)) {
				var go = GameObject.Find("VideoCapture");
				if(go == null) {
					go = new GameObject("VideoCapture");
					go.AddComponent<VideoCapture>();
				} else {
					Destroy(go);
				}
			}
		}
	}
}
