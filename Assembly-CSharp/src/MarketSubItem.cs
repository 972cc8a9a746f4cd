using System;
using System.Collections.Generic;
using PlayerIOClient;
using System.Xml;
using LanleVo.Simulation;

public class MarketSubItem
{
	public MarketSubItem(XmlNode xmlNode, int configSet)
	{
		Key = HelperFunctions.GetStringValueInElement(xmlNode, "Key", string.Empty, configSet);
		Chance = HelperFunctions.GetIntValueInElement(xmlNode, "Chance", 0, configSet);
		IsInfinite = HelperFunctions.GetBoolValueInElement(xmlNode, "IsInfinite", false, configSet);
	}

	public MarketSubItem(Serializer serializer)
	{
		Key = serializer.GetString();
		Chance = serializer.GetInt();
		IsInfinite = serializer.GetBoolean();
	}

	public MarketSubItem(DatabaseObject obj)
	{
		Key = obj.Contains("Key") ? obj.GetString("Key") : string.Empty;
		Chance = obj.Contains("Chance") ? obj.GetInt("Chance") : 100;
		IsInfinite = obj.Contains("IsInfinite") ? obj.GetBool("IsInfinite") : false;
	}

	// WO name
	public string Key
	{ get; private set; }

	// 0 <= Chance <= 100
	public int Chance
	{ get; private set; }

	public bool IsInfinite
	{ get; private set; }

	public void Save(Serializer serializer)
	{
		serializer.Add(Key);
		serializer.Add(Chance);
		serializer.Add(IsInfinite);
	}

	public void SaveToDb(DatabaseObject obj)
	{
		obj.Set("Key", Key ?? string.Empty);
		obj.Set("Chance", Chance);
		obj.Set("IsInfinite", IsInfinite);
	}

    // Generate the player vault for items in this sub item.
    // a LOT of items share the same exact code in MarketItem, so we'll have this
    // do the heavy lifting for us.
    // Any BuyItemInfo's that are generated will include the sourceKey and Infinite
    // values
    public List<BuyItemInfo> GenerateBuyInfos(string sourceKey, WODescMgr woDescMgr)
    {
        // generate the BuyItemInfo
        List<BuyItemInfo> rval = new List<BuyItemInfo>();
        if (Key.StartsWith("wo_"))
        {
            // don't give out free WO gems they can't have.
            WODesc woDesc = woDescMgr.GetWODesc(Key, -1);
            if (woDesc != null && woDesc.CanExistInVault)
            {
                BuyItemInfo info = new BuyItemInfo(woDesc.Key);
                info.Set("IsInfinite", IsInfinite);
                info.Set("SourceKey", sourceKey);
                info.Set("AwardedOn", DateTime.UtcNow);	// thus we can still remove it 48 hours from now.
                rval.Add(info);
            }
        }
        else
        {
            BuyItemInfo info = new BuyItemInfo(Key);
            info.Set("AwardedOn", DateTime.UtcNow);	// thus we can still remove it 48 hours from now.						
            rval.Add(info);
        }

        return rval;	
    }
}   
