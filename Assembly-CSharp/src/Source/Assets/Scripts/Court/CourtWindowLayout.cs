using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Manage any last-minute adjustments to the current menu. We load menu objects from prefabs. This component applies updates to relative panel and button positions to the contents
/// of an existing menu based on the current screen resolution. We support a dynamically updated text entry area. 
/// </summary>
public class CourtWindowLayout : MonoBehaviour
{
    private const int BACK_PADDING = 20; 
    private const int SCROLL_BACK_HEIGHT_INCREASE = 10;
    
    public BTButton Back; // This is the dark background
    public GameObject Body; // This contains all of the physical showing elements in the list UI, as opposed to just backgrounds

    public enum Mode
    {
        Normal,
        VaultOverflow,
    }

    public int ScrollAreaToTopSpacing; // Space from the top Back border to the top of the scroll area
    public int FromBottomToScrollBottom; // Space from the bottom Back border to the bottom of the scroll area

    // These items are only shown in vault overflow mode
    public SpriteText InventoryOverflowCurrent;
    public SpriteText InventoryOverflowMax;
    public SpriteText InventoryOverflowDirections;

    public BTButton TextEntryArea; // Dark rectangle that signifies the text area we will display
    public GUISkin GameGuiSkin; // We will use this skin to render the textbox
    public EZScreenPlacement CourtFooter; // Permanent footer background and text controller
    
    BTButton _scrollBack; // Dark region behind the scroll list
    UIScrollList _scrollArea; // The list contents
    UISlider _slider; // Side scrollbar slider
    EZScreenPlacement _menuFooter; // Footer placement controller, may not be present
    int _previousLayoutScreenWidth; // Used to detect when we need to relay out all items
    int _previousLayoutScreenHeight; // Used to detect when we need to relay out all items

    Vector3 _textFieldLocation; // Where we should draw the text entry area based on the current layout

    IFilterable _filterable; // Class we are sorting / displaying -- if this is not set, we hide the textbox from layout
    Mode _mode; // Are we displaying the vault overflow?
    Mode _previousMode;

    public void Awake()
    {
        _mode = Mode.Normal;
        _previousMode = Mode.Normal;
    }

    public void HookUpMenu(BTButton scrollBack, UIScrollList scrollList, UISlider slider, EZScreenPlacement footer)
    {
        _scrollBack = scrollBack;
        _scrollArea = scrollList;
        _slider = slider;
        _menuFooter = footer;
    }

    public void SetMode(Mode mode)
    {
        _mode = mode;
    }

    private bool IsTextEntryEnabled()
    {
        return _filterable != null && _filterable.FilterString != null;
    }

    /// <summary>
    /// Remove the text box we're displaying, if any.
    /// </summary>
    public void DisableFilter()
    {
        SetFilterable(null);
    }

    /// <summary>
    /// Provide this layout with a reference to the thing we're filtering. The list handler
    /// needs to call this on any new window that wants to support sorting and filtering.
    /// If the given object specifies a FilterString, the text box will
    /// display it and update it as the user types. Otherwise, it is hidden.
    /// </summary>
    public void SetFilterable(IFilterable filterable)
    {
        _filterable = filterable;
        TextEntryArea.gameObject.SetActive(IsTextEntryEnabled());
    }

    /// <summary>
    /// We render our textbox here. This places a GUI layer on top of sprite layers.
    /// </summary>
    [UsedImplicitly]
    void OnGUI()
    {
        if (!IsTextEntryEnabled())
        {
            return;
        }

        Rect rect = new Rect((int)_textFieldLocation.x + 4, 
            (int)_textFieldLocation.y + 4, 
            TextEntryArea.PixelSize.x - 8, 
            TextEntryArea.PixelSize.y - 8);

        GUI.skin = GameGuiSkin;
        
        // The filter string is edited in place; the text area input is capped at 40 characters.
        _filterable.FilterString = GUI.TextArea(rect, _filterable.FilterString, 40, GameGuiSkin.textArea);
        GUI.skin = null;
    }
    
