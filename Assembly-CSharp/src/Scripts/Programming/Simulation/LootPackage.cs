/*
 * Groups the loot entries granted together with a gold amount, BoobyPrizeGold, loaded from the
 * binary stream, XML or a database object and written back in the same forms. ActivatePackage
 * rolls each entry through LootEntry.DrawForEntry and returns the keys that came up.
 * FillPotentialLoot and GetDescriptionStrings summarize what the package could give without
 * rolling. For the client stream only entries with a 10000 chance are written and the gold is
 * written as zero. The DoGUI methods edit and list the entries in the Unity editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;
using Random = System.Random;

namespace LanleVo.Simulation
{
    public class LootPackage
    {
        public readonly List<LootEntry> LootEntries = new List<LootEntry>();
        public int BoobyPrizeGold = 0;

        /// <summary>
        /// Built on the first GetDescriptionStrings call and reused afterwards; entries added or
        /// removed later do not change it.
        /// </summary>
        private List<string> _descriptionStringsCached = null;

        public LootPackage()
        {
            BoobyPrizeGold = 0;
            LootEntries = new List<LootEntry>();
        }


        /// <summary>
        /// Reads the entry count, the entries and then the gold, matching the order Save writes
        /// them.
        /// </summary>
        public LootPackage(Serializer serializer)
        {
            LootEntries = new List<LootEntry>();
            int numEntries = serializer.GetInt();
            for (int i = 0; i < numEntries; i++)
            {
                var lootEntry = new LootEntry(serializer);
                LootEntries.Add(lootEntry);
            }
            BoobyPrizeGold = serializer.GetInt();
        }


        public LootPackage(XmlNode node, int configSet)
        {
            if (node == null) return;

            // In XML and the database the gold is stored as GoldIfNoLoot; each Loot child becomes
            // one entry, in document order.
            BoobyPrizeGold = HelperFunctions.GetIntValueInElement(node, "GoldIfNoLoot", 0, configSet);

            XmlNodeList lootNodes = node.SelectNodes("Loot");
            if (null == lootNodes) return;

            foreach (XmlNode xNode in lootNodes)
            {
                var lootEntry = new LootEntry(xNode, configSet);
                LootEntries.Add(lootEntry);
            }
        }


        public LootPackage(DatabaseObject obj)
        {
            if (obj == null) return;

            BoobyPrizeGold = HelperFunctions.GetIntValueInObj(obj, "GoldIfNoLoot", 0);


            DatabaseArray lootArray = obj.GetArray("Loot");
            if (null == lootArray) return;

            for (int i = 0; i < lootArray.Count; i++)
            {
                var lootObj = lootArray.GetObject(i);
                var lootEntry = new LootEntry(lootObj);
                LootEntries.Add(lootEntry);
            }
        }


        /// <summary>
        /// True for any gold or any entry at all, even entries that HasValidDrops would reject.
        /// </summary>
        public bool HasAny()
        {
            if (BoobyPrizeGold > 0)
                return true;

            if (LootEntries.Count > 0)
                return true;
            
            return false;
        }


        public bool HasCrownsLoot()
        {
            foreach (var entry in LootEntries)
            {
                if (entry.Crowns > 0)
                    return true;
            }
            return false;
        }


        public bool HasLootWithKeyFilter(string keyFilter)
        {
            foreach (var entry in LootEntries)
            {
                // Crown entries and entries without a key are ignored; Contains is an ordinal
                // substring test, so "totem" matches wo_totem_x.
                if (entry.Crowns == 0 && !string.IsNullOrEmpty(entry.KeyOrType) && entry.KeyOrType.Contains(keyFilter))
                    return true;
            }
            return false;
        }


        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            if (saveType == Config.SaveType.StripForClient)
            {
                // by convention the client will only get loot which has ChanceIn10000 == 10000.
                // why? Because the client is going to roll for 10000, and we don't want any other items on the list.
                serializer.Add(LootEntries.Count(loot => loot.ChanceIn10000 == 10000));

                // This filter must match the one in the count above, since the reading constructor
                // loops exactly that many times.
                foreach (var lootEntry in LootEntries)
                {
                    // only eligible loot gets sent to the client
                    if (lootEntry.ChanceIn10000 == 10000)
                    {
                        lootEntry.Save(serializer);
                    }
                }

                // don't send BoobyPrizeGold to the client. Client doesn't need to know.
                serializer.Add(0);
            }
            else
            {
                serializer.Add(LootEntries.Count);
                foreach (var lootEntry in LootEntries)
                {
                    lootEntry.Save(serializer);
                }

                serializer.Add(BoobyPrizeGold);
            }
        }


        public void SaveToDB(DatabaseObject obj)
        {
            // Gold is always written, but the Loot array only when entries exist; the database
            // constructor returns early when GetArray yields null.
            obj.Set("GoldIfNoLoot", BoobyPrizeGold);

            if (LootEntries.Count > 0)
            {
                var lootArray = new DatabaseArray();
                foreach (var lootEntry in LootEntries)
                {
                    var lootObj = new DatabaseObject();
                    lootArray.Add(lootObj);
                    lootEntry.SaveToDB(lootObj);
                }
                obj.Set("Loot", lootArray);
            }
        }


        /// <summary>
        /// Returns the first entry whose key starts with wo_totem_, or null; a wotype_totem pool
        /// does not match.
        /// </summary>
        public string GetMainTotemKey()
        {
            foreach (var totemKeyOrLootType in LootEntries)
            {
                if (totemKeyOrLootType.KeyOrType.StartsWith("wo_totem_"))
                {
                    return totemKeyOrLootType.KeyOrType;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the same list instance on every call, so a caller that modifies it changes what
        /// later callers see. Only entries with a 10000 chance and a nonempty description are
        /// listed.
        /// </summary>
        public List<string> GetDescriptionStrings([NotNull]Config config)
        {
            if (_descriptionStringsCached == null)
            {
                _descriptionStringsCached = new List<string>(LootEntries.Count);
                foreach (var lootEntry in LootEntries)
                {
                    if (lootEntry.ChanceIn10000 != 10000)
                    {
                        // don't show drops that don't have a 100% chance
                        // I.E. Showing "Tier 5 Armor: 33%" isn't terribly useful
                        continue;
                    }

                    var desc = lootEntry.GetDescriptionString(config);
                    if (string.IsNullOrEmpty(desc))
                    {
                        continue;
                    }

                    _descriptionStringsCached.Add(desc);
                }
            }

            return _descriptionStringsCached;
        }


        /// <summary>
        /// maxEntriesToRoll limits entries rolled, not keys returned, and failed rolls still count:
        /// with a limit of 2 and entries A failing, B succeeding and C, only A and B are rolled and
        /// the result is [B]. BoobyPrizeGold is not used here.
        /// </summary>
        public List<string> ActivatePackage(WODescMgr woDescMgr, System.Random random, int maxEntriesToRoll = int.MaxValue)
        {
            var keys = new List<string>();

            int numEntriesRolled = 0;
            foreach (var itr in LootEntries)
            {
                if (numEntriesRolled >= maxEntriesToRoll)
                    break;
                
                ++numEntriesRolled;

                var newKey = itr.DrawForEntry(random, woDescMgr);
                if (newKey == null)
                    continue;

                keys.Add(newKey);
            }

            return keys;
        }


        /// <summary>
        /// Merges every entry's possible keys into the caller's set.
        /// </summary>
        public void FillPotentialLoot(WODescMgr woDescMgr, System.Collections.Generic.HashSet<string> setOfLoot)
        {
            foreach (var lootEntry in LootEntries)
            {
                lootEntry.FillPotentialLoot(woDescMgr, setOfLoot);
            }
        }


        public bool DoGUI(WODescMgr woDescMgr)
        {
            bool isDirty = false;

            BoobyPrizeGold = HelperFunctions.NumberEditField("Booby Gold: ", BoobyPrizeGold, ref isDirty);

            // Removals are collected and applied after the loop, because removing from a List
            // while foreach enumerates it throws InvalidOperationException.
            var removeList = new List<LootEntry>();

            foreach (var lootEntry in LootEntries)
            {
                GUILayout.BeginHorizontal();
                {
                    if (lootEntry.DoGUI(woDescMgr))
                    {
                        isDirty = true;
                    }

                    if (GUILayout.Button("Remove"))
                    {
                        isDirty = true;
                        removeList.Add(lootEntry);
                    }
                }
                GUILayout.EndHorizontal();
            }

            foreach (var lootEntry in removeList)
            {
                LootEntries.Remove(lootEntry);
            }

            // A new entry starts with no key and a 10000 chance, and it is appended after the loop
            // for the same reason.
            if (GUILayout.Button("Add"))
            {
                isDirty = true;
                LootEntries.Add(new LootEntry());
            }

            return isDirty;
        }


        public void DoGUIForLootReport(WODescMgr woDescMgr)
        {
            // Shows None only when there is neither gold nor any entry.
            if (BoobyPrizeGold == 0 && LootEntries.Count == 0)
            {
                GUILayout.Label("None");
            }
            else
            {
                GUILayout.BeginVertical();
                {
                    if (BoobyPrizeGold > 0)
                    {
                        GUILayout.Label("Booby: " + BoobyPrizeGold);
                    }

                    if (LootEntries.Count > 0)
                    {
                        GUILayout.BeginVertical();
                        {
                            foreach (var lootEntry in LootEntries)
                            {
                                lootEntry.DoGUIForLootReport(woDescMgr);
                            }
                        }
                        GUILayout.EndVertical();
                    }
                }
                GUILayout.EndVertical();
            }
        }
    }
}
