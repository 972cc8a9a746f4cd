/*
 * Holds the game's configuration and loads it from one of two sources: an XML document or a
 * versioned binary stream. The XML path first picks a weighted config set index, then passes that
 * index to every value lookup. The binary constructor reads fields in a fixed order and checks the
 * stream's SaveVersion to decide which fields exist, filling defaults for older streams. Save
 * writes the newest layout in that same order, so the two must be changed together. Tick-timing
 * and level queries read the loaded values, and editor overrides replace tick counts when they are
 * positive.
 */
using System.Linq;
using System.Xml;

namespace LanleVo.Simulation {
    public class Config {
        /// <summary>
        /// Only Full writes the ring table in Save; the other two write a ring count of zero. Each
        /// value is also passed to several description managers' Save methods.
        /// </summary>
        public enum SaveType {
            Full = 0,
            StripForClient = 1,
            StripForServer = 2
        }

        /// <summary>
        /// Stays null until SetEditorConfigOverrides is called. Once set, any positive tick count
        /// in it replaces the configured count each time the count is read.
        /// </summary>
        private EditorConfigOverrides _configOverrides;

        /// <summary>
        /// Stored as a ValueModifiable so its value can depend on a cycle increment. It is also
        /// handed out by name through GetValueModifiable.
        /// </summary>
        private ValueModifiable _modifiableNumTicksInMoveCycle;
        /// <summary>
        /// Inside this class it is only built, loaded and saved. Nothing here reads its value.
        /// </summary>
        private ValueModifiable _modifiableGameLengthInHours;

        /// <summary>
        /// XP thresholds indexed by level. The XML loader puts 0 at index 0. GetLevelFromXp returns
        /// the index of the first threshold above the given XP, or the array length when XP is
        /// above them all.
        /// </summary>
        public int[] Leveling;
        /// <summary>
        /// Read by level index in the same way as Leveling. Binary streams older than
        /// AltarsAndVaults fill it with 1 for every level.
        /// </summary>
        public int[] SkillPtsPerLevel;

        /// <summary>
        /// Raw night tick count, without overrides. Save writes this field rather than the
        /// property, so an editor override never ends up in saved data.
        /// </summary>
        private int _numTicksInNightCycle;

        /// <summary>
        /// Leaves every member unset and IsReady false. LoadFromXml or LoadFromXMLString fills it
        /// afterwards.
        /// </summary>
        public Config() {
        }

        /// <summary>
        /// Expects serializer.SaveVersion to be set already, as LoadFromBytes does. Reads must
        /// follow the exact order Save writes in; a read out of place shifts every later value.
        /// </summary>
        public Config(Serializer serializer) {
            ConfigVersion = serializer.GetInt();

            // GoodsVersion exists only in streams from AddGoods onward.
            if (serializer.SaveVersion >= SaveVersion.AddGoods) {
                GoodsVersion = serializer.GetInt();
            } else {
                GoodsVersion = 0;
            }

            ConfigModificationTime = serializer.GetString();

            // Older streams carry no rules version, so the constructor assigns a fixed one.
            if (serializer.SaveVersion >= SaveVersion.RemoveConfigVersion) {
                RulesVersion = (RulesVersion) serializer.GetInt();
            } else {
                RulesVersion = RulesVersion.HaulerFlanBugFix;
            }

            // Game length is read before the move-cycle ticks because Save writes them in that
            // order.
            _modifiableGameLengthInHours = new ValueModifiable(serializer);
            _modifiableNumTicksInMoveCycle = new ValueModifiable(serializer);
            _numTicksInNightCycle = serializer.GetInt();
            MoveTiming = serializer.GetInt();

            WODescMgr = new WODescMgr(serializer);

            GoodDescMgr = new GoodDescMgr(serializer);

            HintDescMgr = new HintDescMgr(serializer);

            BossDescMgr = new BossDescMgr(serializer);

            BoosterDescMgr = new BoosterDescMgr(serializer);

            MapDescMgr = new MapDescMgr(serializer);

            MarketItemMgr = new MarketItemMgr(serializer);

            LootMgr = new LootMgr(serializer);
            // Checks loot against the world-object descriptions, so WODescMgr has to be read
            // before LootMgr.
            LootMgr.Validate(WODescMgr);

            // For streams before BalanceChanges, GoodTradeBonus keeps the float default of 0.
            if (serializer.SaveVersion >= SaveVersion.BalanceChanges) {
                GoodTradeBonus = serializer.GetFloat();
            }

            if (serializer.SaveVersion >= SaveVersion.AdjustedLeveling) {
                AvgXPPerDay = serializer.GetInt();
                MaxGoldenDropsPerDay = serializer.GetInt();
            } else {
                // These fallbacks, 50 and 11, match the defaults the XML loader uses.
                AvgXPPerDay = 50;
                MaxGoldenDropsPerDay = 11;
            }

            // Dead interval removed.
            if (serializer.SaveVersion >= SaveVersion.DeadInterval && serializer.SaveVersion < SaveVersion.AltarsAndVaults) {
                // Streams in this version range hold one extra int, which is read and dropped to
                // keep the stream position aligned.
                serializer.GetInt(); // DeadInterval
            }

            // The level table is stored as a count followed by that many ints. A count of 0 gives
            // an empty array.
            int levelingNum = serializer.GetInt();
            Leveling = new int[levelingNum];
            for (int i = 0; i < levelingNum; i++) {
                Leveling[i] = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.AltarsAndVaults) {
                int skillPtsNum = serializer.GetInt();

                SkillPtsPerLevel = new int[skillPtsNum];
                for (int i = 0; i < skillPtsNum; i++) {
                    SkillPtsPerLevel[i] = serializer.GetInt();
                }
            } else {
                // Default to 1 skill point per level
                SkillPtsPerLevel = new int[Leveling.Length];
                for (int i = 0; i < SkillPtsPerLevel.Length; i++) {
                    SkillPtsPerLevel[i] = 1;
                }
            }

            VeteranPlayerThreshold = serializer.GetInt();

            // Stripped saves write 0 here, so a config loaded from them has an empty but non-null
            // RingInfos.
            int numRingTypes = serializer.GetInt();

            RingInfos = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<RingInfo>>(numRingTypes);

            for (int r = 0; r < numRingTypes; r++) {
                // If a key repeats in the stream, the assignment below replaces the earlier list
                // instead of appending to it.
                string key = serializer.GetString();
                int numRadiuses = serializer.GetInt();
                RingInfos[key] = new System.Collections.Generic.List<RingInfo>(numRadiuses);
                for (int i = 0; i < numRadiuses; i++) {
                    RingInfos[key].Add(new RingInfo(serializer));
                }
            }

            // Save writes an empty string for a null message. Mapping empty back to null makes the
            // value round-trip.
            XMLMotdText = serializer.GetString();
            if (string.IsNullOrEmpty(XMLMotdText)) {
                XMLMotdText = null;
            }

            if (serializer.SaveVersion >= SaveVersion.VaultSlots) {
                // For streams before VaultSlots, NumBaseVaultSlots stays 0, which is the same as
                // the XML default.
                NumBaseVaultSlots = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.InventoryLimits) {
                NumBasicInventorySlots = serializer.GetInt();
                NumConfigurableInventorySlots = serializer.GetInt();
            } else {
                // 6 and 12 match the XML defaults for these two counts.
                NumBasicInventorySlots = 6;
                NumConfigurableInventorySlots = 12;
            }

            // Reached only when every read above succeeds.
            IsReady = true;
        }

