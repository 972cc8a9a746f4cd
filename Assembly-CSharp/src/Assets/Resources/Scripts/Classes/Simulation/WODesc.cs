/*
 * Describes one kind of world object, built either from a config XML node or from a Serializer
 * stream, and written back by Save. The Serializer constructor and Save must walk the same layout
 * in the same order: the scalar fields, the two placement costs, the counted AutoCreates and
 * Modifiers lists, then a presence flag before each optional Harvesting, Altar and Totem
 * description. Beyond storage, it answers deprecation checks against a RulesVersion, snaps
 * requested placement locations to its footprint, and looks up some of its modifiable values by
 * property name.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation {
    public class WODesc : ModifiableProvider {
        /// <summary>
        /// 0 means never deprecated; any other value is the first rules version, as an int, in
        /// which the object counts as deprecated.
        /// </summary>
        private readonly int _deprecatedInRulesVersion;

        /// <summary>
        /// The third argument of each helper call is the value used when the element gives none,
        /// and configSet is passed on unchanged to every helper and sub-description.
        /// </summary>
        public WODesc(XmlNode xml, int configSet) {
            Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
            Type = HelperFunctions.GetStringValueInElement(xml, "Type", "wotype_basic", configSet);
            PlayerIndex = HelperFunctions.GetIntValueInElement(xml, "PlayerIndex", -1, configSet);
            // DisplayName falls back to the Key just read, so Key must be assigned before this
            // line.
            DisplayName = HelperFunctions.GetStringValueInElement(xml, "DisplayName", Key, configSet);
            ShortDescription = HelperFunctions.GetStringValueInElement(xml, "ShortDescription", string.Empty, configSet);
            LongDescription = HelperFunctions.GetStringValueInElement(xml, "LongDescription", string.Empty, configSet);
            XS = HelperFunctions.GetIntValueInElement(xml, "XS", 1, configSet);
            YS = HelperFunctions.GetIntValueInElement(xml, "YS", 1, configSet);
            Tier = HelperFunctions.GetIntValueInElement(xml, "Tier", 0, configSet);
            CreepRadius = HelperFunctions.GetIntValueInElement(xml, "CreepRadius", 0, configSet);
            CreepAffectsSelf = HelperFunctions.GetBoolValueInElement(xml, "CreepAffectsSelf", false, configSet);
            CanDestroy = HelperFunctions.GetBoolValueInElement(xml, "CanDestroy", false, configSet);
            CanRotate = HelperFunctions.GetBoolValueInElement(xml, "CanRotate", false, configSet);
            CanPath = HelperFunctions.GetStringValueInElement(xml, "CanPath", string.Empty, configSet);
            CanJump = HelperFunctions.GetBoolValueInElement(xml, "CanJump", false, configSet);
            CanHarvest = HelperFunctions.GetBoolValueInElement(xml, "CanHarvest", false, configSet);
            CanPlaceInOthersTerritory = HelperFunctions.GetBoolValueInElement(xml, "CanPlaceInOthersTerritory", false, configSet);
            CanExistInVault = HelperFunctions.GetBoolValueInElement(xml, "CanExistInVault", false, configSet);
            IsPlaceableByPlayer = HelperFunctions.GetBoolValueInElement(xml, "IsPlaceableByPlayer", false, configSet);
            IsCrated = HelperFunctions.GetBoolValueInElement(xml, "IsCrated", false, configSet);
            ForceRotationDelay = HelperFunctions.GetBoolValueInElement(xml, "ForceRotationDelay", false, configSet);
            MoveCost = HelperFunctions.GetIntValueInElement(xml, "MoveCost", 1, configSet);
            TurnAmount = HelperFunctions.GetIntValueInElement(xml, "TurnAmount", 0, configSet);
            MaxResources = HelperFunctions.GetIntValueInElement(xml, "MaxResources", 0, configSet);
            MiserSlot = HelperFunctions.GetIntValueInElement(xml, "MiserSlot", -1, configSet);
            BasicSlot = HelperFunctions.GetIntValueInElement(xml, "BasicSlot", -1, configSet);
            GoodValueBonusPercent = HelperFunctions.GetFloatValueInElement(xml, "GoodValueBonusPercent", 0f, configSet);
            // With the default 0, an object without a DeprecatedInRulesVersion element is never
            // deprecated (see IsDeprecated).
            _deprecatedInRulesVersion = HelperFunctions.GetIntValueInElement(xml, "DeprecatedInRulesVersion", 0, configSet);

            // Only the GoldModifiable of each parsed currency set is kept, as a ValueModifiable.
            PlacementBaseCost = new CurrencySetWO(xml.SelectSingleNode("PlacementCost"), configSet).GoldModifiable;
            PlacementCostIncrement = new CurrencySetWO(xml.SelectSingleNode("PlacementCostIncrement"), configSet).GoldModifiable;

            // AutoCreates is always a list, possibly empty, so Save can read its Count without a
            // null check.
            AutoCreates = new List<string>();
            foreach (XmlNode node in xml.SelectNodes("AutoCreates/Key")) {
                AutoCreates.Add(HelperFunctions.GetStringValueInNode(node, string.Empty, configSet));
            }

            XmlNodeList modifierNodes = xml.SelectNodes("Modifiers/Modifier");
            // Modifiers stays null when there are no Modifier children; Save writes null as a
            // count of 0 and the Serializer constructor leaves it null for 0, so the empty case
            // comes back as null.
            if (modifierNodes.Count > 0) {
                Modifiers = new List<Modifier>(modifierNodes.Count);
                foreach (XmlNode node in modifierNodes) {
                    Modifiers.Add(new Modifier(node, configSet));
                }
            }

            // Each optional sub-description is built only when its element exists; otherwise its
            // property stays null and Save writes false for it.
            XmlNode harvesting = xml.SelectSingleNode("Harvesting");
            if (harvesting != null) {
                HarvestingDesc = new HarvestingDesc(harvesting, configSet);
            }
            XmlNode altar = xml.SelectSingleNode("Altar");
            if (altar != null) {
                AltarDesc = new AltarDesc(altar, configSet);
            }
            XmlNode totem = xml.SelectSingleNode("Totem");
            if (totem != null) {
                TotemDesc = new TotemDesc(totem, configSet);
            }
        }

        /// <summary>
        /// Reads in exactly the order Save writes; adding or moving a field means changing both, or
        /// every value after it is read from the wrong place.
        /// </summary>
        public WODesc(Serializer serializer) {
            Key = serializer.GetString();
            Type = serializer.GetString();
            PlayerIndex = serializer.GetInt();
            DisplayName = serializer.GetString();
            ShortDescription = serializer.GetString();
            LongDescription = serializer.GetString();
            XS = serializer.GetInt();
            YS = serializer.GetInt();
            Tier = serializer.GetInt();
            CreepRadius = serializer.GetInt();
            CreepAffectsSelf = serializer.GetBoolean();
            CanDestroy = serializer.GetBoolean();
            CanRotate = serializer.GetBoolean();
            CanPath = serializer.GetString();
            CanJump = serializer.GetBoolean();
            CanHarvest = serializer.GetBoolean();
            CanPlaceInOthersTerritory = serializer.GetBoolean();
            CanExistInVault = serializer.GetBoolean();
            IsPlaceableByPlayer = serializer.GetBoolean();
            IsCrated = serializer.GetBoolean();
            ForceRotationDelay = serializer.GetBoolean();
            MoveCost = serializer.GetInt();
            TurnAmount = serializer.GetInt();
            MaxResources = serializer.GetInt();
            MiserSlot = serializer.GetInt();
            BasicSlot = serializer.GetInt();
            GoodValueBonusPercent = serializer.GetFloat();
            _deprecatedInRulesVersion = serializer.GetInt();

            // From a stream the costs come back as whole ValueModifiable objects rather than
            // through CurrencySetWO as in the XML path.
            PlacementBaseCost = new ValueModifiable(serializer);
            PlacementCostIncrement = new ValueModifiable(serializer);

            int numAutoCreates = serializer.GetInt();
            // The capacity comes from the stream's count; a count of 0 gives an empty list.
            AutoCreates = new List<string>(numAutoCreates);
            for (int i = 0; i < numAutoCreates; i++) {
                AutoCreates.Add(serializer.GetString());
            }

            int numModifiers = serializer.GetInt();
            if (numModifiers > 0) {
                Modifiers = new List<Modifier>(numModifiers);
                for (int i = 0; i < numModifiers; i++) {
                    Modifiers.Add(new Modifier(serializer));
                }
            }

            // Each boolean is the presence flag Save writes before an optional sub-description.
            if (serializer.GetBoolean()) {
                HarvestingDesc = new HarvestingDesc(serializer);
            }
            if (serializer.GetBoolean()) {
                AltarDesc = new AltarDesc(serializer);
            }
            if (serializer.GetBoolean()) {
                TotemDesc = new TotemDesc(serializer);
            }
        }

        public string Key { get; private set; }
        public string Type { get; private set; }
        public int PlayerIndex { get; private set; }
        public string DisplayName { get; private set; }
        public string ShortDescription { get; private set; }
        public string LongDescription { get; private set; }
        public int XS { get; private set; }
        public int YS { get; private set; }
        public int Tier { get; private set; }
        public int CreepRadius { get; private set; }
        public bool CreepAffectsSelf { get; private set; }
        public bool CanDestroy { get; private set; }
        public bool CanRotate { get; private set; }
        public string CanPath { get; private set; }
        public bool CanJump { get; private set; }
        public bool CanHarvest { get; private set; }
        public bool CanPlaceInOthersTerritory { get; private set; }
        public bool CanExistInVault { get; private set; }
        public bool IsPlaceableByPlayer { get; private set; }
        public bool IsCrated { get; private set; }
        public bool ForceRotationDelay { get; private set; }
        public int MoveCost { get; private set; }
        public int TurnAmount { get; private set; }
        public int MaxResources { get; private set; }
        public int MiserSlot { get; private set; }
        public int BasicSlot { get; private set; }
        public float GoodValueBonusPercent { get; private set; }
        public ValueModifiable PlacementBaseCost { get; private set; }
        public ValueModifiable PlacementCostIncrement { get; private set; }
        public List<string> AutoCreates { get; private set; }
        public List<Modifier> Modifiers { get; private set; }
        public HarvestingDesc HarvestingDesc { get; private set; }
        public AltarDesc AltarDesc { get; private set; }
        public TotemDesc TotemDesc { get; private set; }

        /// <summary>
        /// False when there is no Harvesting section; otherwise the current value of that section's
        /// IsHarvestable modifiable.
        /// </summary>
        public bool IsHarvestable {
            get { return HarvestingDesc != null && HarvestingDesc.IsHarvestable.CurrValue; }
        }

        /// <summary>
        /// Example: with DeprecatedInRulesVersion 679, GameRewardKey (679) and SharedAltarsAndJunk
        /// (680) report deprecated while rules_673 does not; a stored 0 never reports deprecated,
        /// whatever the version.
        /// </summary>
        public bool IsDeprecated(RulesVersion rulesVersion) {
            return _deprecatedInRulesVersion > 0 && (int) rulesVersion >= _deprecatedInRulesVersion;
        }

        // Snaps a requested location onto the cells this object covers: odd sizes center on a cell, even sizes on a cell edge.
        public WorldLoc GetPlacementLocation(WorldLoc loc, int worldXSize, int worldYSize) {
            // Example: with XS 1, x 3.7 snaps to Floor(3.7) = 3.0; with XS 2, 3.7 gives Floor(3.2)
            // + 0.5 = 3.5 and 3.2 gives Floor(2.7) + 0.5 = 2.5. The snapped point is then passed
            // to Normalize with the world size.
            WorldLoc placementLoc = new WorldLoc(SnapToGrid(loc.X, XS), SnapToGrid(loc.Y, YS));
            placementLoc.Normalize(worldXSize, worldYSize);
            return placementLoc;
        }

        private static float SnapToGrid(float value, int size) {
            // A size of 0 fails this test and takes the even-size branch.
            if (size % 2 == 1) {
                return (float) System.Math.Floor(value);
            }
            return (float) System.Math.Floor(value - 0.5f) + 0.5f;
        }

        /// <summary>
        /// Maps a property name to the modifiable that holds it; unknown names, and MaxHarvests on
        /// an object without a Harvesting section, give null, so callers must check.
        /// </summary>
        public ValueModifiable GetValueModifiable(string propertyName) {
            switch (propertyName) {
                case "MaxHarvests":
                    return HarvestingDesc != null ? HarvestingDesc.MaxHarvests : null;
                case "Cost":
                    return PlacementBaseCost;
                case "CostIncrement":
                    return PlacementCostIncrement;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes in the order the Serializer constructor reads. The three display texts are
        /// written as empty strings when null, while Key, Type and CanPath are written as they are.
        /// </summary>
        public void Save(Serializer serializer) {
            serializer.Add(Key);
            serializer.Add(Type);
            serializer.Add(PlayerIndex);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(ShortDescription ?? string.Empty);
            serializer.Add(LongDescription ?? string.Empty);
            serializer.Add(XS);
            serializer.Add(YS);
            serializer.Add(Tier);
            serializer.Add(CreepRadius);
            serializer.Add(CreepAffectsSelf);
            serializer.Add(CanDestroy);
            serializer.Add(CanRotate);
            serializer.Add(CanPath);
            serializer.Add(CanJump);
            serializer.Add(CanHarvest);
            serializer.Add(CanPlaceInOthersTerritory);
            serializer.Add(CanExistInVault);
            serializer.Add(IsPlaceableByPlayer);
            serializer.Add(IsCrated);
            serializer.Add(ForceRotationDelay);
            serializer.Add(MoveCost);
            serializer.Add(TurnAmount);
            serializer.Add(MaxResources);
            serializer.Add(MiserSlot);
            serializer.Add(BasicSlot);
            serializer.Add(GoodValueBonusPercent);
            serializer.Add(_deprecatedInRulesVersion);

            // Both costs are used without a null check; both constructors assign them.
            PlacementBaseCost.Save(serializer);
            PlacementCostIncrement.Save(serializer);

            serializer.Add(AutoCreates.Count);
            foreach (string key in AutoCreates) {
                serializer.Add(key);
            }

            // Null Modifiers is written as a count of 0, so it is read back as null.
            serializer.Add(Modifiers == null ? 0 : Modifiers.Count);
            if (Modifiers != null) {
                foreach (Modifier modifier in Modifiers) {
                    modifier.Save(serializer);
                }
            }

            // Presence flag first, then the body, matching the reads in the Serializer
            // constructor.
            serializer.Add(HarvestingDesc != null);
            if (HarvestingDesc != null) {
                HarvestingDesc.Save(serializer);
            }
            serializer.Add(AltarDesc != null);
            if (AltarDesc != null) {
                AltarDesc.Save(serializer);
            }
            serializer.Add(TotemDesc != null);
            if (TotemDesc != null) {
                TotemDesc.Save(serializer);
            }
        }
    }
}
