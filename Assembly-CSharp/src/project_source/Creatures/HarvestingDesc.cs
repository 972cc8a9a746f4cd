/*
 * Describes whether an object can be harvested, how many times, and which good it gives. The data
 * is loaded from XML, copied, or read back from a save in the order Save writes it, and the given
 * good's package is looked up lazily through GoodDescMgr.
 */
namespace LanleVo.Simulation
{
    public class HarvestingDesc {
        private GoodDescPackage _cachedGoodDescPackage;
        public HarvestingDesc(System.Xml.XmlNode xml, int configSet) {
            // Without XML, MaxHarvests is 0, IsHarvestable uses its default constructor, and
            // GivesKey stays null.
            if (xml == null) {
                MaxHarvests = new ValueModifiable(0);
                IsHarvestable = new ValueModifiableByBoolean();
                return;
            }
            
            int maxHarvests = HelperFunctions.GetIntValueInElement(xml, "MaxHarvests", -1, configSet);
            MaxHarvests = new ValueModifiable(maxHarvests);
            // An explicit MaxHarvests of 0 forces not harvestable and skips reading Gives. A
            // missing element yields -1 and parsing continues.
            if (maxHarvests == 0) {
                IsHarvestable = new ValueModifiableByBoolean(false);
                return;
            }
            IsHarvestable = new ValueModifiableByBoolean(HelperFunctions.GetBoolValueInElement(xml, "IsHarvestable", false, configSet));
            
            GivesKey = HelperFunctions.GetStringValueInElement(xml, "Gives", string.Empty, configSet);
        }

        public HarvestingDesc(HarvestingDesc other) {
            // Only the original values are copied, so modifiers applied to other are not carried
            // over.
            MaxHarvests = new ValueModifiable(other.MaxHarvests.OrigValue);
            IsHarvestable = new ValueModifiableByBoolean(other.IsHarvestable.OrigValue);
            GivesKey = other.GivesKey;
        }

        public HarvestingDesc(Serializer serializer) {
            MaxHarvests = new ValueModifiable(serializer);
            IsHarvestable = new ValueModifiableByBoolean(serializer);
            GivesKey = serializer.GetString();
        }

        public ValueModifiableByBoolean IsHarvestable { get; private set; }
        public ValueModifiable MaxHarvests { get; private set; }
        public string GivesKey { get; private set; }

        public GoodDescPackage GetGivesPackage(GoodDescMgr goodDescMgr) {
            // A null lookup result is not cached, so the lookup is retried on the next call.
            if (_cachedGoodDescPackage == null && !string.IsNullOrEmpty(GivesKey)) {
                _cachedGoodDescPackage = goodDescMgr.LookupGoodsDescPackage(GivesKey);
            }
            return _cachedGoodDescPackage;
        }
        
        public void Save(Serializer serializer) {
            MaxHarvests.Save(serializer);
            IsHarvestable.Save(serializer);
            serializer.Add(GivesKey);
        }

        public void ModifyMaxHarvests(Modifier modifier) {
        }

        public void MakeHarvestable(Modifier modifier) {
        }
    }
}
