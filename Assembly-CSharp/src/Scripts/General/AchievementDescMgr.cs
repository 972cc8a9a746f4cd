/*
 * Loads each ACHIEVEMENT child of a config node into a list of AchievementDesc and finds one by
 * key. Init replaces the list on every call and leaves it empty when the node is null.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class AchievementDescMgr
    {
        public List<AchievementDesc> AchievementDescs;

        public void Init(XmlNode node, int configSet)
        {
            AchievementDescs = new List<AchievementDesc>();

            if (node == null)
            {
                return;
            }

            XmlNodeList achievementDescNodes = node.SelectNodes("ACHIEVEMENT");
            if (achievementDescNodes == null)
            {
                return;
            }

            foreach (var node1 in achievementDescNodes)
            {
                AchievementDesc newDescriptor = new AchievementDesc(node1 as XmlNode, configSet);
                AchievementDescs.Add( newDescriptor );
            }
        }

        public AchievementDesc GetDesc(string key)
        {
            // Searches the list in order and returns the first desc with that key, or null when
            // none matches; with duplicate keys, the later ones are never returned.
            return AchievementDescs.Find(desc => desc.Key == key);
        }
    }
}
