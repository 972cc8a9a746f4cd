/*
 * Holds a mini-boss distribution setting: a count and a difficulty range, each 0 when not given.
 * It loads from a serializer, a config XML node or a database object. It saves to a serializer in
 * the order the serializer constructor reads, or to a database object under the keys the database
 * constructor reads. An editor GUI changes the values in place and reports whether any changed.
 */
using System.Xml;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class MapMiniBossDesc
    {
          #region Constructors
        public MapMiniBossDesc()
        {
            Num = 0;                    
            MinLevel = 0;
            MaxLevel = 0;
        }

        public MapMiniBossDesc(Serializer serializer)
        {
            // Reads Num, MinLevel and MaxLevel in the order Save writes them.
            Num = serializer.GetInt();
            MinLevel = serializer.GetInt();
            MaxLevel = serializer.GetInt();
        }

        public MapMiniBossDesc(XmlNode xml, int configSet)
        {
            Num = HelperFunctions.GetIntValueInElement(xml, "Num", 0, configSet);
            MinLevel = HelperFunctions.GetIntValueInElement(xml, "MinLevel", 0, configSet);
            MaxLevel = HelperFunctions.GetIntValueInElement(xml, "MaxLevel", 0, configSet);
        }

        public MapMiniBossDesc(DatabaseObject obj)
        {
            Num = HelperFunctions.GetIntValueInObj(obj, "Num", 0);
            MinLevel = HelperFunctions.GetIntValueInObj(obj, "MinLevel", 0);
            MaxLevel = HelperFunctions.GetIntValueInObj(obj, "MaxLevel", 0);
        }
        #endregion

        #region Properties
        public int Num { get; private set; }                   //Distribution number of how many bosses per tag
        public int MinLevel { get; private set; }              //What's the difficulty of bosses
        public int MaxLevel { get; private set; }              //What's the difficulty of bosses
        #endregion

        #region Methods
        public void Save(Serializer serializer)
        {
            serializer.Add(Num);
            serializer.Add(MinLevel);
            serializer.Add(MaxLevel);
        }

        /// <summary>
        /// Uses the same keys the database constructor reads, so a saved object loads back
        /// unchanged.
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            obj.Set("Num", Num);
            obj.Set("MinLevel", MinLevel);
            obj.Set("MaxLevel", MaxLevel);
        }
        #endregion
        #region GUI
        public bool DoGUI(MapTagManager mapTagManager, GUIDataHelper guiDataHelper, int bossIndex)
        {
            bool dirty = false;            
            GUILayout.BeginVertical("box");             //Distribution
            GUILayout.Label("Distribution");
            Num = HelperFunctions.NumberEditField("Number", Num, ref dirty);
            // The range fields are drawn only while Num is above 0. When hidden, their values are
            // kept and still saved.
            if (Num > 0)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("    Difficulty Range: ");
                MinLevel = HelperFunctions.NumberEditField(string.Empty, MinLevel,ref dirty);
                MaxLevel = HelperFunctions.NumberEditField(string.Empty, MaxLevel,ref dirty);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
            return dirty;            
        }
        #endregion
    }
}
