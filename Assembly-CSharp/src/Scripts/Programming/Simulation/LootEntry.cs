/*
 * Describes one possible loot drop: a fixed crown amount, a single world object key, or a type
 * pool optionally narrowed to one tier, each with a drop chance out of 10000. Instances are built
 * from a binary serializer, an XML config node, a database object or the editor, and Save and
 * SaveToDB write the same four values back. IsKey is not stored and is re-derived from the key
 * prefix on load. DrawForEntry rolls the chance and turns the entry into a key or a crown command.
 * FillPotentialLoot and HasValidDrops report what the entry could yield without rolling.
 */
using System;
using System.Globalization;
using System.Xml;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;
using Random = System.Random;

namespace LanleVo.Simulation {
    public class LootEntry
    {
        /// <summary>
        /// Prefix of the string DrawForEntry returns for crown entries; the trailing space
        /// separates it from the amount, so 50 crowns gives "AddCrowns 50".
        /// </summary>
        public const string AddCrowns = "AddCrowns ";

        /// <summary>
        /// Reads fields in the exact order Save writes them: key, tier, crowns, chance; changing
        /// one side requires the same change on the other.
        /// </summary>
        public LootEntry(Serializer serializer)
        {
            KeyOrType = serializer.GetString();
            LootTier = serializer.GetInt();
            Crowns = serializer.GetInt();
            ChanceIn10000 = serializer.GetInt();

            if (!string.IsNullOrEmpty(KeyOrType))
            {
                // Only keys starting with wo_ or crated_ name a single object; anything else, such
                // as a wotype_ key, is handled as a type pool by DrawForEntry.
                if (KeyOrType.StartsWith("wo_") || KeyOrType.StartsWith("crated_"))
                {
                    IsKey = true;
                }
            }
        }


        /// <summary>
        /// XML uses the element names Tier and Chance rather than the property names, and Chance is
        /// a percentage rather than parts per 10000.
        /// </summary>
        public LootEntry(XmlNode node, int configSet)
        {
            // With no node every field stays at its default: KeyOrType null, all numbers zero,
            // IsKey false.
            if (node == null) return;

            KeyOrType = HelperFunctions.GetStringValueInElement(node, "KeyOrType", string.Empty, configSet);
            LootTier = HelperFunctions.GetIntValueInElement(node, "Tier", 0, configSet);
            Crowns = HelperFunctions.GetIntValueInElement(node, "Crowns", 0, configSet);
            // Converts percent to parts per 10000, truncated by the cast: Chance 33.33 gives 3333
            // and Chance 100 gives 10000.
            ChanceIn10000 = (int)(HelperFunctions.GetFloatValueInElement(node, "Chance", 0, configSet)*10000f/100f);

            if (KeyOrType.StartsWith("wo_") || KeyOrType.StartsWith("crated_"))
            {
                IsKey = true;
            }

        }


        /// <summary>
        /// The database field names match those written by SaveToDB, so a saved entry reloads with
        /// the same values; a missing KeyOrType falls back to the empty default passed here.
        /// </summary>
        public LootEntry(DatabaseObject obj)
        {
            if (obj == null) return;

            KeyOrType = HelperFunctions.GetStringValueInObj(obj, "KeyOrType", string.Empty);
            LootTier = HelperFunctions.GetIntValueInObj(obj, "LootTier", 0);
            Crowns = HelperFunctions.GetIntValueInObj(obj, "Crowns", 0);
            ChanceIn10000 = HelperFunctions.GetIntValueInObj(obj, "ChanceIn10000", 0);

            if (KeyOrType.StartsWith("wo_") || KeyOrType.StartsWith("crated_"))
            {
                IsKey = true;
            }
        }


        /// <summary>
        /// Editor default with no key, tier 0, no crowns and a 10000 chance; the roll in
        /// DrawForEntry tops out at 9999, so this entry never fails it.
        /// </summary>
        public LootEntry()
        {
            KeyOrType = string.Empty;
            ChanceIn10000 = 10000;
        }


        /// <summary>
        /// Null means the description has not been built yet; any other value, even an empty
        /// string, is returned as is by GetDescriptionString.
        /// </summary>
        public string DescriptionStringCached = null;
        public string KeyOrType { get; private set; }
        public int LootTier { get; private set; }
        public int Crowns { get; private set; }
        public int ChanceIn10000 { get; private set; }
        public bool IsKey { get; private set; }


        /// <summary>
        /// IsKey is not written; every loading constructor derives it again from KeyOrType.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(KeyOrType);
            serializer.Add(LootTier);
            serializer.Add(Crowns);
            serializer.Add(ChanceIn10000);
        }