        /// <summary>
        /// The overrides object is kept by reference, so later changes to its tick counts take
        /// effect on the next read.
        /// </summary>
        public void SetEditorConfigOverrides(EditorConfigOverrides overrides) {
            _configOverrides = overrides;
        }

        public int ConfigVersion { get; private set; }
        public string ConfigModificationTime { get; private set; }
        public int GoodsVersion { get; private set; }
        public RulesVersion RulesVersion { get; private set; }

        /// <summary>
        /// Both counts change. The move-cycle value becomes a plain ValueModifiable built from
        /// dayTicks, which replaces the previous instance. Positive editor overrides still win when
        /// the counts are read.
        /// </summary>
        public void OverrideNumTicksInCycle(int nightTicks, int dayTicks) {
            NumTicksInNightCycle = nightTicks;
            _modifiableNumTicksInMoveCycle = new ValueModifiable(dayTicks);
        }

        /// <summary>
        /// Swaps the goods descriptions and their version together, so Save writes a matching pair.
        /// </summary>
        public void ReplaceGoodsDescMgr(GoodDescMgr goodDescMgr, int goodsVersion) {
            GoodDescMgr = goodDescMgr;
            GoodsVersion = goodsVersion;
        }

        /// <summary>
        /// An override of 0 or less is ignored and the configured value is used. currCycleIncrement
        /// is passed only to the modifiable value.
        /// </summary>
        public int NumTicksInMoveCycle(int currCycleIncrement) {
            if (_configOverrides != null && _configOverrides.NumTicksInMoveCycle > 0) {
                return _configOverrides.NumTicksInMoveCycle;
            }

            return _modifiableNumTicksInMoveCycle.GetCurrValue(null, -1, null, currCycleIncrement);
        }

        /// <summary>
        /// Follows the same rule as NumTicksInMoveCycle: only a positive override replaces the
        /// stored count.
        /// </summary>
        public int NumTicksInNightCycle {
            get {
                if (_configOverrides != null && _configOverrides.NumTicksInNightCycle > 0) {
                    return _configOverrides.NumTicksInNightCycle;
                }

                return _numTicksInNightCycle;
            }
            private set {
                _numTicksInNightCycle = value;
            }
        }

        /// <summary>
        /// Only "NumTicksInMoveCycle" is recognised; any other name returns null. The instance
        /// returned is the live one held by this config, and OverrideNumTicksInCycle or an XML load
        /// replaces it.
        /// </summary>
        public ValueModifiable GetValueModifiable(string propertyName) {
            switch (propertyName) {
                case "NumTicksInMoveCycle":
                    return _modifiableNumTicksInMoveCycle;
                default:
                    return null;
            }
        }

        public int NumTicksInAllPhases(int currCycleIncrement) {
            // Nine fixed ticks plus both variable phases. For example, with night 10 and move 10
            // the result is 9 + 10 + 10 = 29.
            return 9 + NumTicksInNightCycle + NumTicksInMoveCycle(currCycleIncrement);
        }

        public int TicksAtNightStart {
            // The night phase always starts at tick 2.
            get { return 2; }
        }

