/*
 * Describes a booster pack: a key, display text, an item count and a list of per-slot rarity
 * chances. It is loaded from XML or the Serializer stream and written back by Save in the same
 * field order. It also turns a set of random numbers into the keys of the items the pack yields.
 * UnwrapBooster uses one number per slot: slots listed in ItemChances use their tier or the tier
 * below, and any remaining slots draw from tier 1.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class BoosterDesc
    {
        /// <summary>
        /// One listed slot: Tier is the rarity tier aimed for, and Chance is the highest roll that
        /// still keeps it. The XML names the tier Rarity.
        /// </summary>
        public class RarityChance
        {
            public int Tier;
            public int Chance;

            public RarityChance(Serializer serializer)
            {
                Tier = serializer.GetInt();
                Chance = serializer.GetInt();
            }

            public RarityChance(XmlNode node, int configSet)
            {
                Tier = HelperFunctions.GetIntValueInElement(node, "Rarity", 0, configSet);
                Chance = HelperFunctions.GetIntValueInElement(node, "Chance", 0, configSet);
            }

            public void Save(Serializer serializer)
            {
                serializer.Add(Tier);
                serializer.Add(Chance);
            }
        }

        public string Key
        {
            get;
            private set;
        }

        public string DisplayName
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public int NumItems
        {
            get;
            private set;
        }

        public List<RarityChance> ItemChances
        {
            get;
            private set;
        }

        public BoosterDesc(Serializer serializer)
        {
            Key = serializer.GetString();
            DisplayName = serializer.GetString();
            Description = serializer.GetString();
            NumItems = serializer.GetInt();
            int count = serializer.GetInt();
            // Save writes this count before the entries, so the list is sized from it.
            ItemChances = new List<RarityChance>(count);
            for (int i = 0; i < count; i++)
            {
                ItemChances.Add(new RarityChance(serializer));
            }
        }

        /// <summary>
        /// Passes "Unknown", "Booster Pack", an empty description and 5 items as the fallbacks.
        /// Cards/Card children become the rarity slots in document order, which is the order
        /// UnwrapBooster consumes them.
        /// </summary>
        public BoosterDesc(XmlNode xml, int configSet)
        {
            Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
            DisplayName = HelperFunctions.GetStringValueInElement(xml, "DisplayName", "Booster Pack", configSet);
            Description = HelperFunctions.GetStringValueInElement(xml, "ShortDescription", string.Empty, configSet);
            NumItems = HelperFunctions.GetIntValueInElement(xml, "NumItems", 5, configSet);
            ItemChances = new List<RarityChance>();

            XmlNode cardsNode = xml.SelectSingleNode("Cards");
            if (cardsNode != null)
            {
                XmlNodeList list = cardsNode.SelectNodes("Card");
                if (list != null)
                {
                    foreach (XmlNode node in list)
                    {
                        ItemChances.Add(new RarityChance(node, configSet));
                    }
                }
            }
        }

        /// <summary>
        /// Null strings are written as empty, so a round trip through the stream turns null into an
        /// empty string.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(Key ?? string.Empty);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(Description ?? string.Empty);
            serializer.Add(NumItems);
            serializer.Add(ItemChances.Count);
            foreach (RarityChance chance in ItemChances)
            {
                chance.Save(serializer);
            }
        }

        /// <summary>
        /// randomNumbers holds one roll per item. Each roll decides the tier and, by modulo, picks
        /// the item within that tier, so rolls must be non-negative for the index to be valid.
        /// Example: slot {Tier 3, Chance 20} with roll 35 drops to tier 2 because 35 &gt; 20, and
        /// with 7 tier-2 items it takes index 35 % 7 = 0.
        /// </summary>
        public List<string> UnwrapBooster(WODescMgr woDescMgr, int[] randomNumbers)
        {
            Assert.Test(randomNumbers.Length == NumItems, "randomNumbers.Length == NumItems");

            List<string> keys = new List<string>();
            int randomIndex = 0;
            foreach (RarityChance chance in ItemChances)
            {                
                int tier = chance.Tier;
                // if you rolled over the chance for this rarity, 
                // then decrement the tier one level
                if (randomNumbers[randomIndex] > chance.Chance)
                {
                    --tier;
                }
                List<WODescPackage> list = woDescMgr.GetWODescsOfRarityTier(tier);                
                Assert.Test(list.Count > 0, "list.Count > 0");
                keys.Add(list[randomNumbers[randomIndex] % list.Count].Key);
                ++randomIndex;
            }

            // Slots past those listed in ItemChances use the remaining rolls on tier 1. Example:
            // NumItems 5 with one listed slot gives four tier-1 picks.
            for (; randomIndex < NumItems; ++randomIndex)
            {
                List<WODescPackage> list = woDescMgr.GetWODescsOfRarityTier(1);
                Assert.Test(list.Count > 0, "list.Count > 0");
                keys.Add(list[randomNumbers[randomIndex] % list.Count].Key);
            }
            return keys;
        }
    }
}
