using System;
using PlayerIOClient;

public class PurchaseInfo
{
    public PurchaseInfo(string key, DateTime time, int cost)
    {
        Key = key;
        PurchaseTime = time;
        CrownCost = cost;
    }

    public PurchaseInfo(DatabaseObject obj)
    {
        Key = obj.Contains("Key") ? obj.GetString("Key") : string.Empty;
        PurchaseTime = obj.Contains("PurchaseTime") ? obj.GetDateTime("PurchaseTime") : DateTime.UtcNow;
        CrownCost = obj.Contains("CrownCost") ? obj.GetInt("CrownCost") : 0;
    }

    /// <summary>
    /// The Key of the GoodsDescriptor associated with this purchase.
    /// </summary>
    public string Key { get; private set; }

    /// <summary>
    /// When the purchase occurred.
    /// </summary>
    public DateTime PurchaseTime { get; private set; }

    /// <summary>
    /// How many crowns were spent.
    /// </summary>
    public int CrownCost { get; private set; }

    public void SaveToDb(DatabaseObject obj)
    {
        obj.Set("Key", Key);
        obj.Set("PurchaseTime", PurchaseTime);
        obj.Set("CrownCost", CrownCost);
    }
}