        public int TicksAtNightEnd {
            // For example, night 10 gives a night end of 2 + 10 = 12.
            get { return TicksAtNightStart + NumTicksInNightCycle; }
        }

        public int TicksAtDayStart {
            // Day starts 3 ticks after the night ends. For example, night 10 gives 5 + 10 = 15.
            get { return 5 + NumTicksInNightCycle; }
        }

        public int TicksAtDayEnd(int currCycleIncrement) {
            // For example, with night 10 and move 10, day ends at 15 + 10 = 25. That leaves 4
            // ticks before NumTicksInAllPhases, which is 29.
            return TicksAtDayStart + NumTicksInMoveCycle(currCycleIncrement);
        }

        public int MoveTiming { get; private set; }

        public int NumBaseVaultSlots { get; private set; }

        public int NumBasicInventorySlots { get; private set; }

        public int NumConfigurableInventorySlots { get; private set; }

        public WODescMgr WODescMgr { get; private set; }

        public GoodDescMgr GoodDescMgr { get; private set; }

        public HintDescMgr HintDescMgr { get; private set; }

        public BossDescMgr BossDescMgr { get; private set; }

        public BoosterDescMgr BoosterDescMgr { get; private set; }

        public MapDescMgr MapDescMgr { get; private set; }

        public MarketItemMgr MarketItemMgr { get; private set; }

        public LootMgr LootMgr { get; private set; }

        public float GoodTradeBonus { get; private set; }

        public int AvgXPPerDay { get; private set; }

        public int MaxGoldenDropsPerDay { get; private set; }

        public string XMLMotdText { get; private set; }

        /// <summary>
        /// True after the binary constructor finishes or after LoadFromXMLString completes.
        /// </summary>
        public bool IsReady { get; private set; }

        public int VeteranPlayerThreshold { get; private set; }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<RingInfo>> RingInfos { get; private set; }
        
