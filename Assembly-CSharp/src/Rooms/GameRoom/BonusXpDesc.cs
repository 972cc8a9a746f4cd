/*
 * Keeps two tables that map a count to a bonus XP amount, one keyed by the number of players
 * credited with a win and one by the number of minibosses defeated. It moves them between XML
 * config, PlayerIO database objects, the Serializer stream and an IMGUI editor. Every loader fills
 * the tables through the indexer, so a repeated count keeps the last XP read. Each writer emits
 * entries in dictionary enumeration order, which the readers do not rely on. The Serializer
 * constructor and Save must keep the same field order: the win table first, then the miniboss
 * table, each as a count followed by key and XP pairs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Holds data about how much xp to give from player contributions
    /// </summary>
    public class BonusXpDesc
    {
        /// <summary>
        /// Editor scroll position, kept between DoGUI calls so the view does not jump back to the
        /// top each frame; neither Save nor SaveToDB writes it.
        /// </summary>
        private Vector2 _winContributionScrollPos = Vector2.zero;

        /// <summary>
        /// Readonly only fixes the reference; loaders and DoGUI still add, change and remove
        /// entries in place.
        /// </summary>
        public readonly Dictionary<int, int> WinContributionLookup;
        public readonly Dictionary<int, int> MiniBossLookup; // maps num minibosses defeated directly to bonus XP

        /// <summary>
        /// Empty tables; DoGUI can fill them starting from the blank rows 0 and 1.
        /// </summary>
        public BonusXpDesc()
        {
            WinContributionLookup = new Dictionary<int, int>();
            MiniBossLookup = new Dictionary<int, int>();
        }

        /// <summary>
        /// Reads each WinContribution/Lookup and MiniBosses/Lookup element, taking its Num and XP
        /// children with 0 passed as the fallback value; configSet is handed through to the helper
        /// for each read.
        /// </summary>
        public BonusXpDesc(XmlNode xml, int configSet)
        {
            WinContributionLookup = new Dictionary<int, int>();
            MiniBossLookup = new Dictionary<int, int>();
            // A null node yields empty tables instead of an exception.
            if (xml == null)
            {
                return;
            }

            XmlNodeList list = xml.SelectNodes("WinContribution/Lookup");
            if (list != null)
            {
                foreach (XmlNode node in list)
                {
                    int num = HelperFunctions.GetIntValueInElement(node, "Num", 0, configSet);
                    int xp = HelperFunctions.GetIntValueInElement(node, "XP", 0, configSet);
                    WinContributionLookup[num] = xp;
                }
            }
            
            list = xml.SelectNodes("MiniBosses/Lookup");
            if (list != null)
            {
                foreach (XmlNode node in list)
                {
                    int num = HelperFunctions.GetIntValueInElement(node, "Num", 0, configSet);
                    int xp = HelperFunctions.GetIntValueInElement(node, "XP", 0, configSet);
                    MiniBossLookup[num] = xp;
                }
            }            
        }

        /// <summary>
        /// Mirrors SaveToDB: arrays named WinContribution and MiniBosses whose objects carry Num
        /// and XP fields. A missing array leaves that table empty.
        /// </summary>
        public BonusXpDesc(DatabaseObject obj)
        {
            WinContributionLookup = new Dictionary<int, int>();
            MiniBossLookup = new Dictionary<int, int>();
            if (obj == null)
            {
                return;
            }

            DatabaseArray winContributionArray = obj.GetArray("WinContribution");
            if (winContributionArray != null)
            {
                for (int i = 0; i < winContributionArray.Count; i++)
                {
                    DatabaseObject winContributionObj = winContributionArray.GetObject(i);
                    int num = HelperFunctions.GetIntValueInObj(winContributionObj, "Num", 0);
                    int xp = HelperFunctions.GetIntValueInObj(winContributionObj, "XP", 0);
                    WinContributionLookup[num] = xp;
                }
            }

            DatabaseArray miniBossArray = obj.GetArray("MiniBosses");
            if (miniBossArray != null)
            {
                for (int i = 0; i < miniBossArray.Count; i++)
                {
                    DatabaseObject winContributionObj = miniBossArray.GetObject(i);
                    int num = HelperFunctions.GetIntValueInObj(winContributionObj, "Num", 0);
                    int xp = HelperFunctions.GetIntValueInObj(winContributionObj, "XP", 0);
                    MiniBossLookup[num] = xp;
                }
            }
        }

        /// <summary>
        /// No null check here: the stream must hold both tables exactly as Save writes them, and a
        /// count of 0 gives an empty table.
        /// </summary>
        public BonusXpDesc(Serializer serializer)
        {
            WinContributionLookup = new Dictionary<int, int>();
            int count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                int num = serializer.GetInt();
                int xp = serializer.GetInt();
                WinContributionLookup[num] = xp;
            }

            MiniBossLookup = new Dictionary<int, int>();
            count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                int num = serializer.GetInt();
                int xp = serializer.GetInt();
                MiniBossLookup[num] = xp;
            }
        }

        /// <summary>
        /// Produces the layout the DatabaseObject constructor reads, storing each table as a new
        /// array of Num/XP objects under its field name.
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            DatabaseArray winContributionArray = new DatabaseArray();
            obj.Set("WinContribution", winContributionArray);
            foreach (var kv in WinContributionLookup)
            {
                DatabaseObject contributionObj = new DatabaseObject();
                contributionObj.Set("Num", kv.Key);
                contributionObj.Set("XP", kv.Value);
                winContributionArray.Add(contributionObj);
            }

            DatabaseArray minibossDefeatedArray = new DatabaseArray();
            obj.Set("MiniBosses", minibossDefeatedArray);
            foreach (var kv in MiniBossLookup)
            {
                DatabaseObject contributionObj = new DatabaseObject();
                contributionObj.Set("Num", kv.Key);
                contributionObj.Set("XP", kv.Value);
                minibossDefeatedArray.Add(contributionObj);
            }
        }

        /// <summary>
        /// Each count goes first so the reader knows how many key/XP pairs to take before moving to
        /// the next table.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(WinContributionLookup.Count);
            foreach (var kv in WinContributionLookup)
            {
                serializer.Add(kv.Key);
                serializer.Add(kv.Value);
            }

            serializer.Add(MiniBossLookup.Count);
            foreach (var kv in MiniBossLookup)
            {
                serializer.Add(kv.Key);
                serializer.Add(kv.Value);
            }
        }

        /// <summary>
        /// Draws both tables as editable rows and returns true when an XP value was added or
        /// changed, so the caller knows to save. It must run inside an IMGUI pass, and the
        /// Begin/End calls below have to stay paired.
        /// </summary>
        public bool DoGUI(Game game)
        {
            bool dirty = false;
            GUILayout.BeginVertical("box");

            _winContributionScrollPos = GUILayout.BeginScrollView(_winContributionScrollPos);
            GUILayout.BeginVertical("box");
            GUILayout.Label("NumPlayersContributedToWin");
            
            {
                // Rows run from 0 to the largest key plus one, leaving one blank row past the end
                // for the next count. Example: keys {0, 1, 3} give maxNum 3 and rows 0 to 4, where
                // rows 2 and 4 show empty fields. Negative keys are never drawn because maxNum
                // starts at 0, and an empty table shows rows 0 and 1.
                int maxNum = 0;
                foreach (var kv in WinContributionLookup)
                {
                    if (kv.Key > maxNum)
                    {
                        maxNum = kv.Key;
                    }
                }

                for (int i = 0; i < maxNum + 2; i++)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(i.ToString(), GUILayout.Width(32));
                    GUILayout.Space(10);
                    GUILayout.Label("XP:", GUILayout.Width(32));

                    // A row with no entry shows an empty field every frame; typing a number stores
                    // it at once, and from the next frame the row takes the else branch.
                    if (!WinContributionLookup.ContainsKey(i))
                    {
                        int result;
                        if (int.TryParse(GUILayout.TextField(string.Empty, GUILayout.Width(64)), out result))
                        {
                            WinContributionLookup[i] = result;
                            dirty = true;
                        }
                    }
                    else
                    {
                        int result;
                        if (int.TryParse(GUILayout.TextField(WinContributionLookup[i].ToString(), GUILayout.Width(64)), out result))
                        {
                            if (result != WinContributionLookup[i])
                            {
                                WinContributionLookup[i] = result;
                                dirty = true;
                            }
                        }
                        else
                        {
                            // Clearing the field, or typing text that int.TryParse rejects,
                            // deletes the entry for this count.
                            WinContributionLookup.Remove(i);
                        }
                    }
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical("box");
            GUILayout.Label("NumMiniBossesDefeated");
            {
                // Same row scheme as the win table: 0 up to the largest key plus one.
                int maxNum = 0;
                foreach (var kv in MiniBossLookup)
                {
                    if (kv.Key > maxNum)
                    {
                        maxNum = kv.Key;
                    }
                }

                for (int i = 0; i < maxNum + 2; i++)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(i.ToString(), GUILayout.Width(32));
                    GUILayout.Space(10);
                    GUILayout.Label("XP:", GUILayout.Width(32));

                    if (!MiniBossLookup.ContainsKey(i))
                    {
                        int result;
                        if (int.TryParse(GUILayout.TextField(string.Empty, GUILayout.Width(64)), out result))
                        {
                            MiniBossLookup[i] = result;
                            dirty = true;
                        }
                    }
                    else
                    {
                        int result;
                        if (int.TryParse(GUILayout.TextField(MiniBossLookup[i].ToString(), GUILayout.Width(64)), out result))
                        {
                            if (result != MiniBossLookup[i])
                            {
                                MiniBossLookup[i] = result;
                                dirty = true;
                            }
                        }
                        else
                        {
                            MiniBossLookup.Remove(i);
                        }
                    }
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndVertical();

            // One scroll view wraps both tables and closes only after the second box.
            GUILayout.EndScrollView();

            GUILayout.EndVertical();
            return dirty;
        }        
    }
}
