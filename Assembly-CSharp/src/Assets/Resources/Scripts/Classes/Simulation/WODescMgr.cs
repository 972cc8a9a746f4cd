/*
 * Holds every world-object package in a list plus a key lookup, built either from the
 * WORLDOBJECTS/WO nodes of a config XML or from a Serializer stream that Save writes. XML entries
 * that share a Key are merged into one package, one description per player index. Lookups go by
 * key and optional player index, and the query methods filter packages by their default
 * description's type, tier, vault flag, basic slot and deprecation.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation {
    public class WODescMgr {
        /// <summary>
        /// Filled only through AddPackage together with AllWODescPackages; if a key were added
        /// twice, the lookup would keep the later package while the list keeps both.
        /// </summary>
        private readonly Dictionary<string, WODescPackage> _woDescPackagesLookup = new Dictionary<string, WODescPackage>();

        public WODescMgr(Serializer serializer) {
            int numPackages = serializer.GetInt();
            AllWODescPackages = new List<WODescPackage>(numPackages);
            for (int i = 0; i < numPackages; i++) {
                AddPackage(new WODescPackage(serializer));
            }
        }

        public WODescMgr(XmlElement xml, int configSet) {
            AllWODescPackages = new List<WODescPackage>();
            XmlNodeList woNodes = xml.SelectNodes("WORLDOBJECTS/WO");
            foreach (XmlNode node in woNodes) {
                WODesc woDesc = new WODesc(node, configSet);
                // Looking up before creating merges several WO nodes with the same Key into one
                // package; a later node with the same player index replaces the earlier one.
                WODescPackage package = GetWODescPackage(woDesc.Key);
                if (package == null) {
                    package = new WODescPackage(woDesc.Key);
                    AddPackage(package);
                }
                package.AddWODesc(woDesc);
            }
        }

        public List<WODescPackage> AllWODescPackages { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(AllWODescPackages.Count);
            foreach (WODescPackage package in AllWODescPackages) {
                package.Save(serializer);
            }
        }

        private void AddPackage(WODescPackage package) {
            AllWODescPackages.Add(package);
            _woDescPackagesLookup[package.Key] = package;
        }

        public WODescPackage GetWODescPackage(string key) {
            WODescPackage package;
            // A null key gives null here instead of reaching TryGetValue, which throws on a null
            // key.
            return key != null && _woDescPackagesLookup.TryGetValue(key, out package) ? package : null;
        }

        public WODesc GetWODesc(string key, int playerIndex = -1) {
            WODescPackage package = GetWODescPackage(key);
            // An unknown key gives null; a known key without an entry for the player index gives
            // the package's default description.
            return package != null ? package.GetWODesc(playerIndex) : null;
        }

        public List<WODescPackage> GetWODescsOfType(string type) {
            List<WODescPackage> packages = AllWODescPackages.FindAll(package => package.Type == type);
            // Returns null rather than an empty list when nothing matches, unlike the other query
            // methods.
            return packages.Count > 0 ? packages : null;
        }

        // Loot of a type: the packages of that type a prince can keep in his vault.
        public List<WODescPackage> GetWODescsOfLootType(string lootType) {
            // The vault check uses the default description (index -1), the same one Type and Tier
            // read.
            return AllWODescPackages.FindAll(package => package.Type == lootType && package.GetWODesc(-1).CanExistInVault);
        }

        public List<WODescPackage> GetWODescsOfRarityTier(int tier) {
            return AllWODescPackages.FindAll(package => package.Tier == tier && package.GetWODesc(-1).CanExistInVault);
        }

        // Basic blueprints are the buildings every player may place without owning them (those given a slot on the resources panel).
        public List<string> GetBasicBlueprintKeys(RulesVersion rulesVersion) {
            List<string> keys = new List<string>();
            foreach (WODescPackage package in AllWODescPackages) {
                WODesc woDesc = package.GetWODesc(-1);
                // Deprecation is checked against the given rules version; GetAllBasicBlueprintKeys
                // skips that check. Keys come out in package order.
                if (woDesc.BasicSlot >= 0 && !woDesc.IsDeprecated(rulesVersion)) {
                    keys.Add(package.Key);
                }
            }
            return keys;
        }

        public List<string> GetAllBasicBlueprintKeys() {
            List<string> keys = new List<string>();
            foreach (WODescPackage package in AllWODescPackages) {
                if (package.GetWODesc(-1).BasicSlot >= 0) {
                    keys.Add(package.Key);
                }
            }
            return keys;
        }
    }
}