        /// <summary>
        /// Example with Leveling {0, 100, 250}. XP 0 stops at index 1 because 0 &lt; 100, giving
        /// level 1. XP 150 gives 2. XP 300 passes every threshold and gives 3, which is
        /// Leveling.Length. Negative XP gives 0.
        /// </summary>
        public int GetLevelFromXp(int xp) {
            int level = 0;
            // Count() is LINQ over the array and equals Leveling.Length.
            for (; level < Leveling.Count(); ++level) {
                if (xp < Leveling[level]) {
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// Returns the entry for the reached level, not a sum over levels. With Leveling {0, 100,
        /// 250} and SkillPtsPerLevel {0, 1, 2}, XP 150 gives level 2 and returns 2. XP 300 gives
        /// level 3, which is clamped to the last entry, so it also returns 2.
        /// </summary>
        public int GetSkillPointsFromXp(int xp) {
            if (SkillPtsPerLevel == null) {
                return 0;
            }

            int level = GetLevelFromXp(xp);

            if (level >= SkillPtsPerLevel.Length) {
                return SkillPtsPerLevel[SkillPtsPerLevel.Length - 1];
            }

            if (level >= 0) {
                return SkillPtsPerLevel[level];
            }

            return 0;
        }

        /// <summary>
        /// Level n needs Leveling[n - 1], with the index clamped to the array. With {0, 100, 250}:
        /// levels 0 and 1 give 0, level 2 gives 100, and level 5 gives 250. This agrees with
        /// GetLevelFromXp, where level 2 starts at XP 100.
        /// </summary>
        public int GetLevelRequirement(int level) {
            int index = System.Math.Max(0, level - 1);
            index = System.Math.Min(index, Leveling.Length - 1);

            return Leveling[index];
        }

        public bool IsMaxLevel(int level) {
            // Agrees with GetLevelFromXp, which returns Leveling.Length once XP passes every
            // threshold.
            return level >= Leveling.Length;
        }

        public string[] OpenCrate(string crate) {
            // string.Replace removes every "crated_" occurrence, not just a prefix. A name without
            // it comes back unchanged as the single element.
            var refItemID = crate.Replace("crated_", string.Empty);
            return new[] { refItemID };
        }

        public static byte[] SaveToBytes(Config config, SaveType saveType, bool compress) {
            ByteSerializer serializer = new ByteSerializer();
            // The version header goes first so LoadFromBytes can read it before the body and set
            // SaveVersion for the constructor's checks.
            serializer.Add((int) SaveVersion.Latest);
            config.Save(serializer, saveType);
            return serializer.GetBytes(compress);
        }

        public static Config LoadFromBytes(byte[] bytes, bool decompress) {
            ByteSerializer serializer = new ByteSerializer(bytes, decompress);
            // BeginRead is called before the first GetInt. The version is then assigned before the
            // constructor runs, because the constructor's version checks depend on it.
            serializer.BeginRead();
            serializer.SaveVersion = (SaveVersion) serializer.GetInt();
            return new Config(serializer);
        }

        /// <summary>
        /// Always writes the newest layout. The field order here must match the constructor's order
        /// when the constructor reads SaveVersion.Latest.
        /// </summary>
        public void Save(Serializer serializer, SaveType saveType) {
            serializer.Add(ConfigVersion);
            serializer.Add(GoodsVersion);
            serializer.Add(ConfigModificationTime);
            serializer.Add((int) RulesVersion);

            // Each ValueModifiable writes its own data, and the constructor reads the two back in
            // this order.
            _modifiableGameLengthInHours.Save(serializer);
            _modifiableNumTicksInMoveCycle.Save(serializer);
            serializer.Add(_numTicksInNightCycle);
            serializer.Add(MoveTiming);

            WODescMgr.Save(serializer);
            GoodDescMgr.Save(serializer);
            HintDescMgr.Save(serializer);
            // From here on, the managers also receive saveType, so stripped saves can leave data
            // out.
            BossDescMgr.Save(serializer, saveType);
            BoosterDescMgr.Save(serializer, saveType);
            MapDescMgr.Save(serializer, saveType);
            MarketItemMgr.Save(serializer, saveType);
            LootMgr.Save(serializer, saveType);

            serializer.Add(GoodTradeBonus);

            serializer.Add(AvgXPPerDay);
            serializer.Add(MaxGoldenDropsPerDay);

            serializer.Add(Leveling.Length);
            foreach (int val in Leveling) {
                serializer.Add(val);
            }

            serializer.Add(SkillPtsPerLevel.Length);
            foreach (int val in SkillPtsPerLevel) {
                serializer.Add(val);
            }

            serializer.Add(VeteranPlayerThreshold);

            // A count of zero keeps the stream readable; the constructor then loops no times.
            if (saveType != SaveType.Full) {
                serializer.Add(0);
            } else {
                serializer.Add(RingInfos.Count);
                foreach (var kvp in RingInfos) {
                    serializer.Add(kvp.Key);
                    serializer.Add(kvp.Value.Count);
                    foreach (var ringInfo in kvp.Value) {
                        ringInfo.Save(serializer);
                    }
                }
            }

            // Null is written as an empty string, and the constructor turns an empty string back
            // into null.
            serializer.Add(XMLMotdText ?? string.Empty);

            serializer.Add(NumBaseVaultSlots);
            serializer.Add(NumBasicInventorySlots);
            serializer.Add(NumConfigurableInventorySlots);
        }

        // Legacy load code
        public void DeprecatedLoad(Serializer serializer) {
            // The two strings are read and dropped so the later reads start at the right position.
            serializer.GetString();
            serializer.GetString();

            if (serializer.SaveVersion >= SaveVersion.AddWaterCrystal) {
                // Streams from AddWaterCrystal onward contain map descriptions. They are built
                // here only to consume their bytes.
                MapDescMgr mapDescMgr = new MapDescMgr(serializer);
            }

            // MapDesc changed in SaveVersion.RevampPortals
            if (serializer.SaveVersion < SaveVersion.RevampPortals && serializer.SaveVersion >= SaveVersion.TraderAnimation) {
                // Only this version range holds a standalone map description, so it is read here
                // to move past it.
                MapDesc mapDesc = new MapDesc(serializer);
            }
        }

        /// <summary>
        /// If LoadXml throws on malformed text, no field has been changed yet. The parsed document
        /// is returned so the caller can reuse it.
        /// </summary>
        public XmlDocument LoadFromXMLString(string xmlString, float randForConfigSet) {
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(xmlString);

            LoadFromXML(xmlDoc, randForConfigSet);

            this.IsReady = true;

            return xmlDoc;
        }

        public void LoadFromXml(string configXml, float randForConfigSet) {
            // Same as LoadFromXMLString but throws away the parsed document.
            LoadFromXMLString(configXml, randForConfigSet);
        }

        void LoadFromXML(XmlNode xml, float randForConfigSet) {
            // "//ROOT" selects the first ROOT element anywhere in the document, not only the top
            // element.
            LoadFromXMLReloadables(xml.SelectSingleNode("//ROOT") as XmlElement, randForConfigSet);
        }

        void LoadFromXMLReloadables(XmlElement xml, float randForConfigSet) {
            // The config set is picked first because every lookup below takes its index.
            this.RulesVersion = RulesVersion.SharedAltarsAndJunk;

            int configSet = PickConfigSet(xml, randForConfigSet);

            XmlElement MOTD = xml.SelectSingleNode("MOTD") as XmlElement;
            // The whole MOTD element, tags included, is kept as text. A missing element gives an
            // empty string here, whereas the binary load would give null.
            XMLMotdText = MOTD == null ? string.Empty : MOTD.OuterXml;

            XmlElement BASICS = xml.SelectSingleNode("BASICS") as XmlElement;
            // ConfigVersion is set to the numeric value of SaveVersion.ConfigSplit.
            ConfigVersion = (int) SaveVersion.ConfigSplit;
            // The third argument of each lookup is the default used when the value is missing, for
            // example "??" here and 0 for vault slots.
            ConfigModificationTime = HelperFunctions.GetStringValueInElement(BASICS, "ConfigModificationTime", "??", configSet);
            NumBaseVaultSlots = HelperFunctions.GetIntValueInElement(BASICS, "NumBaseVaultSlots", 0, configSet);
            NumBasicInventorySlots = HelperFunctions.GetIntValueInElement(BASICS, "NumBasicInventorySlots", 6, configSet);
            NumConfigurableInventorySlots = HelperFunctions.GetIntValueInElement(BASICS, "NumConfigurableInventorySlots", 12, configSet);

            GoodsVersion = HelperFunctions.GetIntValueInElement(BASICS, "GoodsVersion", 0, configSet);

            GoodTradeBonus = HelperFunctions.GetFloatValueInElement(BASICS, "GoodTradeBonus", 0, configSet);
            AvgXPPerDay = HelperFunctions.GetIntValueInElement(BASICS, "AvgXPPerDay", 50, configSet);
            MaxGoldenDropsPerDay = HelperFunctions.GetIntValueInElement(BASICS, "MaxGoldenDropsPerDay", 11, configSet);
            // Both cycles default to 10 ticks, and game length defaults to 96. The move cycle gets
            // a plain ValueModifiable, replacing any earlier one.
            _modifiableNumTicksInMoveCycle = new ValueModifiable(HelperFunctions.GetIntValueInElement(BASICS, "NumTicksInMoveCycle", 10, configSet));
            NumTicksInNightCycle = HelperFunctions.GetIntValueInElement(BASICS, "NumTicksInNightCycle", 10, configSet);
            _modifiableGameLengthInHours = new ValueModifiable(HelperFunctions.GetIntValueInElement(BASICS, "GameLengthInHours", 96, configSet));
            MoveTiming = HelperFunctions.GetIntValueInElement(BASICS, "MoveTiming", 500, configSet);
            VeteranPlayerThreshold = HelperFunctions.GetIntValueInElement(BASICS, "VeteranPlayerThreshold", 300, configSet);

            WODescMgr = new WODescMgr(xml, configSet);

            // Sections are looked up by name under ROOT. A missing section is passed to its
            // manager as null.
            GoodDescMgr = new GoodDescMgr(xml.SelectSingleNode("GOODPACKAGES"), xml.SelectSingleNode("GOODS"), configSet);

            HintDescMgr = new HintDescMgr(xml.SelectSingleNode("HINTS"), xml.SelectSingleNode("GOALS"), configSet);

            BossDescMgr = new BossDescMgr(xml.SelectSingleNode("BOSSES"), configSet);

            BoosterDescMgr = new BoosterDescMgr(xml.SelectSingleNode("BOOSTERS"), configSet);

            MarketItemMgr = new MarketItemMgr(xml.SelectSingleNode("MARKETITEMS"), configSet);

            LootMgr = new LootMgr(xml.SelectSingleNode("LOOTCHESTS"), xml.SelectSingleNode("LOOTDROPS"), configSet);

            MapDescMgr = new MapDescMgr(xml.SelectSingleNode("MAPS"), configSet);

            System.Xml.XmlNodeList levelingNodes = xml.SelectNodes("LEVELING/LEVEL");
            if (levelingNodes == null) {
                Leveling = new int[0];
                SkillPtsPerLevel = new int[0];
            } else {
                System.Collections.Generic.List<int> levelXpReq = new System.Collections.Generic.List<int>();
                // The 0 at index 0 means any XP of 0 or more reaches at least level 1. With {0,
                // 100}, XP 0 stops at index 1.
                levelXpReq.Add(0); // Level 0
                System.Collections.Generic.List<int> levelSkillPoint = new System.Collections.Generic.List<int>();
                levelSkillPoint.Add(0); // Level 0

                foreach (XmlNode node in levelingNodes) {
                    XmlElement element = node as XmlElement;
                    if (element != null) {
                        // Each LEVEL element adds one XP and one skill-point entry, so the two
                        // arrays stay the same length. A missing value is stored as -1.
                        levelXpReq.Add(HelperFunctions.GetIntValueInElement(element, "XP", -1, configSet));
                        levelSkillPoint.Add(HelperFunctions.GetIntValueInElement(element, "SkillPoints", -1, configSet));
                    }
                }

                Leveling = levelXpReq.ToArray();
                SkillPtsPerLevel = levelSkillPoint.ToArray();
            }

            // RING elements are grouped by Key; rings with the same key are appended in document
            // order. A ring without a Key goes under "Default".
            RingInfos = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<RingInfo>>();
            System.Xml.XmlNodeList ringNodes = xml.SelectNodes("WORLDBUILDING/RING");
            if (ringNodes != null) {
                foreach (XmlNode node in ringNodes) {
                    var ringInfo = new RingInfo(node, configSet);
                    if (!RingInfos.ContainsKey(ringInfo.Key)) {
                        RingInfos[ringInfo.Key] = new System.Collections.Generic.List<RingInfo>();
                    }
                    RingInfos[ringInfo.Key].Add(ringInfo);
                }
            }
        }

        /// <summary>
        /// Weighted choice among config sets, where randForConfigSet is meant to be in [0, 1].
        /// Example with weights {1, 3}: the sum is 4. A value of 0.2 scales to 0.8, which is ≤ 1,
        /// so set 0 is chosen. A value of 0.5 scales to 2; subtracting 1 leaves 1, which is ≤ 3, so
        /// set 1 is chosen. A missing section or a sum of 0 or less gives set 0.
        /// </summary>
        int PickConfigSet(XmlElement xml, float randForConfigSet) {
            Log.LogInfo(LogCategory.Notification, "PickConfig() called");

            // Find section + check for null
            XmlNode BASICS = xml.SelectSingleNode("BASICS");
            if (BASICS == null) {
                return 0;
            }

            XmlNode ConfigSplitWeights = BASICS.SelectSingleNode("ConfigSplitWeights");
            if (ConfigSplitWeights == null) {
                return 0;
            }

            // Sum the weights
            System.Collections.Generic.List<float> actualWeights = new System.Collections.Generic.List<float>();
            // Every child node adds an entry, so set indices follow the order of the children.
            foreach (XmlNode node in ConfigSplitWeights.ChildNodes) {
                // All nodes might have spurious line breaks (due to config file # comments)
                actualWeights.Add(HelperFunctions.GetFloatValueInNode(node, 0.0f, 0));
            }

            float[] floatWeights = actualWeights.ToArray();
            float weightsSum = actualWeights.Sum();

            if (weightsSum <= 0.0f) {
                return 0;
            }

            // Renormalize the random variable
            randForConfigSet *= weightsSum;


            // Use 'randForConfigSet' to pick a config set
            for (int configSet = 0; configSet < floatWeights.Length; configSet++) {
                // Because the test is ≤, a value exactly on a boundary picks the earlier set. A
                // value of 0 picks set 0 even when its weight is 0.
                if (randForConfigSet <= floatWeights[configSet]) {
                    return configSet;
                } else {
                    randForConfigSet -= floatWeights[configSet];
                }
            }

            // Reached when the scaled value is still above the remaining weight after every set,
            // for example when the input is above 1.
            return floatWeights.Length - 1;
        }

        /// <summary>
        /// readonly stops the field from being reassigned but not its elements from being changed.
        /// RadX hands out this same array instance.
        /// </summary>
        private readonly int[] _radX = { 0, 1, 0, 0, -1, 2, 2, 2, 1, 1, 1, 1, 0, 0, -1, -1, -1, -2, -2, 3, 3, 3, 2, 2, 1, 1,
            0, 0, -1, -1, -1, -2, -2, -2, -3, -3, -3, 4, 4, 4, 3, 3, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -3, -3,
            -4, -4, -4, 5, 5, 5, 4, 4, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -4, -4, -5, -5, -5, 6, 6,
            6, 5, 5, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -5, -5, -5, -5, -6, -6, -6, 7, 7, 7,
            6, 6, 6, 6, 6, 6, 5, 5, 5, 5, 4, 4, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -4, -4, -5, -5,
            -5, -5, -6, -6, -6, -6, -6, -6, -7, -7, -7, 8, 8, 8, 8, 8, 7, 7, 7, 7, 7, 7, 6, 6, 5, 5, 4, 4, 3, 3, 2, 2, 2, 1,
            1, 0, 0, -1, -1, -2, -2, -2, -3, -3, -4, -4, -5, -5, -6, -6, -7, -7, -7, -7, -7, -7, -8, -8, -8, 9, 9, 9, 9, 9, 8,
            8, 8, 8, 7, 7, 7, 7, 6, 6, 6, 6, 5, 5, 4, 4, 3, 3, 2, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -2, -3, -3, -4, -4, -5, -5,
            -6, -6, -6, -6, -7, -7, -7, -7, -8, -8, -8, -8, -8, -8, -9, -9, -9, -9, -9, 10, 10, 10, 10, 10, 9, 9, 9, 9, 9, 8, 8,
            8, 8, 7, 7, 6, 6, 5, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -5, -5, -6, -6, -7, -7, -8, -8,
            -8, -8, -9, -9, -9, -9, -10, -10, -10, -10, -10, 11, 11, 11, 11, 11, 10, 10, 10, 10, 10, 10, 9, 9, 9, 8, 8, 8, 7, 7, 6,
            6, 5, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -5, -5, -5, -5, -6, -6, -7, -7, -8, -8, -9, -9,
            -9, -9, -10, -10, -10, -10, -10, -10, -11, -11, -11, -11, -11, 12, 12, 12, 12, 12, 11, 11, 11, 11, 11, 11, 10, 10, 10,
            10, 9, 9, 9, 9, 8, 8, 8, 7, 7, 7, 7, 6, 6, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -5, -5,
            -6, -6, -7, -7, -7, -7, -8, -8, -8, -8, -9, -9, -9, -9, -10, -10, -10, -10, -11, -11, -11, -11, -11, -11, -12, -12, -12,
            -12, -12, 13, 13, 13, 13, 13, 12, 12, 12, 12, 12, 12, 11, 11, 11, 11, 10, 10, 9, 9, 8, 8, 7, 7, 6, 6, 5, 5, 4, 4, 3, 3,
            2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4, -4, -5, -5, -6, -6, -7, -7, -8, -8, -9, -9, -10, -10, -11, -11, -11, -11,
            -12, -12, -12, -12, -12, -12, -13, -13, -13, -13, -13, 14, 14, 14, 14, 14, 13, 13, 13, 13, 13, 13, 12, 12, 12, 12, 11,
            11, 11, 11, 10, 10, 10, 10, 9, 9, 9, 9, 8, 8, 7, 7, 6, 6, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -3, -3, -4,
            -4, -5, -5, -6, -6, -7, -7, -8, -8, -9, -9, -9, -9, -10, -10, -10, -10, -11, -11, -11, -11, -12, -12, -12, -12, -13, -13,
            -13, -13, -13, -13, -14, -14, -14, -14, -14, 15, 15, 15, 15, 15, 14, 14, 14, 14, 14, 14, 14, 14, 13, 13, 13, 13, 13, 13,
            12, 12, 12, 12, 11, 11, 10, 10, 9, 9, 8, 8, 8, 8, 7, 7, 6, 6, 6, 6, 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2,
            -3, -3, -4, -4, -5, -5, -6, -6, -6, -6, -7, -7, -8, -8, -8, -9, -9, -10, -10, -11, -11, -12, -12, -12, -12, -13, -13,
            -13, -13, -13, -14, -14, -14, -14, -14, -14, -14, -14, -15, -15, -15, -15, -15 };
        /// <summary>
        /// Returned as the same instance through RadY. Its length is the same as _radX.
        /// </summary>
        private readonly int[] _radY = { 0, 0, 1, -1, 0, 1, 0, -1, 2, 1, -1, -2, 2, -2, 2, 1, -1, 1, 0, 1, 0, -1, 2, -2, 3, -3, 3, -3,
            3, -2, -3, 2, -1, -2, 1, 0, -1, 1, 0, -1, 3, 2, -2, -3, 3, -3, 4, -4, 4, -4, 4, -4, 3, -3, 3, 2, -2, -3, 1, 0, -1, 1, 0,
            -1, 3, 2, -2, -3, 4, -4, 4, -4, 5, -5, 5, -5, 5, -5, 4, -4, 4, -4, 3, 2, -2, -3, 1, 0, -1, 1, 0, -1, 3, 2, -2, -3, 4, -4,
            5, -5, 5, -5, 6, -6, 6, -6, 6, -6, 5, -5, 5, -5, 4, -4, 3, 2, -2, -3, 1, 0, -1, 1, 0, -1, 4, 3, 2, -2, -3, -4, 5, 4, -4, -5,
            6, 5, -5, -6, 6, -6, 6, -6, 7, -7, 7, -7, 7, -7, 6, -6, 6, -6, 6, 5, -5, -6, 5, 4, -4, -5, 4, 3, 2, -2, -3, -4, 1, 0, -1,
            2, 1, 0, -1, -2, 4, 3, 2, -2, -3, -4, 5, -5, 6, -6, 7, -7, 7, -7, 8, 7, -7, 8, -8, 8, -8, 8, -8, 8, 7, -7, 7, -7, 7, -7,
            6, -6, 5, -5, 4, 3, 2, -2, -3, -4, 1, 0, -1, 2, 1, 0, -1, -2, 4, 3, -3, -4, 6, 5, -5, -6, 7, 6, -6, -7, 7, -7, 8, -8, 8,
            -8, 9, -8, -9, 9, -9, 9, -9, 9, -9, 9, -8, -9, 8, -8, 8, -8, 7, -7, 7, 6, -6, -7, 6, 5, -5, -6, 4, 3, 2, -2, -3, -4, 2,
            1, 0, -1, -2, 2, 1, 0, -1, -2, 5, 4, 3, -3, -4, 6, 5, -5, -6, 7, -7, 8, -8, 9, 8, -8, 9, -9, 9, -9, 10, -10, 10, -10, 10,
            -10, 10, -10, 10, -10, 9, -9, 9, -9, 8, -8, 8, -8, 7, -7, 6, 5, -5, -6, 4, 3, -3, -4, 2, 1, 0, -1, -2, 2, 1, 0, -1, -2, 5,
            4, 3, -3, -4, -5, 6, -5, -6, 8, 7, -7, 8, -8, 9, -9, 10, -9, -10, 10, -10, 10, -10, 11, -11, 11, -11, 11, -11, 11, -11,
            11, -11, 10, -10, 10, -10, 10, 9, -9, -10, 9, -9, 8, -8, 7, -7, 6, 5, -5, -6, 5, 4, 3, -3, -4, -5, 2, 1, 0, -1, -2, 2, 1,
            0, -1, -2, 5, 4, 3, -3, -4, -5, 7, 6, -6, -7, 8, 7, -7, -8, 9, -8, -9, 10, 9, -9, -10, 10, -10, 11, -11, 11, -11, 11, -11,
            12, -12, 12, -12, 12, -12, 12, -12, 12, -12, 11, -11, 11, -11, 11, -11, 10, -10, 10, 9, -9, -10, 9, 8, -8, -9, 8, 7, -7,
            -8, 7, 6, -6, -7, 5, 4, 3, -3, -4, -5, 2, 1, 0, -1, -2, 2, 1, 0, -1, -2, 5, 4, 3, -3, -4, -5, 7, 6, -6, -7, 8, -8, 9, -9,
            10, -10, 11, -11, 11, -11, 12, -12, 12, -12, 12, -12, 13, -13, 13, -13, 13, -13, 13, -13, 13, -13, 12, -12, 12, -12, 12,
            -12, 11, -11, 11, -11, 10, -10, 9, -9, 8, -8, 7, 6, -6, -7, 5, 4, 3, -3, -4, -5, 2, 1, 0, -1, -2, 2, 1, 0, -1, -2, 5, 4,
            3, -3, -4, -5, 7, 6, -6, -7, 9, 8, -8, -9, 10, 9, -9, -10, 11, 10, -10, -11, 11, -11, 12, -12, 12, -12, 13, -13, 13, -13,
            13, -13, 14, -14, 14, -14, 14, -14, 14, -14, 14, -14, 13, -13, 13, -13, 13, -13, 12, -12, 12, -12, 11, -11, 11, 10, -10,
            -11, 10, 9, -9, -10, 9, 8, -8, -9, 7, 6, -6, -7, 5, 4, 3, -3, -4, -5, 2, 1, 0, -1, -2, 2, 1, 0, -1, -2, 6, 5, 4, 3, -3,
            -4, -5, -6, 8, 7, 6, -6, -7, -8, 9, 8, -8, -9, 10, -10, 11, -11, 12, -12, 13, 12, -12, -13, 13, -13, 14, 13, -13, -14, 14,
            -14, 14, -14, 14, -14, 15, -15, 15, -15, 15, -15, 15, -15, 15, -15, 14, -14, 14, -14, 14, -14, 14, 13, -13, -14, 13, -13,
            13, 12, -12, 12, -12, 11, -11, 10, -10, 9, 8, -8, -9, 8, 7, 6, -6, -7, 6, 5, 4, 3, -3, -4, -5, -6, 2, 1, 0, -1, -2 };
        /// <summary>
        /// The entries never decrease, and from index 15 onward they stay at 739.
        /// </summary>
        private readonly int[] _numRad = { 1, 5, 19, 37, 61, 89, 121, 169, 217, 277, 335, 402, 481, 553, 641, 739, 739, 739, 739, 739, 739, 739, 739, 739, 739, 739, 739 };

        public int[] RadX { get { return _radX; } }
        public int[] RadY { get { return _radY; } }
        public int[] NumRad { get { return _numRad; } }

        /// <summary>
        /// Immutable per-ring record. The serializer constructor reads its fields in the order Save
        /// writes them.
        /// </summary>
        public class RingInfo {
            public readonly string Key;
            public readonly float Radius;
            public readonly int NumCrystals;
            public readonly int NumStone;

            public readonly int NumMajorIfWater;
            public readonly int NumMajorIfFood;
            public readonly int NumMajorIfWood;

            public readonly int NumMinorIfWater;
            public readonly int NumMinorIfFood;
            public readonly int NumMinorIfWood;

            public readonly int NumThirdIfWater;
            public readonly int NumThirdIfFood;
            public readonly int NumThirdIfWood;

            /// <summary>
            /// Fields missing from the node take defaults: "Default" for the key and 0 for
            /// everything else.
            /// </summary>
            public RingInfo(XmlNode node, int configSet) {
                Key = HelperFunctions.GetStringValueInElement(node, "Key", "Default", configSet);
                Radius = HelperFunctions.GetFloatValueInElement(node, "Radius", 0.0f, configSet);
                NumCrystals = HelperFunctions.GetIntValueInElement(node, "NumCrystals", 0, configSet);
                NumStone = HelperFunctions.GetIntValueInElement(node, "NumStone", 0, configSet);

                NumMajorIfWater = HelperFunctions.GetIntValueInElement(node, "NumMajorIfWater", 0, configSet);
                NumMajorIfFood = HelperFunctions.GetIntValueInElement(node, "NumMajorIfFood", 0, configSet);
                NumMajorIfWood = HelperFunctions.GetIntValueInElement(node, "NumMajorIfWood", 0, configSet);

                NumMinorIfWater = HelperFunctions.GetIntValueInElement(node, "NumMinorIfWater", 0, configSet);
                NumMinorIfFood = HelperFunctions.GetIntValueInElement(node, "NumMinorIfFood", 0, configSet);
                NumMinorIfWood = HelperFunctions.GetIntValueInElement(node, "NumMinorIfWood", 0, configSet);

                NumThirdIfWater = HelperFunctions.GetIntValueInElement(node, "NumThirdIfWater", 0, configSet);
                NumThirdIfFood = HelperFunctions.GetIntValueInElement(node, "NumThirdIfFood", 0, configSet);
                NumThirdIfWood = HelperFunctions.GetIntValueInElement(node, "NumThirdIfWood", 0, configSet);
            }

            public RingInfo(Serializer serializer) {
                Key = serializer.GetString();
                Radius = serializer.GetFloat();
                NumCrystals = serializer.GetInt();
                NumStone = serializer.GetInt();

                NumMajorIfWater = serializer.GetInt();
                NumMajorIfFood = serializer.GetInt();
                NumMajorIfWood = serializer.GetInt();

                NumMinorIfWater = serializer.GetInt();
                NumMinorIfFood = serializer.GetInt();
                NumMinorIfWood = serializer.GetInt();

                NumThirdIfWater = serializer.GetInt();
                NumThirdIfFood = serializer.GetInt();
                NumThirdIfWood = serializer.GetInt();
            }

            /// <summary>
            /// Must keep the field order of the serializer constructor, since ring lists are read
            /// back field by field.
            /// </summary>
            public void Save (Serializer serializer) {
                serializer.Add(Key);
                serializer.Add(Radius);
                serializer.Add(NumCrystals);
                serializer.Add(NumStone);

                serializer.Add(NumMajorIfWater);
                serializer.Add(NumMajorIfFood);
                serializer.Add(NumMajorIfWood);

                serializer.Add(NumMinorIfWater);
                serializer.Add(NumMinorIfFood);
                serializer.Add(NumMinorIfWood);

                serializer.Add(NumThirdIfWater);
                serializer.Add(NumThirdIfFood);
                serializer.Add(NumThirdIfWood);
            }
        }
    }
}
