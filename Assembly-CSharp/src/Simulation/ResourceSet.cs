/*
 * Counts resources by key, as a map from key to an integer amount. Counts come from an XML config
 * block, from a serializer stream, or from another set via Clone or CopyTo, and Increment and
 * Decrement change them one unit at a time. Save writes the entry count and then key/value pairs;
 * Load reads the same layout back and drops four legacy keys.
 */
using System.Collections.Generic;
using System.Xml;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class ResourceSet
    {
        /// <summary>
        /// A key missing from the map is read as zero by GetNum, HasResource, Increment and
        /// Decrement.
        /// </summary>
        protected Dictionary<string, int> Resources = new Dictionary<string, int>();

        public ResourceSet()
        {
        }

        /// <summary>
        /// Reads the Num and Type of each Resource child for the given config set. Nodes with no
        /// number, a zero number or no type are skipped, and repeated types add up, so Num 3 and
        /// Num 2 for one type give 5. A Num that is not an integer makes Convert.ToInt32 throw.
        /// </summary>
        public ResourceSet(XmlNode xml, int configSet)
        {
            if (xml == null)
                return;

            var resourceNodes = xml.SelectNodes("Resource");
            if (resourceNodes == null)
                return;

            foreach (XmlNode resourceNode in resourceNodes)
            {
                if (resourceNode == null)
                    continue;
                var numString = HelperFunctions.GetStringValueInElement(resourceNode, "Num", null, configSet);
                if (string.IsNullOrEmpty(numString))
                    continue;
                int num = System.Convert.ToInt32(numString);
                if (num == 0)
                    continue;
                var resourceType = HelperFunctions.GetStringValueInElement(resourceNode, "Type", null, configSet);
                if (string.IsNullOrEmpty(resourceType))
                    continue;
                if (Resources.ContainsKey(resourceType))
                {
                    Resources[resourceType] += num;
                }
                else
                {
                    Resources[resourceType] = num;
                }
            }
        }

        public Dictionary<string, int> RawResources { get { return Resources; } }

        /// <summary>
        /// The key last passed to Increment; Clone and CopyTo do not carry it over.
        /// </summary>
        public string LastPurchased { get; private set; }

        public virtual void Save(Serializer serializer)
        {
            serializer.Add(Resources.Count);
            foreach (var pair in Resources)
            {
                serializer.Add(pair.Key);
                serializer.Add(pair.Value);
            }
        }

        public virtual void Load(Serializer serializer)
        {
            // Loading replaces the whole map rather than merging into it.
            Clear();
            var count = serializer.GetInt();
            Resources.Clear();
            for (var i = 0; i < count; i++)
            {
                var key = serializer.GetString();
                var value = serializer.GetInt();

                //skip legacy resource keys
                switch (key)
                {
                    case "wo_berry_bush":
                    case "wo_rock":
                    case "wo_pond":
                    case "wo_tree":
                        continue;
                }

                // A key repeated in the stream keeps its last value.
                Resources[key] = value;
            }
        }

        /// <summary>
        /// Copies the map into a new base ResourceSet, so the copy's counts change independently of
        /// this set's.
        /// </summary>
        public virtual ResourceSet Clone()
        {
            var rs = new ResourceSet
            {
                Resources = new Dictionary<string, int>(this.Resources)
            };
            return rs;
        }

        /// <summary>
        /// True when no count is positive, so an empty set, or one holding only zero or negative
        /// counts, counts as zero.
        /// </summary>
        public bool IsZero()
        {
            foreach (var pair in Resources)
            {
                if (pair.Value > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public void Clear()
        {
            Resources.Clear();
        }

        public void CopyTo(ResourceSet dst)
        {
            // Gives dst its own copy of the map, discarding whatever dst held before.
            dst.Resources = new Dictionary<string, int>(Resources);
        }

        public int GetNum(string resource)
        {
            var num = 0;
            if (Resources.ContainsKey(resource)) num = Resources[resource];
            return num;
        }

        /// <summary>
        /// A missing key starts at 0, so the first Increment stores 1.
        /// </summary>
        public void Increment(string resource)
        {
            var value = 0;
            if (Resources.ContainsKey(resource))
            {
                value = Resources[resource];
            }

            value++;
            Resources[resource] = value;
            LastPurchased = resource;
        }

        /// <summary>
        /// Decrementing a missing key or a zero count gives -1, which fails the non-negative
        /// assertion.
        /// </summary>
        public void Decrement(string resource)
        {
            var value = 0;
            if (Resources.ContainsKey(resource))
            {
                value = Resources[resource];
            }

            value--;
            Assert.Test(value >= 0, "value >= 0");
            Resources[resource] = value;
        }

        public bool HasResource(string resource)
        {
            if (Resources.ContainsKey(resource) && Resources[resource] > 0)
            {
                return true;
            }

            return false;
        }
    }
}
