using System;
using System.Collections.Generic;
using PlayerIOClient;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class InventoryItem
{
	public readonly string Key;
	public readonly string PayVaultID;

	// Warning! - Invalidated if IsPermanent is true (converted to UTC)
	//            But when present we always convert to UTC in the get and set functions
	public DateTime ExpirationDate;		// default DateTime.UtcNow

    // set the arrival date when you're adding brand new items to the vault
	// day-by-day arrival.
	// Warning! - Invalidated if IsPermanent is true (converted to UTC)
	//            But when present we always convert to UTC in the get and set functions
	public DateTime ArrivalDate;		// default DateTime.UtcNow

	public DateTime LastDateFree;		// this is CURRENTLY BROKEN - don't touch it!

    // if this is true then we DON'T need to set an expiration date.
	// items that are granted with purchases are permanent.
	public readonly bool IsFullyOwned;		// default: true

	public readonly bool IsInfinite;		// default: false

    public InventoryItem(DatabaseObject obj)
	{
		Key = obj.Contains("Key") ? obj.GetString("Key") : "Unknown";
		PayVaultID = obj.Contains("PayVaultID") ? obj.GetString("PayVaultID") : "Unknown";
		ExpirationDate = (obj.Contains("ExpirationDate") ? obj.GetDateTime("ExpirationDate") : DateTime.UtcNow);
		IsFullyOwned = obj.Contains("IsFullyOwned") && obj.GetBool("IsFullyOwned");
		LastDateFree = obj.Contains("LastDateFree") ? obj.GetDateTime("LastDateFree") : DateTime.UtcNow;
		IsInfinite = obj.Contains("IsInfinite") && obj.GetBool("IsInfinite");
	}

	public InventoryItem(string key)
	{
		Key = key;
		PayVaultID = string.Empty;
		ExpirationDate = DateTime.UtcNow;
		ArrivalDate = DateTime.UtcNow;
		LastDateFree = DateTime.UtcNow;
		IsFullyOwned = true;
	}


    public InventoryItem(VaultItem item)
    {
        Key = item.ItemKey;
        PayVaultID = item.Id;
        ExpirationDate = (item.Contains("ExpirationDate") ? item.GetDateTime("ExpirationDate") : DateTime.MinValue);
        IsFullyOwned = item.Contains("IsFullyOwned") && item.GetBool("IsFullyOwned");
        LastDateFree = item.Contains("LastDateFree") ? item.GetDateTime("LastDateFree") : DateTime.MinValue;
        IsInfinite = item.Contains("IsInfinite") && item.GetBool("IsInfinite");
    }

	public InventoryItem(Serializer serializer)
	{
		Key = serializer.GetString();
		PayVaultID = serializer.GetString();
		ExpirationDate = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
		ArrivalDate = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
		LastDateFree = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
		IsFullyOwned = serializer.GetBoolean();
		IsInfinite = serializer.GetBoolean();
	}

	public void SaveToDb(DatabaseObject obj)
	{
		obj.Set("Key", Key);
		obj.Set("PayVaultID", PayVaultID);
		obj.Set("ExpirationDate", ExpirationDate);
		obj.Set("LastDateFree", LastDateFree);
		obj.Set("IsFullyOwned", IsFullyOwned);
		obj.Set("IsInfinite", IsInfinite);
	}

	// whether the item has expired.
	// UTC-ness assumed for ExpirationDate
	public bool IsExpired()
	{
		if (IsFullyOwned) {
			return false;
		}
		
		if (ExpirationDate == DateTime.MinValue)
			return false;

		return (DateTime.UtcNow >= ExpirationDate);
	}

	public static void CopyListToMessage(Message msg, List<InventoryItem> items)
	{
		ByteSerializer bs = new ByteSerializer();
		bs.SaveVersion = SaveVersion.ReduceGameBinary;

		bs.Add(items.Count);
		foreach (InventoryItem item in items)
		{
			item.Save(bs);
		}

		msg.Add(bs.GetBytes(false));
	}

	public static List<InventoryItem> CopyListFromMessage(Message msg, uint index)
	{
		byte[] raw = msg.GetByteArray(index);
		ByteSerializer bs = new ByteSerializer(raw, false);
		bs.SaveVersion = SaveVersion.ReduceGameBinary;
			
		int count = bs.GetInt();
		List<InventoryItem> rval = new List<InventoryItem>(count);
		for (int n = 0; n < count; n++)
		{
			InventoryItem item = new InventoryItem(bs);
			rval.Add(item);
		}

		return rval;
	}

	public void Save(Serializer serializer)
	{
		serializer.Add(Key);
		serializer.Add(PayVaultID);
		serializer.Add(ExpirationDate.Ticks);
		serializer.Add(ArrivalDate.Ticks);
		serializer.Add(LastDateFree.Ticks);
		serializer.Add(IsFullyOwned);
		serializer.Add(IsInfinite);
	}

	// copy this item's vault properties onto a BuyItemInfo.
	public void SetVaultProperties(ref BuyItemInfo info) {
		info.Set("IsFullyOwned", IsFullyOwned);
		info.Set("ExpirationDate", ExpirationDate);
		info.Set("AwardedOn", DateTime.UtcNow);
	}
}
