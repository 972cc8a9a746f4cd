/*
 * Holds the loot chest table keyed by chest key and the loot drop table keyed by map difficulty,
 * loaded from the binary save stream or from two XML elements. GetLoot uses a map difficulty and
 * star count to find a list of chest keys, rolls one choice per chest and returns that choice's
 * item keys. Validate checks that drop tables reference known chests and that chests reference
 * known items. Save writes chests and then drops, the order the stream constructor reads them
 * back.
 */
using PlayerIOClient;
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class LootMgr
    {
        public Dictionary<string, LootChest> LootChests;
        public Dictionary<string, LootDrops> LootDrops;

        public LootMgr(Serializer serializer)
        {
            // Streams saved before chests were added carry no loot data, so nothing is read and
            // both tables start empty; reading anyway would misalign every field that follows.
            if (serializer.SaveVersion < SaveVersion.LootChestsAdded)
            {
                LootChests = new Dictionary<string, LootChest>();
                LootDrops = new Dictionary<string, LootDrops>();
                return;
            }

            {
                int numChests = serializer.GetInt();
                LootChests = new Dictionary<string, LootChest>(numChests);
                for (int i = 0; i < numChests; i++)
                {
                    LootChest lootChest = new LootChest(serializer);
                    // Dictionary.Add throws on a repeated key, so two chests with the same key
                    // abort loading.
                    LootChests.Add(lootChest.Key, lootChest);
                }
            }

            {
                int numLootDrops = serializer.GetInt();
                LootDrops = new Dictionary<string, LootDrops>(numLootDrops);
                for (int i = 0; i < numLootDrops; i++)
                {
                    LootDrops lootDrops = new LootDrops(serializer);
                    // Drop tables are keyed by MapDiff, so two tables for the same map difficulty
                    // also throw here.
                    LootDrops.Add(lootDrops.MapDiff, lootDrops);
                }
            }
        }

        /// <summary>
        /// Only direct children named LOOTCHEST and LOOTDROP are read, and duplicate keys throw
        /// just as in the stream constructor.
        /// </summary>
        public LootMgr(XmlNode chestsElem, XmlNode dropsElem, int configSet)
        {
            LootChests = new Dictionary<string, LootChest>();

            XmlNodeList chests = chestsElem.SelectNodes("LOOTCHEST");

            foreach (XmlNode chest in chests)
            {
                LootChest newChest = new LootChest(chest, configSet);
                LootChests.Add(newChest.Key, newChest);
            }

            LootDrops = new Dictionary<string, LootDrops>();

            XmlNodeList drops = dropsElem.SelectNodes("LOOTDROP");
            foreach (XmlNode drop in drops)
            {
                LootDrops newDrops = new LootDrops(drop, configSet);
                LootDrops.Add(newDrops.MapDiff, newDrops);
            }
        }


        /// <summary>
        /// Counts precede each group so the reader knows how many items to read; saveType is passed
        /// on to each chest and drop table.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(LootChests.Count);
            foreach (LootChest lootChest in LootChests.Values)
            {
                lootChest.Save(serializer, saveType);
            }

            serializer.Add(LootDrops.Count);
            foreach (LootDrops lootDrops in LootDrops.Values)
            {
                lootDrops.Save(serializer, saveType);
            }
        }


        /// <summary>
        /// Checks references in both directions: chest keys used by drop tables first, then item
        /// keys listed inside each chest choice.
        /// </summary>
        public void Validate(WODescMgr woDescMgr)
        {
            // all drops must have valid loot chests
            foreach (LootDrops lootDrops in LootDrops.Values)
            {
                foreach (List<string> dropsPerStar in lootDrops.ChestDrops)
                {
                    foreach (var dropKey in dropsPerStar)
                    {
                        Assert.Test(LootChests.ContainsKey(dropKey),
                            "Chest " + dropKey + " not found in config. MapDiff = " + lootDrops.MapDiff);
                    }
                }
            }

            // every item in a loot chest must exist
            foreach (LootChest lootChest in LootChests.Values)
            {
                foreach (List<string> choices in lootChest.PossibleLoot)
                {
                    foreach (string choice in choices)
                    {
                        Assert.Test(
                            woDescMgr.GetWODescPackage(choice) != null,
                            "Item " + choice + " can not be dropped from LootChest " + lootChest.Key);
                    }
                }
            }
        }


        /// <summary>
        /// Returns an empty list for a null random, an unknown map difficulty, a negative star
        /// count, or a star count past the last row. ChestDrops is indexed by star count, so with 4
        /// rows only stars 0 to 3 give loot.
        /// </summary>
        public List<string> GetLoot(string mapDiff, int numStars, System.Random random)
        {
            var keys = new List<string>();
            if (random == null)
                return keys;

            if (!LootDrops.ContainsKey(mapDiff))
                return keys;

            LootDrops drops = LootDrops[mapDiff];
            if (numStars < 0)
                return keys;

            if (drops.ChestDrops.Count <= numStars)
                return keys;

            foreach (var chest in drops.ChestDrops[numStars])
            {
                // Unknown chest keys and chests without choices are skipped here without a report;
                // Validate is where missing chests are caught.
                if (!LootChests.ContainsKey(chest))
                    continue;

                LootChest lootChest = LootChests[chest];
                if (lootChest.PossibleLoot.Count <= 0)
                    continue;

                // One choice is picked per chest and all of its keys are added: a chest with
                // choices [a, b] and [c] yields either a and b, or c. Keys can repeat when several
                // chests give the same item.
                int pick = random.Next(0, lootChest.PossibleLoot.Count);
                foreach (var str in lootChest.PossibleLoot[pick])
                {
                    keys.Add(str);
                }
            }

            return keys;
        }
    }
}