    /// <summary>
    /// This behavior allows us to resize tray contents based on game resizing
    /// </summary>
    [UsedImplicitly]
    void Update()
    {
        bool modeDirty = _mode != _previousMode;
        bool shouldRefresh = _previousLayoutScreenHeight != Screen.height || _previousLayoutScreenWidth != Screen.width;

        if (!modeDirty && !shouldRefresh)
        {
            return;
        }

        _previousMode = _mode;
        _previousLayoutScreenHeight = Screen.height;
        _previousLayoutScreenWidth = Screen.width;

        Vector3 bodyLocation = Body.transform.localPosition;

        // This is a hack to line up the footer with the contents differently in the court normal vs. overflow mode
        if (_mode == Mode.Normal)
        {
            bodyLocation.y = -78;
            CourtFooter.screenPos.y = -30;
            if (_menuFooter != null)
            {
                _menuFooter.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
                _menuFooter.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                _menuFooter.relativeObject = CourtFooter.relativeObject;
                _menuFooter.screenPos.x = 0;
                _menuFooter.screenPos.y = -30;
            }

            InventoryOverflowCurrent.gameObject.SetActive(false);
            InventoryOverflowMax.gameObject.SetActive(false);
            InventoryOverflowDirections.gameObject.SetActive(false);
        }
        else
        {
            bodyLocation.y = -120; // The court background thickens when we have overflow cells
            CourtFooter.screenPos.y = -68;
            if (_menuFooter != null)
            {
                _menuFooter.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
                _menuFooter.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                _menuFooter.relativeObject = CourtFooter.relativeObject;
                _menuFooter.screenPos.x = 0;
                _menuFooter.screenPos.y = -68;
            }

            InventoryOverflowCurrent.gameObject.SetActive(true);
            InventoryOverflowMax.gameObject.SetActive(true);
            InventoryOverflowDirections.gameObject.SetActive(true);
        }

        Body.transform.localPosition = bodyLocation;

        // Leave some padding between the screen edges and the back
        int top = Screen.height - BACK_PADDING;

        DoLayout(top);

        // Due to hackery with the movability of menus, the render cam mask is not stable.
        Globals.WindowMgr.SetRenderCameras(CourtFooter.gameObject);
        if (_menuFooter != null)
        {
            Globals.WindowMgr.SetRenderCameras(_menuFooter.gameObject);
        }

        // Do any calculations required to display the text box
        _textFieldLocation = new Vector3((int)(TextEntryArea.transform.position.x + Screen.width / 2.0f), (int)(Screen.height / 2.0f - TextEntryArea.transform.position.y), TextEntryArea.transform.position.z - 1);

        // Update the size of the slider and button
        if (_slider != null && _slider.Started)
        {
            _slider.UpdateValue();
            _slider.Hide(!(_scrollArea.UnviewableArea > 0));
        }
    }

    /// <summary>
    /// Force the menu to re-layout itself next time it is drawn.
    /// </summary>
    public void ForceRefresh()
    {
        _previousLayoutScreenHeight = -1;
    }

    void DoLayout(int height)
    {
        // The back item is positioned exactly in the center, y=0, and its dimensions touch the top and bottom edges of the screen.
        // A dark border background sits right on top of it, and the total area of this back piece is (height - start) high.
        int start = (int)(height / 2.0f - _scrollBack.gameObject.transform.position.y);

        // From the bottom of the entire back piece to the bottom of the scroll area is the difference
        float scrollHeight = height - start - FromBottomToScrollBottom;

        // Scrollable area is slightly smaller than the back area, leaving a small dark border
        float arrowHeight = scrollHeight - SCROLL_BACK_HEIGHT_INCREASE;

        // Size the back to the whole area
        Back.SetSizeOnScreen(Back.sizeOnScreen.x, height);
        Back.Start();
        
        // The sizing behavior on the scroll list is odd, so it uses pixel units, while all other positioning uses
        // a percentage of the screen. This makes things more complicated than necessary.
        if (_scrollArea != null)
        {
            _scrollArea.viewableArea = new Vector2((int)_scrollArea.viewableArea.x, (int)arrowHeight);
        }
        if (_slider != null)
        {
            _slider.width = arrowHeight;
        }

        // The scroll back is sized to fit the scroll area.
        _scrollBack.SetSizeOnScreen(_scrollBack.sizeOnScreen.x, scrollHeight);
        _scrollBack.Start();

        // The scroll list and slider are in the middle of the scroll back. We want to mirror the positions above and below
        // y our arrow height, which is scrollback - 10px.
        int localCenter = (int)(arrowHeight / 2.0f);
        int y = -(localCenter + 5);

        if (_scrollArea != null)
        {
            SetYPosition(_scrollArea.transform, y);
        }

        if (_scrollArea != null)
        {
            _scrollArea.UpdateCamera();
        }
    }

    void SetYPosition(Transform t, float yLocal)
    {
        t.localPosition = new Vector3(t.localPosition.x, yLocal, t.localPosition.z);
    }
}
