/*
 * Drives one row of the market list. Awake finds the row's child objects by name. Init fills in
 * the labels, price, discount, ownership count and icon from a MarketItem and an action string
 * ("buy" or "upsell"), and wires the row's button by method name to OnClick, which hands the item
 * back to the owning panel. GetDateString formats a date with an English ordinal day and is also
 * used by the panel.
 */
using UnityEngine;

using JetBrains.Annotations;

using LanleVo.Simulation;


public class LibraryStoreEntry : MonoBehaviour
{
    /// <summary>
    /// Its text is the item's description, or the display name when the description is null or
    /// empty.
    /// </summary>
    public MouseoverUI MouseoverUI;

    private GameObject _back;
    private SpriteText _descLabel;
    private SpriteText _listPrice;
    private SpriteText _num;
    private SpriteText _discount;
    private SpriteText _inventory;
    private PackedSprite _gem;
    private BTButton _highlight;
    private GameObject _iconBack;
    private UIListItemContainer _listItemContainer;
    private BTButton _button;
    private LibraryStorePanel _panel;
    private MarketItem _item;

	
	/// <summary>
	/// Needs Awake to have run first, since every child reference comes from there. Offsets are
	/// added to the current positions, so they expect a freshly created row.
	/// </summary>
	public void Init(MarketItem item, int index, int num, string action, LibraryStorePanel parentPanel)
	{
        _panel = parentPanel;
        _item = item;

        // Shade every other one.
        if (index % 2 == 1)
        {
            // index comes from the panel's running row count, so odd rows get a disabled, shaded
            // back.
            _back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

		string desc = item.DisplayName;
		
		MouseoverUI.Text = string.IsNullOrEmpty(item.Description) ? desc : item.Description;
		_descLabel.Text = desc;
        if(action == "buy" && item.IsFree)
        {
            // Free rows offered with "buy" show a trial line, and the name moves up 12 units to
            // make room for it.
            _descLabel.transform.position += new Vector3(0, 12, 0);
            _num.Text = "Free to try until " + GetDateString(item.Expires);
        }
        else
        {
            _num.Text = string.Empty;
        }

        // Set up the correct price or "free" label.
        if(_listPrice != null)
        {
            if(item.IsFree)
            {
                // For free items the currency icon is pushed a long way along z, and the highlight
                // moves 0.5 units along z.
                _gem.transform.position += new Vector3(0, 0, 1000000);

                _listPrice.Text = "Free!";
                Assert.Test(_highlight != null, "_highlight != null");
                _highlight.transform.position -= new Vector3(0, 0, 0.5f);
            }
            else if (action == "upsell")
            {
                _listPrice.Text = string.Empty;
                // offset is always 0 because the text was just emptied. The icon is therefore
                // placed at the start of the eight spaces that pad the number, then moved down 6
                // units.
                int offset = _listPrice.Text.Length;
                _listPrice.Text += "        " + item.UpsellPrice.ToString();
                _gem.transform.position = _listPrice.GetInsertionPointPos(offset);
                _gem.transform.position += new Vector3(0, -6, 0);
            }
            else
            {
                _listPrice.Text = string.Empty;
                int offset = _listPrice.Text.Length;
                _listPrice.Text += "        " + item.Price.ToString();
                _gem.transform.position = _listPrice.GetInsertionPointPos(offset);
                _gem.transform.position += new Vector3(0, -6, 0);
            }
        }

        // Calculate discount percentage.
        if(_discount != null)
        {
            if(item.IsFree)
            {
                _discount.Text = string.Empty;
                _discount.transform.position += new Vector3(_descLabel.GetWidth(desc) + 8, 6, 0);
            }
            else if(action == "upsell")
            {
                // Shows the percent saved against the full price: UpsellPrice 75 and Price 100
                // give 100 - 75 / 100 * 100 = 25, shown as "25% off!". The float is printed
                // without rounding.
                _discount.Text = "" + ((100.0f - (float)item.UpsellPrice / (float)item.Price * 100.0f)) + "% off!";
                // Placed 8 units past the width of the name text.
                _discount.transform.position += new Vector3(_descLabel.GetWidth(desc) + 8, 0, 0);
            }
            else
            {
                _discount.Text = string.Empty;
            }
        }

        // If this item is already owned, display the amount.
        if (_inventory != null)
        {
            _inventory.Text = string.Empty;
            // Ownership is shown only on paid "buy" rows, for example "(you own 2)".
            if (num > 0 && action != "upsell" && !item.IsFree)
            {
                _inventory.Text = "(you own " + num + ")";
                _inventory.transform.position += new Vector3(_descLabel.GetWidth(_descLabel.Text) + 8, 0, 0);
            }
        }
		
		// grab the wo prefab from the wo pool
		var wOPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent< WOPrefabContainer >();
		Assert.Test( Globals.ConnectionMgr.LibraryConfig != null );
		
		// A null Icon is looked up as an empty key; when no description or icon object comes back,
		// the row gets no icon.
		string iconKey = (item.Icon == null) ? string.Empty : item.Icon;
		WODesc desc2 = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(iconKey, NetworkSyncID.None);
		if(desc2 != null)
		{
			GameObject iconObj = wOPrefabContainer.GetWOIconGameObject(desc2, WOPrefabIconStyle.Normal);
			if(iconObj != null)
			{
				// The icon is reparented next to the placeholder, registered with the list item
				// container, and set one unit lower in local z than the placeholder.
				iconObj.transform.parent = _iconBack.transform.parent;
				_listItemContainer.AddChild(iconObj);
				iconObj.transform.localPosition = new Vector3(_iconBack.transform.localPosition.x,
																_iconBack.transform.localPosition.y,
																_iconBack.transform.localPosition.z - 1);

	            // The icon's visibility follows the placeholder's own active flag.
	            iconObj.SetActive(_iconBack.activeSelf);
			}
		}

        _button.scriptWithMethodToInvoke = this;
        // The button calls the method by its name, so the private OnClick must keep exactly this
        // name.
        _button.methodToInvoke = "OnClick";
	}
	
	
	public static string GetDateString(System.DateTime expires)
	{
        // Days 11 to 13 are forced to "th". Day 22 gives rem 2 and "nd", day 12 gives "th", and
        // day 31 gives "st".
        int rem = expires.Day % 10;
        if (expires.Day >= 11 && expires.Day <= 13)
        {
            rem = 0;
        }

        switch (rem)
        {
            case 1: return expires.ToString("dddd, MMMM d\"st\"");
            case 2: return expires.ToString("dddd, MMMM d\"nd\"");
            case 3: return expires.ToString("dddd, MMMM d\"rd\"");
            default: return expires.ToString("dddd, MMMM d\"th\"");
        }
	}
	
	
    private void OnClick()
    {
        _panel.OnClick(_item);
    }

    [UsedImplicitly]
    private void Awake()
    {
    // Each lookup expects a child with exactly this name. If one is missing, Awake throws before
    // the later fields are set.
    _back = transform.Find("Back").gameObject;
    _descLabel = transform.Find("DescLabel").GetComponent<SpriteText>();
    _listPrice = transform.Find("CostLabel").GetComponent<SpriteText>();
    _num = transform.Find("Num").GetComponent<SpriteText>();
    _discount = transform.Find("Discount").GetComponent<SpriteText>();
    _inventory = transform.Find("Inventory").GetComponent<SpriteText>();
    _iconBack = transform.Find("BlueprintBack").gameObject;
    _button = transform.Find("BuyButton").GetComponent<BTButton>();
    _gem = transform.Find("CurrencyIcon").GetComponent<PackedSprite>();
    _highlight = transform.Find("Highlight").GetComponent<BTButton>();
    _listItemContainer = GetComponent<UIListItemContainer>();
    }
}
