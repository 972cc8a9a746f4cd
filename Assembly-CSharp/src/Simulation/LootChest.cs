/*
 * Describes a loot chest: a key, display name, icon and a list of possible drops, each drop being
 * a list of piece keys. It is built from a config XML element or read back from a Serializer, and
 * Save writes the layout the Serializer constructor reads: three strings, a drop count, then per
 * drop a piece count and the piece keys. A client-stripped save writes a zero drop count, so a
 * chest loaded from it has an empty PossibleLoot.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace LanleVo.Simulation
{
    public class LootChest
    {
        /// <summary>
        /// Outer list holds alternative drops; each inner list holds the piece keys of one drop.
        /// </summary>
        public List<List<string>> PossibleLoot;

        public LootChest(Serializer serializer)
        {
            this.Key = serializer.GetString();
            this.Name = serializer.GetString();
            this.Icon = serializer.GetString();

            // Each inner list is added before it is filled, so drop order follows the stream.
            int numLoots = serializer.GetInt();
            this.PossibleLoot = new List<List<string>>(numLoots);
            for (int lootIndex = 0; lootIndex < numLoots; ++lootIndex)
            {
                int numPieces = serializer.GetInt();
                List<string> lootPieces = new List<string>(numPieces);
                this.PossibleLoot.Add(lootPieces);
                for (int pieceIndex = 0; pieceIndex < numPieces; ++pieceIndex)
                {
                    lootPieces.Add(serializer.GetString());
                }
            }
        }

        public LootChest(XmlNode chestElem, int configSet)
        {
            this.Key = HelperFunctions.GetStringValueInElement(chestElem, "Key", string.Empty, configSet);
            this.Name = HelperFunctions.GetStringValueInElement(chestElem, "DisplayName", string.Empty, configSet);
            this.Icon = HelperFunctions.GetStringValueInElement(chestElem, "Icon", string.Empty, configSet);

            this.PossibleLoot = new List<List<string>>();
            // Each Drops/Drop node becomes one inner list of its Key children, in document order;
            // when the query returns null the chest has no drops.
            XmlNodeList dropNodeList = chestElem.SelectNodes("Drops/Drop");
            if (dropNodeList != null)
            {
                foreach (XmlNode dropNode in dropNodeList)
                {
                    List<string> lootPieces = new List<string>();
                    this.PossibleLoot.Add(lootPieces);

                    XmlNodeList pieceNodeList = dropNode.SelectNodes("Key");
                    foreach (XmlNode pieceNode in pieceNodeList)
                    {
                        string pieceKey = HelperFunctions.GetStringValueInNode(pieceNode, string.Empty, configSet);
                        lootPieces.Add(pieceKey);
                    }
                }
            }
        }

        public string Key { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; private set; }

        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(this.Key);
            serializer.Add(this.Name);
            serializer.Add(this.Icon);

            // The zero count is all the Serializer constructor needs to build an empty loot list,
            // so the stream stays readable without the drop data.
            if (saveType == Config.SaveType.StripForClient)
            {
                serializer.Add(0);       // to be safe, don't send down possible loot lists unless needed
            }
            else
            {
                serializer.Add(this.PossibleLoot.Count);
                foreach (List<string> pieces in this.PossibleLoot)
                {
                    serializer.Add(pieces.Count);
                    foreach (string piece in pieces)
                    {
                        serializer.Add(piece);
                    }
                }
            }
        }
    }
}