        /// <summary>
        /// An empty key is left out, and the database constructor then reads the empty default in
        /// its place.
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            if (!string.IsNullOrEmpty(KeyOrType))
            {
                obj.Set("KeyOrType", KeyOrType);
            }

            obj.Set("LootTier", LootTier);
            obj.Set("Crowns", Crowns);
            obj.Set("ChanceIn10000", ChanceIn10000);
        }


        /// <summary>
        /// Builds the text once and stores it in DescriptionStringCached; later calls return that
        /// string without reading the fields again. Crown entries read "50 Crowns", others give the
        /// display name or type text, prefixed by the tier when it is nonzero, such as "Tier 3
        /// Totem".
        /// </summary>
        public string GetDescriptionString([NotNull] Config config)
        {
            if (DescriptionStringCached == null)
            {
                DescriptionStringCached = string.Empty;

                if (Crowns > 0)
                {
                    DescriptionStringCached = string.Format("{0} Crowns", Crowns);
                }
                else
                {
                    string typeDesc = string.Empty;

                    if (IsKey)
                    {
                        WODescPackage woDescPackage = config.WODescMgr.GetWODescPackage(KeyOrType);
                        if (woDescPackage != null) {
                            WODesc woDesc = woDescPackage.GetWODesc(-1);
                            if (woDesc != null) {
                                typeDesc = woDesc.DisplayName;
                            }
                        }
                    }
                    else
                    {
                        // For a type pool a non-null lookup yields text only for wotype_totem and
                        // otherwise leaves typeDesc empty, while a null lookup falls back to the
                        // raw KeyOrType. With LootTier 0 an empty typeDesc makes the whole
                        // description empty, and LootPackage.GetDescriptionStrings drops such
                        // entries.
                        var searchPackages = config.WODescMgr.GetWODescsOfType(KeyOrType);
                        if (searchPackages != null)
                        {
                            if (KeyOrType == "wotype_totem")
                            {
                                typeDesc = string.Format("Totem");
                            }
                        }
                        else
                        {
                            typeDesc = KeyOrType;
                        }
                    }

                    if (LootTier != 0)
                    {
                        DescriptionStringCached = string.Format("Tier {0} {1}", LootTier, typeDesc);
                    }
                    else
                    {
                        DescriptionStringCached = typeDesc;
                    }
                }
            }

            return DescriptionStringCached;
        }


        /// <summary>
        /// Returns a crown command string, an item key, or null when the roll fails or nothing
        /// suitable exists; LootPackage.ActivatePackage collects the non-null results.
        /// </summary>
        public string DrawForEntry(Random random, WODescMgr woDescMgr)
        {
            int chance = random.Next(0, 10000);
            // The roll is 0 to 9999 and the entry passes when it is at most ChanceIn10000: with
            // 2500, rolls 0 to 2500 pass.
            if (chance > ChanceIn10000) return null;

            // Crowns take priority, so an entry with both crowns and a key pays crowns and ignores
            // the key.
            if (Crowns > 0)
            {
                return AddCrowns + Crowns;
            }
            
            if (IsKey)
            {
                WODescPackage descPackage = woDescMgr.GetWODescPackage(KeyOrType);
                // A single key drops only if its package exists and that package's description can
                // exist in the vault; the package key is returned.
                if (descPackage == null || descPackage.GetWODesc(-1).CanExistInVault == false)
                    return null;

                return descPackage.Key;
            }

            // if KeyOrType is wotype_weapon, this'll be a list of packages.
            var searchPackages = woDescMgr.GetWODescsOfLootType(KeyOrType);
            Assert.Test(searchPackages != null && searchPackages.Count > 0, "Boss tried to drop loot that doesn't exist. Key = " + KeyOrType);
            if (searchPackages == null || searchPackages.Count == 0) return null;

            // full pools
            if (LootTier == 0)
            {
                int randNum = random.Next();
                // Next() is non-negative, so the remainder is a valid index: with 4 packages and
                // randNum 10, index 2 is picked.
                int pos = randNum%searchPackages.Count;
                
                WODescPackage wODescPackage = searchPackages[pos];
                
                return wODescPackage.Key;
            }
           
            // tiered pools
            else
            {
                // Only packages whose Tier equals LootTier stay in the pool; if none match, the
                // entry gives no drop.
                var packages = new System.Collections.Generic.List<WODescPackage>();
                foreach (var p in searchPackages)
                {
                    if (p.Tier != LootTier) continue;
                    packages.Add(p);
                }

                if (packages.Count == 0)
                {
                    return null;
                }

                // The index is a fresh roll reduced modulo the filtered count, so with 3 packages
                // it is 0, 1 or 2.
                int pos = (random.Next(0, 10000) + 20970271) % packages.Count;

                WODescPackage wODescPackage = packages[pos];

                return wODescPackage.Key;
            }
        }


        /// <summary>
        /// Adds every key this entry could yield to setOfLoot without rolling, and the caller's
        /// HashSet removes duplicates across entries. Here type pools are matched by package Type
        /// and vault eligibility, with LootTier 0 meaning any tier.
        /// </summary>
        public void FillPotentialLoot(WODescMgr woDescMgr, System.Collections.Generic.HashSet<string> setOfLoot)
        {
            if (IsKey)
            {
                WODesc wODesc = woDescMgr.GetWODesc(KeyOrType, -1);
                if (wODesc != null && wODesc.CanExistInVault)
                    setOfLoot.Add(KeyOrType);
            }
            else
            {
                var descs = woDescMgr.AllWODescPackages.FindAll(
                    p => p.GetWODesc(-1).CanExistInVault &&
                         p.Type == KeyOrType &&
                         (LootTier == 0 || LootTier == p.Tier));

                foreach (WODescPackage wODesc in descs)
                {
                    setOfLoot.Add(wODesc.Key);
                }

            }
        }


        /// <summary>
        /// An empty key counts only if it pays crowns, a single key needs a vault-eligible
        /// description, and a type pool needs at least one vault-eligible package of that type and
        /// tier.
        /// </summary>
        public bool HasValidDrops(WODescMgr woDescMgr)
        {
            bool hasDrop = false;
            if (string.IsNullOrEmpty(KeyOrType))
            {
                // special case for crowns with KeyOrType empty
                hasDrop = Crowns > 0;
            }
            else if (IsKey)
            {
                var wODescPackage = woDescMgr.GetWODesc(KeyOrType, -1);
                if (wODescPackage != null && wODescPackage.CanExistInVault)
                    hasDrop = true;
            }
            else
            {
                var descs = woDescMgr.AllWODescPackages.FindAll(
                    p => p.GetWODesc(-1).CanExistInVault &&
                         p.Type == KeyOrType &&
                         (LootTier == 0 || LootTier == p.Tier)
                         );

                if (descs.Count > 0)
                    hasDrop = true;
            }
            return hasDrop;
        }


        /// <summary>
        /// Draws one editable box for this entry and returns whether any field changed. The red
        /// text comes from HasValidDrops, computed before this call's edits are applied.
        /// </summary>
        public bool DoGUI(WODescMgr woDescMgr)
        {
            bool isDirty = false;

            GUILayout.BeginVertical("box");

            bool hasDrop = HasValidDrops(woDescMgr);

            GUI.contentColor = hasDrop ? Color.white : Color.red;

            KeyOrType = HelperFunctions.TextEditField("KeyOrType: ", KeyOrType, ref isDirty);
            // In the editor IsKey is true for any key not starting with wotype_, an empty one
            // included.
            IsKey = !KeyOrType.StartsWith("wotype_");
            LootTier = HelperFunctions.NumberEditField("LootTier: ", LootTier, ref isDirty);
            Crowns = HelperFunctions.NumberEditField("Crowns: ", Crowns, ref isDirty);
            // Edited as a percentage: 2500 shows as 25, and entering 12.5 stores 1250.
            ChanceIn10000 = (int)(100 * HelperFunctions.NumberEditField("Chance: ", ChanceIn10000 / 100.0f, ref isDirty));

            // GUI.contentColor is global Unity GUI state, so it is reset to white before
            // returning, which keeps later controls from being drawn red.
            GUI.contentColor = Color.white;
            GUILayout.EndVertical();

            return isDirty;
        }


        public void DoGUIForLootReport(WODescMgr woDescMgr)
        {
            bool hasDrop = HasValidDrops(woDescMgr);
            GUI.contentColor = hasDrop ? Color.white : Color.red;

            GUILayout.BeginHorizontal();
            {
                // Shows the chance as a percent with one decimal: 3333 becomes "33.3% ".
                GUILayout.Label(((float)ChanceIn10000 / 100.0f).ToString("F1") + "% ", GUILayout.Width(55));
                GUILayout.Label("Tier: " + LootTier.ToString(CultureInfo.InvariantCulture), GUILayout.Width(50));

                if (Crowns > 0)
                {
                    GUILayout.Label(Crowns.ToString(CultureInfo.InvariantCulture) + " Crowns");
                }
                else
                {
                    GUILayout.Label(string.IsNullOrEmpty(KeyOrType)?"<none>":KeyOrType);
                }

            }
            GUILayout.EndHorizontal();
            GUI.contentColor = Color.white;
        }
    }
}
