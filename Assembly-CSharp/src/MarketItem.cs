/*
 * Describes a purchasable market bundle and its sub-items, loadable from an XML config node, a
 * database object, a vault item or a serializer stream, and writable back to a database object or
 * serializer. Each loader fills the same properties and then derives MayContainInfiniteSubItem
 * from SubItems, except the serializer loader, which reads that flag from the stream.
 * GenerateBuyInfos fans the sub-items out into BuyItemInfo entries through MarketSubItem, tagging
 * each with this item's Key. GetPaidCopy produces a copy flagged so that IsFree reports false.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using System.Xml;
using LanleVo.Simulation;
using static LanleVo.Simulation.Config;

public class MarketItem
{
	// xml constructor
	public MarketItem(XmlNode xmlNode, int configSet)
	{
		// configSet is forwarded to each lookup, and the third argument is the fallback, so a
		// missing Expires element becomes DateTime.MinValue, which IsFree treats as never free.
		Key = HelperFunctions.GetStringValueInElement(xmlNode, "Key", string.Empty, configSet);
		DisplayName = HelperFunctions.GetStringValueInElement(xmlNode, "DisplayName", string.Empty, configSet);
		Description = HelperFunctions.GetStringValueInElement(xmlNode, "Description", string.Empty, configSet);
		Expires = HelperFunctions.GetDateTimeValueInElement(xmlNode, "Expires", DateTime.MinValue, configSet);
		Price = HelperFunctions.GetIntValueInElement(xmlNode, "Price", 0, configSet);
		ShowInMarket = HelperFunctions.GetBoolValueInElement(xmlNode, "ShowInMarket", false, configSet);
		NumPurchasesAllowed = HelperFunctions.GetIntValueInElement(xmlNode, "NumPurchasesAllowed", 0, configSet);
		Icon = HelperFunctions.GetStringValueInElement(xmlNode, "Icon", string.Empty, configSet);

		// Sub-items come from Item children of an Items element; with none found, SubItems is
		// still an empty list rather than null, so later loops can iterate it directly.
		XmlNodeList subItemNodes = xmlNode.SelectNodes("Items/Item");
		if (subItemNodes == null || subItemNodes.Count == 0)
		{
			SubItems = new List<MarketSubItem>();
		}
		else
		{
			SubItems = new List<MarketSubItem>(subItemNodes.Count);
			foreach (XmlNode subNode in subItemNodes)
			{
				MarketSubItem subItem = new MarketSubItem(subNode, configSet);
				// Entries without a Key are dropped here, so the list can end up shorter than the
				// capacity reserved from the node count.
				if (string.IsNullOrEmpty(subItem.Key))
				{
					continue;
				}
				SubItems.Add(subItem);
			}
		}

        // Computed after filtering, so a dropped keyless entry never counts toward the flag.
        // ResaleValue and UpsellPrice have no XML source and stay zero.
        MayContainInfiniteSubItem = IsAtLeastOneSubItemInfinite(SubItems);		
		ResaleValue = 0;
		UpsellPrice = 0;
	}

	// database constructor
	public MarketItem(DatabaseObject obj)
	{
		// The key comes from the database object's own key rather than a field, matching SaveToDb,
		// which writes no Key field.
		Key = obj.Key;
		DisplayName = obj.Contains("DisplayName") ? obj.GetString("DisplayName") : string.Empty;
		Description = obj.Contains("Description") ? obj.GetString("Description") : string.Empty;
		Expires = obj.Contains("Expires") ? obj.GetDateTime("Expires") : DateTime.MinValue;
		// Stored field names differ from the property names: Price is stored as PriceCoins and
		// ResaleValue as SellPrice, as SaveToDb writes them.
		Price = obj.Contains("PriceCoins") ? obj.GetInt("PriceCoins") : 0;
		ResaleValue = obj.Contains("SellPrice") ? obj.GetInt("SellPrice") : 0;
		UpsellPrice = obj.Contains("UpsellPrice") ? obj.GetInt("UpsellPrice") : 0;
		ShowInMarket = obj.Contains("ShowInMarket") && obj.GetBool("ShowInMarket");
		NumPurchasesAllowed = obj.Contains("NumPurchasesAllowed") ? obj.GetInt("NumPurchasesAllowed") : 0;
		Icon = obj.Contains("Icon") ? obj.GetString("Icon") : string.Empty;
		
		// Starts empty so a record without a SubItems field still loads as an empty list; unlike
		// the XML path, keyless entries are kept.
		SubItems = new List<MarketSubItem>();
		if (obj.Contains("SubItems"))
		{
			DatabaseArray subItemArray = obj.GetArray("SubItems");
			SubItems = new List<MarketSubItem>(subItemArray.Count);

			for (int n = 0; n < subItemArray.Count; n++)
			{
				DatabaseObject subObj = subItemArray.GetObject(n);
				MarketSubItem subItem = new MarketSubItem(subObj);
				SubItems.Add(subItem);
			}
		}

        MayContainInfiniteSubItem = IsAtLeastOneSubItemInfinite(SubItems);
	}

    // copy from Vault Item
    public MarketItem(VaultItem vaultItem)
    {
        // Uses the same field names and defaults as the database constructor, taking the key from
        // ItemKey instead.
        Key = vaultItem.ItemKey;
        DisplayName = vaultItem.Contains("DisplayName") ? vaultItem.GetString("DisplayName") : string.Empty;
        Description = vaultItem.Contains("Description") ? vaultItem.GetString("Description") : string.Empty;
        Expires = vaultItem.Contains("Expires") ? vaultItem.GetDateTime("Expires") : DateTime.MinValue;
        Price = vaultItem.Contains("PriceCoins") ? vaultItem.GetInt("PriceCoins") : 0;
        ResaleValue = vaultItem.Contains("SellPrice") ? vaultItem.GetInt("SellPrice") : 0;
        UpsellPrice = vaultItem.Contains("UpsellPrice") ? vaultItem.GetInt("UpsellPrice") : 0;
        ShowInMarket = vaultItem.Contains("ShowInMarket") && vaultItem.GetBool("ShowInMarket");
        NumPurchasesAllowed = vaultItem.Contains("NumPurchasesAllowed") ? vaultItem.GetInt("NumPurchasesAllowed") : 0;
        Icon = vaultItem.Contains("Icon") ? vaultItem.GetString("Icon") : string.Empty;

        SubItems = new List<MarketSubItem>();
        if (vaultItem.Contains("SubItems"))
        {
            DatabaseArray subItemArray = vaultItem.GetArray("SubItems");
            SubItems = new List<MarketSubItem>(subItemArray.Count);

            for (int n = 0; n < subItemArray.Count; n++)
            {
                DatabaseObject subObj = subItemArray.GetObject(n);
                MarketSubItem subItem = new MarketSubItem(subObj);
                SubItems.Add(subItem);
            }
        }

        MayContainInfiniteSubItem = IsAtLeastOneSubItemInfinite(SubItems);
    }

/// <summary>
/// Field order must mirror Save exactly. Fields added in later save versions are read only when the
/// stream's SaveVersion is high enough; for example, a version 189 stream carries
/// NumPurchasesAllowed but not Icon, so Icon becomes empty and the infinite flag false.
/// </summary>
public MarketItem(Serializer serializer)
	{
		Key = serializer.GetString();
		DisplayName = serializer.GetString();
		Description = serializer.GetString();
		Expires = serializer.GetDateTime();
		Price = serializer.GetInt();
		ResaleValue = serializer.GetInt();
		UpsellPrice = serializer.GetInt();
		if ((int)serializer.SaveVersion >= 188)
		{
			ShowInMarket = serializer.GetBoolean();
		}
		else 
		{
			ShowInMarket = false;
		}
		if ((int)serializer.SaveVersion >= 189)
		{
			NumPurchasesAllowed = serializer.GetInt();
		}
		else 
		{
			NumPurchasesAllowed = 0;
		}
        if ((int)serializer.SaveVersion >= 192)
        {
            Icon = serializer.GetString();
            // Taken from the stream rather than recomputed, so the flag survives even when the
            // sub-item list was stripped for a client.
            MayContainInfiniteSubItem = serializer.GetBoolean();
        }
        else
        {
            Icon = string.Empty;
            MayContainInfiniteSubItem = false;
        }

		// A count prefix is followed by that many sub-items; a stripped save writes 0, giving an
		// empty list here.
		int subItemCount = serializer.GetInt();
		SubItems = new List<MarketSubItem>(subItemCount);
		for (int n = 0; n < subItemCount; n++)
		{
			MarketSubItem subItem = new MarketSubItem(serializer);
			SubItems.Add(subItem);
		}
	}

	// used by GetPaidCopy
	private MarketItem()
	{

	}

	public string Key { get; private set; }
	public string DisplayName { get; private set; }
	public string Description { get; private set; }
    public string Icon { get; private set; }

	// This property refers to when the market item will no longer be available on the market.
	// When this date has passed, the market item becomes irrelevant and is destroyed (save for legacy incentives)
	public DateTime Expires { get; private set; }

	// I/O currency price of the item, as determined by the market host
	public int Price { get; private set; }
	public List<MarketSubItem> SubItems { get; private set; }
	public int ResaleValue { get; private set; }
    public int UpsellPrice { get; private set; }
	public int NumPurchasesAllowed { get; private set; }
	public bool ShowInMarket { get; private set; }    // false for grab bag bundles that are more often bought directly from somewhere else in the UI (Saloon Roulette, the grabbag machine)

    // cache this instead of recalculating it every time we might need it
    // if you modify the SubItems list of this MarketItem you're on the hook
    // to compute this yourself.
    public bool MayContainInfiniteSubItem {get; private set; }

	/// <summary>
	/// Free only while a real expiry is set and still ahead: with Expires an hour from now this
	/// returns true, and once that time passes it returns false.
	/// </summary>
	public bool IsFree
	{
		get
		{
			// Never return free on a paid copy!
			if (_isPaidCopy)
			{
				return false;
			}
			if (Expires == DateTime.MinValue)
			{
				return false;
			}
			return DateTime.UtcNow < Expires;
		}	
	}

    /// <summary>
    /// Returns false for a null or empty sequence and stops at the first infinite sub-item.
    /// </summary>
    private static bool IsAtLeastOneSubItemInfinite(IEnumerable<MarketSubItem> subItems)
    {
        bool mayContainInfiniteSubItem = false;
        if (subItems == null)
        {
            return mayContainInfiniteSubItem;
        }
        foreach (MarketSubItem sub in subItems)
        {
            if (sub.IsInfinite)
            {
                mayContainInfiniteSubItem = true;
                break;
            }
        }
        return mayContainInfiniteSubItem;
    }

	/// <summary>
	/// Key is not written, since the database object's own key carries it. Null strings are stored
	/// as empty so the loaders' string reads get a value.
	/// </summary>
	public void SaveToDb(DatabaseObject obj)
	{
		obj.Set("DisplayName", DisplayName ?? string.Empty);
		obj.Set("Description", Description ?? string.Empty);
		obj.Set("Expires", Expires);
		obj.Set("PriceCoins", Price);
		obj.Set("SellPrice", ResaleValue);
        obj.Set("UpsellPrice", UpsellPrice);
		obj.Set("ShowInMarket", ShowInMarket);
		obj.Set("NumPurchasesAllowed", NumPurchasesAllowed);
        obj.Set("Icon", Icon ?? string.Empty);

		// The SubItems field is written only when there is at least one entry; the loaders treat
		// its absence as an empty list.
		if ((SubItems != null) && (SubItems.Count > 0))
		{
			DatabaseArray subItemArray = new DatabaseArray();
			foreach (MarketSubItem subItem in SubItems)
			{
				DatabaseObject subObj = new DatabaseObject();
				subItem.SaveToDb(subObj);
				subItemArray.Add(subObj);
			}
			obj.Set("SubItems", subItemArray);
		}
	}

	/// <summary>
	/// Always writes the newest layout, including every version-gated field the serializer
	/// constructor checks, in the same order.
	/// </summary>
	public void Save(Serializer serializer, SaveType saveType)
	{
		serializer.Add(Key);
		serializer.Add(DisplayName);
		serializer.Add(Description);
		serializer.Add(Expires);
		serializer.Add(Price);
		serializer.Add(ResaleValue);
        serializer.Add(UpsellPrice);
		serializer.Add(ShowInMarket);
		serializer.Add(NumPurchasesAllowed);
        serializer.Add(Icon);
        serializer.Add(MayContainInfiniteSubItem);

		// Clients receive the header fields and MayContainInfiniteSubItem but a zero sub-item
		// count, so sub-item keys, chances and infinite flags are not sent.
		if (saveType == SaveType.StripForClient)
		{
			serializer.Add(0);
		}
		else
		{
			serializer.Add(SubItems.Count);
			foreach (MarketSubItem subItem in SubItems)
			{
				subItem.Save(serializer);
			}
		}
	}

    /// <summary>
    /// Concatenates each sub-item's buy infos, passing Key as their source; a sub-item may
    /// contribute none, for example a wo_ key whose description is missing or cannot exist in the
    /// vault.
    /// </summary>
    public List<BuyItemInfo> GenerateBuyInfos(WODescMgr woDescMgr)
    {
        List<BuyItemInfo> rval = new List<BuyItemInfo>();
        if (SubItems != null)
        {
            foreach (MarketSubItem subitem in SubItems)
            {
                // Call the shared helper function to do the work
                rval.AddRange(subitem.GenerateBuyInfos(Key, woDescMgr));
            }
        }

        return rval;		
    }
	
	/// <summary>
	/// Set only through GetPaidCopy's initializer; it makes IsFree return false regardless of
	/// Expires.
	/// </summary>
	private bool _isPaidCopy = false;
	public MarketItem GetPaidCopy()
	{
		// Uses the private parameterless constructor with an object initializer, which can reach
		// the private setters.
		MarketItem itemWithCopiedDataForPaidCopy = new MarketItem
		{
			Key = Key,
			DisplayName = DisplayName,
			Description = Description,
			_isPaidCopy = true,	// Internal flag, tells us there's a slightly different copy of the market item to avoid sending expires to clients
			Expires = Expires, 
			Price = Price, 
			ResaleValue = ResaleValue, 
			UpsellPrice = UpsellPrice,
			ShowInMarket = ShowInMarket,
			NumPurchasesAllowed = NumPurchasesAllowed,
            Icon = Icon,
            MayContainInfiniteSubItem = MayContainInfiniteSubItem
		};

		return itemWithCopiedDataForPaidCopy;
	}
}
