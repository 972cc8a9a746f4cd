/*
 * Holds chest loot keys per star count for one map difficulty. From config XML it always builds
 * six lists, index n holding the Chest entries under StarN, so ChestDrops[3] holds the Star3
 * chests. Save and the Serializer constructor share one layout: the difficulty string, a list
 * count, then per list a count and its keys. A client-stripped save writes a zero count, so a copy
 * loaded from it has an empty ChestDrops.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class LootDrops
    {
        public LootDrops(Serializer serializer)
        {
            this.MapDiff = serializer.GetString();

            int numChests = serializer.GetInt();
            this.ChestDrops = new List<List<string>>(numChests);
            for (int chestIndex = 0; chestIndex < numChests; ++chestIndex)
            {
                int numLoots = serializer.GetInt();
                List<string> loots = new List<string>(numLoots);
                this.ChestDrops.Add(loots);
                for (int lootIndex = 0; lootIndex < numLoots; ++lootIndex)
                {
                    loots.Add(serializer.GetString());
                }
            }
        }

        public LootDrops(XmlNode dropsElem, int configSet)
        {
            this.MapDiff = HelperFunctions.GetStringValueInElement(dropsElem, "Difficulty", string.Empty, configSet);

            this.ChestDrops = new List<List<string>>();
            // Stars 0 through 5 inclusive give six lists; a star level with no Chest nodes still
            // gets an empty list, which keeps the index equal to the star count.
            for (int numStars = 0; numStars <= 5; ++numStars)
            {
                string starsField = String.Format("Star{0}/Chest", numStars);

                List<string> chestLootKeyList = new List<string>();
                this.ChestDrops.Add(chestLootKeyList);

                XmlNodeList starNodeList = dropsElem.SelectNodes(starsField);
                foreach (XmlNode starNode in starNodeList)
                {
                    string lootKey = HelperFunctions.GetStringValueInNode(starNode, string.Empty, configSet);
                    chestLootKeyList.Add(lootKey);
                }
            }
        }

        public string MapDiff { get; private set; }
        public List<List<string>> ChestDrops { get; private set; }

        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(this.MapDiff);

            // With a zero count the reader builds no lists at all, not six empty ones.
            if (saveType == Config.SaveType.StripForClient)
            {
                serializer.Add(0);       // to be safe, don't send down possible loot lists since it's not usually needed
            }
            else
            {
                serializer.Add(this.ChestDrops.Count);
                foreach (List<string> lootKeyList in this.ChestDrops)
                {
                    serializer.Add(lootKeyList.Count);
                    foreach (string lootKey in lootKeyList)
                    {
                        serializer.Add(lootKey);
                    }
                }
            }
        }
    }
}
