/*
 * Loads the list of market items either from a config XML root or from a save stream. From XML, it
 * keeps only MARKETITEM nodes whose Valid element is true for the given config set. Save writes
 * the count followed by each item, which the Serializer constructor reads back in the same order.
 * MarketItems exposes the internal list itself, not a copy.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class MarketItemMgr
    {
        private readonly List<MarketItem> _lookup;

        public MarketItemMgr(XmlNode root, int configSet)
        {
            // A null root, or a null node list, gives an empty manager.
            if (root == null)
            {
                _lookup = new List<MarketItem>();
                return;
            }

            XmlNodeList marketItemList = root.SelectNodes("MARKETITEM");
            if (marketItemList == null)
            {
                _lookup = new List<MarketItem>();
                return;
            }

            _lookup = new List<MarketItem>(marketItemList.Count);
            foreach (XmlNode marketItemNode in marketItemList)
            {
                // Valid defaults to false, so a node without it is skipped.
                bool shouldLoad = HelperFunctions.GetBoolValueInElement(marketItemNode, "Valid", false, configSet);
                if (!shouldLoad)
                {
                    continue;
                }

                var marketItem = new MarketItem(marketItemNode, configSet);
                _lookup.Add(marketItem);
            }
        }

        public MarketItemMgr(Serializer serializer)
        {
            // Streams older than AddedMarketItemMgr carry no items, so nothing is read.
            if (serializer.SaveVersion < SaveVersion.AddedMarketItemMgr)
            {
                _lookup = new List<MarketItem>();
                return;
            }

            var numInGetter = serializer.GetInt();
            _lookup = new List<MarketItem>(numInGetter);

            for (int i = 0; i < numInGetter; ++i)
            {
                var marketItem = new MarketItem(serializer);
                _lookup.Add(marketItem);
            }
        }

        public List<MarketItem> MarketItems
        {
            get { return _lookup; }
        }

        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(_lookup.Count);
            foreach (var marketItem in _lookup)
            {
                marketItem.Save(serializer, saveType);
            }
        }
    }
}
