/*
 * Describes a totem by four enum values: its scope, and the scope, size and property of its art
 * boost. It can be copied from another desc, read from a save stream or read from a config XML
 * node. Save writes the four values as enum names in the same order the Serializer constructor
 * parses them.
 */
using System.Xml;

namespace LanleVo.Simulation
{
    public class TotemDesc
    {
        public TotemDesc(TotemDesc other)
        {
            TotemScope = other.TotemScope;
            TotemArtScope = other.TotemArtScope;
            TotemArtBoostSize = other.TotemArtBoostSize;
            TotemArtBoostProperty = other.TotemArtBoostProperty;
        }

        /// <summary>
        /// Enum.Parse throws if a stored name is not a member of its enum.
        /// </summary>
        public TotemDesc(Serializer serializer)
        {
            TotemScope = (TotemScope)System.Enum.Parse(typeof(TotemScope), serializer.GetString());
            TotemArtScope = (TotemArtScope)System.Enum.Parse(typeof(TotemArtScope), serializer.GetString());
            TotemArtBoostSize = (TotemArtBoostSize)System.Enum.Parse(typeof(TotemArtBoostSize), serializer.GetString());
            TotemArtBoostProperty = (TotemArtBoostProperty)System.Enum.Parse(typeof(TotemArtBoostProperty), serializer.GetString());
        }

        public TotemDesc(XmlNode node, int configSet)
        {
            // A null node leaves all four properties at their enum defaults rather than at
            // Unknown.
            if (node == null)
                return;

            // Unknown is passed as the fallback for each value; the last three are read from paths
            // under Art.
            TotemScope = HelperFunctions.GetEnumValueInElement<TotemScope>(node, "Scope", TotemScope.Unknown, configSet);
            TotemArtScope = HelperFunctions.GetEnumValueInElement<TotemArtScope>(node, "Art/Scope", TotemArtScope.Unknown, configSet);
            TotemArtBoostSize = HelperFunctions.GetEnumValueInElement<TotemArtBoostSize>(node, "Art/BoostSize", TotemArtBoostSize.Unknown, configSet);
            TotemArtBoostProperty = HelperFunctions.GetEnumValueInElement<TotemArtBoostProperty>(node, "Art/BoostProperty", TotemArtBoostProperty.Unknown, configSet);
        }

        public TotemScope TotemScope { get; private set; }
        public TotemArtScope TotemArtScope { get; private set; }
        public TotemArtBoostSize TotemArtBoostSize { get; private set; }
        public TotemArtBoostProperty TotemArtBoostProperty { get; private set; }
        /// <summary>
        /// Fixed text that is neither saved nor loaded.
        /// </summary>
        public string Description { get { return "Unknown"; } }


        public void Save(Serializer serializer)
        {
            serializer.Add(TotemScope.ToString());
            serializer.Add(TotemArtScope.ToString());
            serializer.Add(TotemArtBoostSize.ToString());
            serializer.Add(TotemArtBoostProperty.ToString());
        }
    }
}
