/*
 * Fills one row of a store list from a MarketItem. Awake looks up the row's child objects by name,
 * and Init then sets the labels, places the currency icon beside the price, attaches the item's
 * icon and routes the buy button to OnClick. Awake must run before Init, since Init uses every
 * field Awake assigns. A click hands the stored item back to the parent panel.
 */
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MarketEntry : MonoBehaviour
{
    public MouseoverUI MouseoverUI;

	GameObject _back;

	// Labels
	SpriteText _descLabel;
	SpriteText _listPrice;
	SpriteText _num;

	// Gem
	PackedSprite _gem;

	PackedSprite _highlight;

	BTButton _button;

	LibraryStorePanel _panel;

	MarketItem _item;

	public void Init(MarketItem item, int index, int num, string action, LibraryStorePanel parentPanel)
	{
		_panel = parentPanel;
		_item = item;

		// Odd indexes (1, 3, 5) put the background button into the disabled state, so alternate
		// rows look different.
		if(index % 2 == 1)
		{
			_back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		_descLabel.Text = item.DisplayName;

		if(action == "buy" && item.IsFree)
		{
			// Raises the description 6 units so the trial-expiry text in _num sits below it.
			_descLabel.transform.position += new Vector3(0f, 6f, 0f);
			_num.Text = "free to try until " + GetDateString(item);
		}
		else
		{
			_num.Text = string.Empty;
		}

		// Set the price
		if(_listPrice != null)
		{
			if(item.IsFree)
			{
				// Pushes the gem 1,000,000 units along z instead of deactivating it.
				_gem.transform.position += new Vector3(0f, 0f, 1000000f);
				_listPrice.Text = "Free!";

				Assert.Test(_highlight != null, "_highlight != null");
				_highlight.transform.position -= new Vector3(0f, 0f, 0.5f);
			}
			else if (action == "upsell")
			{
				_listPrice.Text = "On Sale for ";
				// The offset is the length of "On Sale for ", which is 12, so the gem lands at the
				// start of the eight-space gap and then drops 6 units.
				var offset = _listPrice.Text.Length;
				_listPrice.Text += "        " + item.UpsellPrice.ToString(CultureInfo.InvariantCulture);
				_gem.transform.position = _listPrice.GetInsertionPointPos(offset);
				_gem.transform.position += new Vector3(0f, -6f, 0f);
			}
			else
			{
				_listPrice.Text = string.Empty;
				// The text is empty here, so the offset is 0 and the gem sits at the start of the
				// gap before the price.
				var offset = _listPrice.Text.Length;
				_listPrice.Text += "        " + item.Price.ToString(CultureInfo.InvariantCulture);
				_gem.transform.position = _listPrice.GetInsertionPointPos(offset);
				_gem.transform.position += new Vector3(0f, -6f, 0f);
			}
		}

		// Now attempt to find and spawn the appropriate image for this WO
		var container =
			GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();

		Assert.Test(Globals.ConnectionMgr.LibraryConfig != null);
		var WODesc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(item.Key);
		if(WODesc != null)
		{
			var obj = container.GetWOIconGameObject(WODesc, WOPrefabIconStyle.Normal);
			if(obj != null)
			{
				obj.transform.parent = _back.transform;
				obj.transform.position += new Vector3(0f, 0f, 1f);
				obj.SetActive(_back.activeSelf);
				MouseoverUI.SetMouseoverRedirect(obj.GetComponent<Mouseover>());
			}
		}

		// The button
		_button.scriptWithMethodToInvoke = this;
		// The method is looked up by name, so renaming OnClick breaks the button.
		_button.methodToInvoke = "OnClick";
	}

	/// <summary>
	/// Day 12 gives 12 / 10 == 1, so it gets "th". Day 22 gives 22 % 10 == 2, so it gets "nd". Day
	/// 30 falls to the default "th".
	/// </summary>
	public static string GetDateString(MarketItem item)
	{
		// Days 11-13 always take "th".
		if (item.Expires.Day / 10 == 1)
			return item.Expires.ToString("dddd, MMMM d\"th\"");

		// The %10 thing makes sure for days 21-30 that we don't use a 0th or 20th suffix.
		switch (item.Expires.Day % 10)
		{
			case 1:
				return item.Expires.ToString("dddd, MMMM d\"st\"");
			case 2:
				return item.Expires.ToString("dddd, MMMM d\"nd\"");
			case 3:
				return item.Expires.ToString("dddd, MMMM d\"rd\"");
			default:
				return item.Expires.ToString("dddd, MMMM d\"th\"");
		}
	}

	[UsedImplicitly] void OnClick()
	{
		_panel.OnClick(_item);
	}

	// Set up the instance variables
	[UsedImplicitly] void Awake()
	{
		// A missing child name makes Find return null, and the chained call then throws.
		_back = transform.Find("Back").gameObject;
		_descLabel = transform.Find("DescLabel").GetComponent<SpriteText>();
		_listPrice = transform.Find("CostLabel").GetComponent<SpriteText>();
		_num = transform.Find("Num").GetComponent<SpriteText>();
		_button = transform.Find("BuyButton").GetComponent<BTButton>();
		_gem = transform.Find("CurrencyIcon").GetComponent<PackedSprite>();
		_highlight = transform.Find("Highlight").GetComponent<PackedSprite>();
	}
}
