/*
 * Sizes and positions the chat panel to the screen and draws an immediate-mode text field over the
 * TextEntryArea button. Update syncs the ping toggle and the text field's screen position every
 * frame. It redoes the layout only when the screen size changes or the actual expanded state
 * flips, which zeroes the cached size. OnEnable switches between observer mode, which hides the
 * text entry, send and ping controls and uses a smaller bottom margin, and normal mode. Text
 * submitted with Return or the send button goes to ChatGlobalWindow.OnTextEntered. Ping clicks
 * toggle a ping mode whose callback sends a located empty chat message.
 */
using UnityEngine;
using JetBrains.Annotations;

public class ChatGlobalWindowLayout : MonoBehaviour, GameObjectsForResolutionChangeInterface
{	
	/// <summary>
	/// Gap under the scroll area that is left for the text entry row; the smaller value applies
	/// when entry is hidden.
	/// </summary>
	private const int FROM_BOTTOM_TO_SCROLL_BOTTOM = 125;
	private const int FROM_BOTTOM_TO_SCROLL_BOTTOM_WITH_TEXT_ENTRY_DISABLED = 60;

	private const int FORUMS_BUTTON_X_POSTION = 60;
	private const int FORUMS_BUTTON_X_POSTION_WITH_TEXT_ENTRY_DISABLED = 198;

	[UsedImplicitly] public ChatGlobalWindow ChatGlobalWindow;
	[UsedImplicitly] public GUISkin GameGuiSkin;
	[UsedImplicitly] public BTButton Back;
	[UsedImplicitly] public UIScrollList ScrollArea;
	[UsedImplicitly] public UISlider Slider;
	[UsedImplicitly] public BTButton TextEntryArea;
	[UsedImplicitly] public BTButton SendButton;
	[UsedImplicitly] public UIStateToggleBtn PingButton;
	[UsedImplicitly] public BTButton ForumsButton;

	/// <summary>
	/// Screen size of the last layout; zeroing it forces the next Update to lay out again.
	/// </summary>
	int _lastLayoutScreenWidth;
	int _lastLayoutScreenHeight;
	/// <summary>
	/// Text entry position in GUI coordinates (origin top-left, y down), recomputed every Update
	/// for OnGUI.
	/// </summary>
	Vector3 _textFieldLocation;
	[UsedImplicitly]
	public int ScrollAreaToTopSpacing = 4;
	[UsedImplicitly]
	public int ScrollAreaToChatEntrySpacing = 4;
	[UsedImplicitly]
	public int SendButtonBottomSpacing = 4;
	[UsedImplicitly]
	public int SendButtonToChatEntrySpacking = 4;
	[UsedImplicitly]
	public int BottomOfBack2SpacingFromBottom = 35;
	/// <summary>
	/// Chosen in OnEnable from the two constants above; DoLayout reads it.
	/// </summary>
	public int FromBottomToScrollBottom = FROM_BOTTOM_TO_SCROLL_BOTTOM;

	bool _expandedByUser;
	/// <summary>
	/// Expanded only when the user asked for it and no subwindow is showing.
	/// </summary>
	bool _expandedActual;
	bool _isTextEntryDisabled;

	string _currText = string.Empty;

	public GameObject[] GetGameObjectsForResolutionChange ()
	{
		return new GameObject[] { Back.gameObject, ScrollArea.gameObject, Slider.gameObject, TextEntryArea.gameObject, SendButton.gameObject };
	}

	public void OnExpandButtonClicked ()
	{
		_expandedByUser = !_expandedByUser;
	}

	private void SetExpandedActual ()
	{
		var newExpanded = _expandedByUser && !Globals.WindowMgr.ShowingSubWindow();
		if (newExpanded != _expandedActual) {
			_expandedActual = newExpanded;
			_lastLayoutScreenWidth = 0;
			_lastLayoutScreenHeight = 0;
		}
	}

	/// <summary>
	/// Screen right edge minus the panel width and 4. Example: width 1024 and Back width 300 gives
	/// 512 - 304 = 208. The expanded flag does not change the result.
	/// </summary>
	private int GetXPosition (bool expanded)
	{
		return (int)(Screen.width / 2 - (Back.sizeOnScreen.x + 4));
	}

	[UsedImplicitly]
	void OnEnable ()
	{
		// if this window is opened by an observer player IsObserver will be true, disable the Ability to submit text messages for them
		_isTextEntryDisabled = Globals.GameInstance != null && Globals.GameInstance.IsObserver;

		if(_isTextEntryDisabled)
		{
			FromBottomToScrollBottom = FROM_BOTTOM_TO_SCROLL_BOTTOM_WITH_TEXT_ENTRY_DISABLED;
			ForumsButton.gameObject.transform.localPosition = new Vector3 (FORUMS_BUTTON_X_POSTION_WITH_TEXT_ENTRY_DISABLED, ForumsButton.gameObject.transform.localPosition.y, ForumsButton.gameObject.transform.localPosition.z);

			PingButton.gameObject.SetActive(false);
			SendButton.gameObject.SetActive(false);
			TextEntryArea.gameObject.SetActive(false);

		}
		else
		{
			FromBottomToScrollBottom = FROM_BOTTOM_TO_SCROLL_BOTTOM;
			ForumsButton.gameObject.transform.localPosition = new Vector3 (FORUMS_BUTTON_X_POSTION, ForumsButton.gameObject.transform.localPosition.y, ForumsButton.gameObject.transform.localPosition.z);

			PingButton.gameObject.SetActive(true);
			SendButton.gameObject.SetActive(true);
			TextEntryArea.gameObject.SetActive(true);
		}
	}

