/*
 * Lays out a help window panel to fit the current screen. Each frame, Update works out whether the
 * panel counts as expanded: the user has toggled it on and the window manager shows no sub-window.
 * It relays out only when that state changes or the screen size differs from the size last laid
 * out. A relayout stretches Back to the screen height, sizes the scroll list and slider to the
 * space left, and moves the whole panel left of screen centre. Render cameras are set for Back,
 * ScrollArea and Slider both before and after the layout.
 */
using JetBrains.Annotations;
using UnityEngine;

public class HelpWindowLayout: MonoBehaviour, GameObjectsForResolutionChangeInterface
{
	[UsedImplicitly]
	public HelpWindow HelpWindow;
	[UsedImplicitly]
	public GUISkin GameGuiSkin;
	[UsedImplicitly]
	public BTButton Back;
	[UsedImplicitly]
	public int ScrollAreaToTopSpacing = 4;
	[UsedImplicitly]
	public UIScrollList ScrollArea;
	[UsedImplicitly]
	public UISlider Slider;
	[UsedImplicitly]
	public int ScrollAreaToChatEntrySpacing = 4;
	[UsedImplicitly]
	public int SendButtonBottomSpacing = 4;
	[UsedImplicitly]
	public int SendButtonToChatEntrySpacking = 4;
	[UsedImplicitly]
	public int BottomOfBack2SpacingFromBottom = 35;

	public int FromBottomToScrollBottom = FROM_BOTTOM_TO_SCROLL_BOTTOM;

	private const int FROM_BOTTOM_TO_SCROLL_BOTTOM = 125;
	private const int FROM_BOTTOM_TO_SCROLL_BOTTOM_WITH_TEXT_ENTRY_DISABLED = 60;
	private const int FORUMS_BUTTON_X_POSTION = 60;
	private const int FORUMS_BUTTON_X_POSTION_WITH_TEXT_ENTRY_DISABLED = 198;
	private int _lastLayoutScreenWidth;
	private int _lastLayoutScreenHeight;
	private Vector3 _textFieldLocation;
	private bool _expandedByUser;
	private bool _expandedActual;
	private bool _isTextEntryDisabled;

	#region GameObjectsForResolutionChangeInterface Members

	public GameObject[] GetGameObjectsForResolutionChange()
	{
		return new GameObject[]
		{
			Back.gameObject,
			ScrollArea.gameObject,
			Slider.gameObject
		};
	}

	#endregion

	public void OnExpandButtonClicked()
	{
		this._expandedByUser = !this._expandedByUser;
	}

	private void SetExpandedActual()
	{
		// Expansion only takes effect when the user has asked for it and no sub-window is showing,
		// so opening a sub-window collapses the panel without changing the user's choice.
		var newExpandedActual = this._expandedByUser && !Globals.WindowMgr.ShowingSubWindow();
		
		if ( newExpandedActual != this._expandedActual )
		{
			this._expandedActual = newExpandedActual;
			// Zeroing the cached size makes the size check in Update fail, so a change in
			// expansion forces a relayout in the same frame.
			this._lastLayoutScreenWidth = 0;
			this._lastLayoutScreenHeight = 0;
		}
	}

	private int GetXPosition(bool expanded)
	{
		// Places the panel's left edge so that Back plus a 4 pixel gap ends at screen centre; e.g.
		// screen width 1024 and Back width 300 give 512 - 304 = 208.
		return (int)(Screen.width/2 - (this.Back.sizeOnScreen.x + 4));
	}

	[UsedImplicitly]
	void OnEnable()
	{
		// After this, the scroll list keeps 60 pixels below it instead of 125, which changes its
		// height on the next layout.
		FromBottomToScrollBottom = FROM_BOTTOM_TO_SCROLL_BOTTOM_WITH_TEXT_ENTRY_DISABLED;
	}

	[UsedImplicitly]
	void OnDisable()
	{
	}

	[UsedImplicitly]
	void OnGUI()
	{
	}

	[UsedImplicitly]
	void Update()
	{
		this.SetExpandedActual();

		//layout!
		if ( Screen.height == this._lastLayoutScreenHeight && Screen.width == this._lastLayoutScreenWidth )
			return;

		this._lastLayoutScreenHeight = Screen.height;
		this._lastLayoutScreenWidth = Screen.width;

		foreach ( GameObject go in this.GetGameObjectsForResolutionChange() )
		{
			Globals.WindowMgr.SetRenderCameras( go );
		}

		// Keeps 20 pixels at top and bottom; e.g. screen height 768 gives 728, then a scroll
		// height of 728 - 4 - 60 = 664, and the panel y is 384 - 37 = 347.
		int height = Screen.height - ( 20 + 20 );

		this.DoLayout( height );

		int y = Screen.height / 2 - 37;
		var x = this.GetXPosition(this._expandedActual);
		this.transform.position = new Vector3( x, y, this.transform.position.z );

		foreach ( GameObject go in this.GetGameObjectsForResolutionChange() )
		{
			Globals.WindowMgr.SetRenderCameras( go );
		}
	}

	private void DoLayout( int height )
	{
		// Main mask
		this.Back.SetSizeOnScreen( this.Back.sizeOnScreen.x, height );
		// Calling Start again makes Back rebuild itself at the new size.
		this.Back.Start();

		// Scroll area (for chat)
		float newScrollAreaHeight = height - this.ScrollAreaToTopSpacing - this.FromBottomToScrollBottom;

		// Lists and slider
		this.ScrollArea.viewableArea = new Vector2( (int)this.ScrollArea.viewableArea.x, (int)newScrollAreaHeight );
		ScrollArea.UpdateCamera();
		this.Slider.width = newScrollAreaHeight;
		// Local y is negative downward, so the scroll area's centre sits the top spacing plus half
		// its height below the panel origin; with a height of 664 that is -4 - 332 = -336.
		this.SetYPosition( ScrollArea.transform, (int)( -this.ScrollAreaToTopSpacing - newScrollAreaHeight / 2 ) );
	}

	private void SetYPosition( Transform t, float yLocal )
	{
		t.localPosition = new Vector3( t.localPosition.x, yLocal, t.localPosition.z );
	}
}
