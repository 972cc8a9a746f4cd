/*
 * Describes a boss or miniboss: its key, difficulty, display text, awarded goal, required goods,
 * sayings and loot. For main bosses it also holds how many minibosses come with it and their
 * difficulty range. It can be built empty, from XML config, from the Serializer stream or from a
 * PlayerIO DatabaseObject, and it writes itself back with Save and SaveToDB. DoGUI edits the name,
 * description, loot and sayings in place. The Serializer constructor and Save share one field
 * order, and the DatabaseObject constructor reads the field names SaveToDB writes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class BossDesc
    {
        public string MiniBossKey { get; private set; }
        public int Difficulty { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string GoalAwarded { get; private set; }
        public List<string> RequiredGoods { get; private set; }
        public List<string> Sayings { get; private set; }
        public LootPackage Loot { get; private set; }
        public bool IsMainBoss { get; private set; }
        public int NumMinibosses { get; private set; }
        public int MinMinibossDifficulty { get; private set; }
        public int MaxMinibossDifficulty { get; private set; }

        /// <summary>
        /// Lists and loot start empty rather than null, so Save, SaveToDB and DoGUI can enumerate
        /// them directly; DisplayName, Description and GoalAwarded stay null, and Save writes them
        /// as empty strings.
        /// </summary>
        public BossDesc()
        {
            MiniBossKey = null;
            Difficulty = 0;
            DisplayName = null;
            Description = null;
            GoalAwarded = null;
            RequiredGoods = new List<string>();
            Sayings = new List<string>();
            Loot = new LootPackage();
            IsMainBoss = false;
            NumMinibosses = 0;
            MinMinibossDifficulty = 0;
            MaxMinibossDifficulty = 0;
        }

        /// <summary>
        /// Min and MaxMinibossDifficulty are read after Difficulty because they use it as their
        /// fallback, so a boss without a range gets its own difficulty for both. true is passed as
        /// the IsMainBoss fallback and 8 as the NumMinibosses fallback.
        /// </summary>
        public BossDesc(XmlNode xml, int configSet)
        {
            MiniBossKey = HelperFunctions.GetStringValueInElement(xml, "Key", string.Empty, configSet);
            Difficulty = HelperFunctions.GetIntValueInElement(xml, "Difficulty", 0, configSet);
            DisplayName = HelperFunctions.GetStringValueInElement(xml, "DisplayName", "Random Henchman", configSet);
            Description = HelperFunctions.GetStringValueInElement(xml, "Description", string.Empty, configSet);
            GoalAwarded = HelperFunctions.GetStringValueInElement(xml, "GoalAwarded", "goal_defeatBoss", configSet);
            IsMainBoss = HelperFunctions.GetBoolValueInElement(xml, "IsMainBoss", true, configSet);
            NumMinibosses = HelperFunctions.GetIntValueInElement(xml, "NumMinibosses", 8, configSet);
            MinMinibossDifficulty = HelperFunctions.GetIntValueInElement(xml, "MinMinibossDifficulty", Difficulty, configSet);
            MaxMinibossDifficulty = HelperFunctions.GetIntValueInElement(xml, "MaxMinibossDifficulty", Difficulty, configSet);

            RequiredGoods = new List<string>();
            // Each Tower child's text is a goods key; blank entries are dropped.
            XmlNode towersNode = xml.SelectSingleNode("Towers");
            if (towersNode != null)
            {
                XmlNodeList list = towersNode.SelectNodes("Tower");
                if (list == null)
                {
                    return;
                }

                foreach (object obj in list)
                {
                    string wodKey = HelperFunctions.GetStringValueInNode(obj as XmlNode, null, configSet);
                    if (string.IsNullOrEmpty(wodKey))
                    {
                        continue;
                    }

                    RequiredGoods.Add(wodKey);
                }
            }

            Sayings = new List<string>();
            // Phrase children become sayings the same way, skipping blank ones.
            XmlNode sayingssNode = xml.SelectSingleNode("Sayings");
            if (sayingssNode != null)
            {
                XmlNodeList list = sayingssNode.SelectNodes("Phrase");
                if (list == null)
                {
                    return;
                }

                foreach (object obj in list)
                {
                    string saying = HelperFunctions.GetStringValueInNode(obj as XmlNode, null, configSet);
                    if (string.IsNullOrEmpty(saying))
                    {
                        continue;
                    }

                    Sayings.Add(saying);
                }
            }

            // SelectSingleNode gives null when there is no LootPackage child, and that null goes
            // straight to LootPackage.
            Loot = new LootPackage(xml.SelectSingleNode("LootPackage"), configSet);
        }

        /// <summary>
        /// Reads fields in the exact order Save writes them; reading one out of order shifts every
        /// later value.
        /// </summary>
        public BossDesc(Serializer serializer)
        {
            MiniBossKey = serializer.GetString();
            Difficulty = serializer.GetInt();
            DisplayName = serializer.GetString();
            Description = serializer.GetString();
            GoalAwarded = serializer.GetString();
            int numRequiredGoods = serializer.GetInt();
            RequiredGoods = new List<string>(numRequiredGoods);
            for (int i = 0; i < numRequiredGoods; ++i)
            {
                RequiredGoods.Add(serializer.GetString());
            }

            int numSayings = serializer.GetInt();
            Sayings = new List<string>(numSayings);
            for (int i = 0; i < numSayings; ++i)
            {
                Sayings.Add(serializer.GetString());
            }

            // Streams saved before the RemoveRequiredInventory version carry one more
            // count-prefixed string list after the sayings. It is read and dropped so the loot and
            // later fields line up; Save no longer writes it.
            if (serializer.SaveVersion < SaveVersion.RemoveRequiredInventory)
            {
                int numRemoved = serializer.GetInt();
                for (int i = 0; i < numRemoved; ++i)
                {
                    serializer.GetString();
                }
            }

            Loot = new LootPackage(serializer);
            IsMainBoss = serializer.GetBoolean();
            NumMinibosses = serializer.GetInt();
            MinMinibossDifficulty = serializer.GetInt();
            MaxMinibossDifficulty = serializer.GetInt();
        }

        /// <summary>
        /// Reads the names SaveToDB writes, with the same fallbacks as the XML path. MiniBossKey is
        /// not read here and stays null.
        /// </summary>
        public BossDesc(DatabaseObject obj)
        {
            Difficulty = HelperFunctions.GetIntValueInObj(obj, "Difficulty", 0);
            DisplayName = HelperFunctions.GetStringValueInObj(obj, "DisplayName", "Random Henchman");
            Description = HelperFunctions.GetStringValueInObj(obj, "Description", string.Empty);
            GoalAwarded = HelperFunctions.GetStringValueInObj(obj, "GoalAwarded", "goal_defeatBoss");
            IsMainBoss = HelperFunctions.GetBoolValueInObj(obj, "IsMainBoss", true);
            NumMinibosses = HelperFunctions.GetIntValueInObj(obj, "NumMinibosses", 8);
            MinMinibossDifficulty = HelperFunctions.GetIntValueInObj(obj, "MinMinibossDifficulty", Difficulty);
            MaxMinibossDifficulty = HelperFunctions.GetIntValueInObj(obj, "MaxMinibossDifficulty", Difficulty);

            RequiredGoods = new List<string>();
            // Towers and Sayings can be absent because SaveToDB writes only non-empty lists; a
            // missing array gives an empty list.
            DatabaseArray towersArray = obj.GetArray("Towers");
            if (towersArray != null)
            {
                for (int i = 0; i < towersArray.Count; i++)
                {
                    string wodKey = towersArray.GetString(i);
                    if (string.IsNullOrEmpty(wodKey))
                    {
                        continue;
                    }

                    RequiredGoods.Add(wodKey);
                }
            }

            Sayings = new List<string>();
            DatabaseArray sayingsArray = obj.GetArray("Sayings");
            if (sayingsArray != null)
            {
                for (int i = 0; i < sayingsArray.Count; i++)
                {
                    string saying = sayingsArray.GetString(i);
                    if (string.IsNullOrEmpty(saying))
                    {
                        continue;
                    }

                    Sayings.Add(saying);
                }
            }

            Loot = new LootPackage(obj.GetObject("LootPackage"));
        }

        /// <summary>
        /// This order is the contract with the Serializer constructor, so a new field must go in
        /// the same place in both. saveType is passed on so the loot can shape its own output.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(MiniBossKey);
            serializer.Add(Difficulty);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(Description ?? string.Empty);
            serializer.Add(GoalAwarded ?? string.Empty);
            serializer.Add(RequiredGoods.Count);
            foreach (string s in RequiredGoods)
            {
                serializer.Add(s);
            }

            serializer.Add(Sayings.Count);
            foreach (string s in Sayings)
            {
                serializer.Add(s);
            }

            Loot.Save(serializer, saveType);
            serializer.Add(IsMainBoss);
            serializer.Add(NumMinibosses);
            serializer.Add(MinMinibossDifficulty);
            serializer.Add(MaxMinibossDifficulty);
        }

        /// <summary>
        /// Empty strings are left out, so on reload the field is absent and the DatabaseObject
        /// constructor's fallback argument applies. For example, an empty DisplayName reloads with
        /// "Random Henchman" passed as its fallback, and an empty GoalAwarded with
        /// "goal_defeatBoss".
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            obj.Set("Difficulty", Difficulty);
            if (!string.IsNullOrEmpty(DisplayName))
            {
                obj.Set("DisplayName", DisplayName);
            }
            if (!string.IsNullOrEmpty(Description))
            {
                obj.Set("Description", Description);
            }
            if (!string.IsNullOrEmpty(GoalAwarded))
            {
                obj.Set("GoalAwarded", GoalAwarded);
            }

            obj.Set("IsMainBoss", IsMainBoss);
            obj.Set("NumMinibosses", NumMinibosses);
            obj.Set("MinMinibossDifficulty", MinMinibossDifficulty);
            obj.Set("MaxMinibossDifficulty", MaxMinibossDifficulty);

            // An empty list writes no array at all.
            if (RequiredGoods.Count > 0)
            {
                DatabaseArray array = new DatabaseArray();
                obj.Set("Towers", array);

                foreach (string wodKey in RequiredGoods)
                {
                    array.Add(wodKey);
                }
            }

            if (Sayings.Count > 0)
            {
                DatabaseArray array = new DatabaseArray();
                obj.Set("Sayings", array);
                
                foreach (string saying in Sayings)
                {
                    if (string.IsNullOrEmpty(saying))
                    {
                        continue;
                    }

                    array.Add(saying);
                }
            }

            {
                // Loot is always written as a nested object, even when it holds nothing.
                DatabaseObject lootObj = new DatabaseObject();
                obj.Set("LootPackage", lootObj);
                Loot.SaveToDB(lootObj);
            }
        }

        /// <summary>
        /// Returns true after any edit, including loot edits reported by Loot.DoGUI, so the caller
        /// knows to save. It must run inside an IMGUI pass with the Begin/End calls kept paired.
        /// </summary>
        public bool DoGUI(WODescMgr woDescMgr)
        {
            bool dirty = false;
            GUILayout.BeginVertical("box");
            DisplayName = HelperFunctions.TextEditField("DisplayName", DisplayName ?? string.Empty, ref dirty);
            Description = HelperFunctions.TextEditArea("Description", Description ?? string.Empty, ref dirty);

            GUILayout.BeginVertical("box");
            GUILayout.Label("Loot on Boss");

            if (Loot.DoGUI(woDescMgr))
            {
                dirty = true;
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical("box");
            {
                GUILayout.Label("Sayings");
                // Clearing a saying's text removes it and ends the loop, since removal shifts the
                // later indices; the sayings after it are drawn again on the next call.
                for (int i = 0; i < Sayings.Count; ++i)
                {
                    string saying = Sayings[i];
                    string newSaying = GUILayout.TextArea(saying);
                    if (string.IsNullOrEmpty(newSaying))
                    {
                        Sayings.RemoveAt(i);
                        dirty = true;
                        break;
                    }
                    if (newSaying != saying)
                    {
                        Sayings[i] = newSaying;
                        dirty = true;
                    }
                }

                // A trailing empty area adds a new saying as soon as text is typed into it.
                string result = GUILayout.TextArea(string.Empty);
                if (!string.IsNullOrEmpty(result))
                {
                    Sayings.Add(result);
                    dirty = true;
                }
            }
            GUILayout.EndVertical();

            GUILayout.EndVertical();
            return dirty;
        }
    }
}