	[UsedImplicitly]
	void OnDisable ()
	{
	}

	[UsedImplicitly]
	void OnGUI ()
	{
		if (_isTextEntryDisabled)
		{
			return;
		}

		// position it on the children window
		Rect textRect = new Rect ((int)(_textFieldLocation.x) + 4, (int)_textFieldLocation.y + 4, TextEntryArea.PixelSize.x - 8, TextEntryArea.PixelSize.y - 8);

		// Both the Return key event and the newline character event are consumed, so the TextArea
		// never inserts a line break. Only the Return keycode sends, so one press sends once.
		if (Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Event.current.character == '\n')) {
			if (Event.current.keyCode == KeyCode.Return) {
				ChatGlobalWindow.OnTextEntered (_currText);
				_currText = string.Empty;
			}
			Event.current.Use ();
		}

		// The game skin applies only to this text area and is cleared right after.
		GUI.skin = GameGuiSkin;
		_currText = GUI.TextArea (textRect, _currText);
		GUI.skin = null;
	}

	[UsedImplicitly]
	void OnSendButtonClicked ()
	{
		// send the message
		ChatGlobalWindow.OnTextEntered (_currText);
		// Cleared even if Send drops the text for being blank.
		_currText = string.Empty;
	}

	[UsedImplicitly]
	void OnPingClicked ()
	{
		if (Globals.GameInstance == null) return;
		// Clicking again while in ping mode cancels it. Otherwise the callback snaps the picked
		// location to its cell centre, e.g. (3.7, 5.2) becomes (3.5, 5.5), queues an empty-message
		// chat action carrying that location, and shows a local ping marker.
		if (Globals.GameInstance.GameInputMgr.IsInPingMode()) {
			Globals.GameInstance.GameInputMgr.SetPingMode(null);
		} else {
			Globals.GameInstance.GameInputMgr.SetPingMode((loc) => {
				if (loc != null) {
					var pingPos = new LanleVo.Simulation.WorldLoc((int) loc.X + 0.5f, (int) loc.Y + 0.5f);
					Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new LanleVo.Simulation.PlayerActionChat(Globals.GameInstance.LocalPlayer, string.Empty, false, pingPos));
					ChatGlobalWindow.PlacePing(pingPos);
				}
			});
		}
	}

	[UsedImplicitly]
	void OnForumsButtonClicked () {
		UnityEngine.Application.ExternalEval ("window.open('http://forums.example/forum/lanlevo/','LanleVo Forums')");
	}

	[UsedImplicitly]
	void Update ()
	{
		// Toggle state 0 means ping mode is active, and 1 means it is inactive.
		var state = Globals.GameInstance != null && Globals.GameInstance.GameInputMgr.IsInPingMode() ? 0 : 1;
		PingButton.SetToggleState(state, true);
		SetExpandedActual ();

		// position of the bg square in local screen coordinate
		_textFieldLocation = new Vector3 ((int)((TextEntryArea.transform.position.x) + Screen.width / 2),
		                                  (int)(Screen.height / 2 - TextEntryArea.transform.position.y),
		                                  TextEntryArea.transform.position.z - 1);

		// A layout is needed only after a resolution change or an expanded-state change.
		if (Screen.height == _lastLayoutScreenHeight && Screen.width == _lastLayoutScreenWidth) {
			return;
		}

		_lastLayoutScreenHeight = Screen.height;
		_lastLayoutScreenWidth = Screen.width;

		foreach (var o in GetGameObjectsForResolutionChange()) {
			// Render cameras are assigned both before and after the panel is resized and moved.
			Globals.WindowMgr.SetRenderCameras (o);
		}

		var height = Screen.height - 40; // MAGIC-NUMBER: 40 is the window edgeinsets top and bottom
		DoLayout (height);

		// position of the window

		var yPos = Screen.height / 2 - 37; // MAGIC-NUMBER: 37 is not a very easy concept
		var xPos = GetXPosition (_expandedActual);

		transform.position = new Vector3 (xPos, yPos, transform.position.z);


		foreach (var o in GetGameObjectsForResolutionChange()) {
			Globals.WindowMgr.SetRenderCameras (o);
		}
	}

	/// <summary>
	/// Stretches the background to full height, then fits the scroll area between the top spacing
	/// and the bottom margin. Example: screen 768, so height 728; the list is 728 - 4 - 125 = 599
	/// tall, centred at local y (int)(-4 - 299.5) = -303.
	/// </summary>
	private void DoLayout (int height)
	{
		// Resize (anchor = top left)
		Back.SetSizeOnScreen (Back.sizeOnScreen.x, height);
		Back.Start ();

		// Reset the sizes and positions of the chat log

		float scrolAreaHeight = height - ScrollAreaToTopSpacing - FromBottomToScrollBottom;
		ScrollArea.viewableArea = new Vector2 ((int)ScrollArea.viewableArea.x, (int)scrolAreaHeight);
		ScrollArea.UpdateCamera ();
		// The slider length tracks the list height.
		Slider.width = scrolAreaHeight;
		SetYPosition (ScrollArea.transform, (int)(-ScrollAreaToTopSpacing - scrolAreaHeight / 2.0f)); // pos
	}

	private void SetYPosition (Transform t, float yLocal)
	{
		t.localPosition = new Vector3 (t.localPosition.x, yLocal, t.localPosition.z);
	}
}
