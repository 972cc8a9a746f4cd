/*
 * Each frame, reports every log entry not yet sent to the server, except asserts, tagged with the
 * game ID and map key when a game exists, then shows up to five entries as a text block with a
 * background and a clear button. Entries of Warning level or higher get a start time on first
 * display and are removed once Log.ExpireTiming has passed. When no entries are left, all three
 * widgets are hidden and _isOn turns false. The next frame that finds entries shows the button and
 * turns drawing back on. Text is rebuilt and laid out again only when it differs from _prevString.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using JetBrains.Annotations;
using UnityEngine;

public class LogDisplay : MonoBehaviour
{
	[UsedImplicitly]
	public BTButton Back;

	[UsedImplicitly]
	public SpriteText SpriteText;

	[UsedImplicitly]
	public BTButton ToggleButton;

	/// <summary>
	/// Last text given to SpriteText; a match skips the layout work.
	/// </summary>
	private string _prevString;
	/// <summary>
	/// False after the display emptied; the next non-empty frame only reshows the button.
	/// </summary>
	private bool _isOn = true;

	[UsedImplicitly]
	private void Start() {
		Back.Hide(true);
		SpriteText.Hide(true);
		ToggleButton.Hide(true);
	}

	[UsedImplicitly]
	public void OnToggleButtonClicked() {
		// Clearing the list makes the next Update hide the whole display.
		Log.LogEntries.Clear();
	}

	private void PositionToggleButton() {
		var padding = (int)SpriteText.transform.localPosition.x;
		ToggleButton.transform.localPosition = new Vector3(
			Screen.width / 2f - padding - ToggleButton.PixelSize.x,
			-Screen.height / 2f + ToggleButton.PixelSize.y + padding,
			ToggleButton.transform.localPosition.z);
	}

	private string CreateStringFromEntry(Log.LogEntry entry) {
		return string.Format("{0}: {1}", entry.LogType, entry.Text);
	}

	[UsedImplicitly]
	private void Update() {
		foreach (var entry in Log.LogEntries) {
			if (entry.HasBeenSentToServer) {
				continue;
			}

			// Marked before the category check, so asserts are also marked even though they are
			// never sent; every entry is reported at most once.
			entry.SetHasBeenSentToServer();

			if (entry.LogCategory != LogCategory.Assert) {
				var gameParams = new Dictionary<string, string>();
				// Without a running game the report goes out with an empty parameter dictionary.
				if (Globals.GameInstance != null && Globals.GameInstance.Game != null) {
					gameParams["GameID"] = Globals.GameInstance.Game.GameDescription.GameID;
					gameParams["MapKey"] = Globals.GameInstance.Game.GameDescription.MapShortDesc.Key;
				}
				Globals.ConnectionMgr.LogErrorOnServer(CreateStringFromEntry(entry), string.Empty, entry.Stack ?? string.Empty, gameParams);
			}
		}

		if (!_isOn) {
			if (Log.LogEntries.Count == 0) {
				return;
			}

			if (ToggleButton.IsHidden()) {
				PositionToggleButton();
				ToggleButton.Hide(false);
			}

			_isOn = true;
			return;
		}

		List<string> strings = null;
		var time = Time.time;
		for (var i = 0; i < Log.LogEntries.Count; i++) {
			var logEntry = Log.LogEntries[i];
			// Only entries compared at Warning level or higher expire; lower levels stay until the
			// list is cleared.
			if (logEntry.LogType >= Log.LogType.Warning) {
				// Record the start time of the entry display
				// for fading out the entry text
				if (logEntry.LogTime == 0) {
					logEntry.LogTime = time;
				}

				// After time has expired, remove the entry from the list and continue
				if (time > logEntry.LogTime + Log.ExpireTiming) {
					Log.LogEntries.RemoveAt(i);
					continue;
				}
			}

			if (strings == null) {
				strings = new List<string>();
			}
			strings.Add(CreateStringFromEntry(logEntry));

			// Stops after the entry at index 4 is added. That caps the block at five lines.
			if (i >= 4) {
				break;
			}
		}

		if (strings == null) {
			ToggleButton.Hide(true);
			Back.Hide(true);
			SpriteText.Hide(true);
			_prevString = null;
			_isOn = false;
			return;
		}

		ToggleButton.Hide(false);
		Back.Hide(false);
		SpriteText.Hide(false);

		var builder = string.Empty;
		// Walked in reverse, so the earliest list entry ends up at the bottom, e.g. entries A, B
		// give "-B\n-A".
		for (var i = strings.Count - 1; i >= 0; --i) {
			if (!string.IsNullOrEmpty(builder)) {
				builder += "\n";
			}
			builder += "-" + strings[i];
		}

		if (_prevString == builder) {
			return;
		}

		_prevString = builder;
		SpriteText.maxWidth = Screen.width * 3f / 4f;
		SpriteText.Text = builder;

		var padding = (int)SpriteText.transform.localPosition.x;
		// Width is the text plus the button plus four paddings, height the text plus two, e.g.
		// text 300x40, button 20 wide, padding 10 gives 360x60.
		Back.SetSizeOnScreen(
			SpriteText.PixelSize.x + 3 * padding + ToggleButton.PixelSize.x + padding,
			SpriteText.PixelSize.y + 2 * padding);
		Back.Start();
		// Right and bottom edges of Back sit at half the screen size from the origin.
		var x = Screen.width / 2f - Back.PixelSize.x;
		var y = -Screen.height / 2f + Back.PixelSize.y;
		PositionToggleButton();
		Back.transform.localPosition = new Vector3(x, y, 0);
	}
}
