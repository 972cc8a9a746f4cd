/*
 * Describes one boss placed on a map: its key, a location tag, a time override, a list of
 * mini-boss entries and the boss's own BossDesc. It is built empty, read from a Serializer, or
 * loaded from two PlayerIO DatabaseObjects (one for placement, one for the boss body), and saved
 * back in either form. Older data held a scaled X/Y position rather than a tag, and both load
 * paths turn that into a tag through MapTagManager.ConvertLegacyScaledLocToTag. DoGUI draws an
 * IMGUI editor that changes the description in place and reports whether anything changed.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class MapBossDesc
    {
        /// <summary>
        /// The list reference is fixed, but DoGUI adds and removes entries in it.
        /// </summary>
        public readonly List<MapMiniBossDesc> MiniBossDescs;

        /// <summary>
        /// Starts with a zero time override, no mini-bosses and a default BossDesc.
        /// </summary>
        public MapBossDesc(string key, string locationTag)
        {
            Key = key;
            LocationTag = locationTag;
            TimeOverride = 0;
            MiniBossDescs = new List<MapMiniBossDesc>();
            BossDesc = new BossDesc();
        }

        /// <summary>
        /// Read order must match Save: key, location, time override, mini-boss count and entries,
        /// then the boss body.
        /// </summary>
        public MapBossDesc(Serializer serializer)
        {
            Key = serializer.GetString();
            // From version 131 the location is a tag string; earlier streams hold two ints that
            // are converted to a tag here.
            if ((int)serializer.SaveVersion >= 131)
            {
                LocationTag = serializer.GetString();
            }
            else
            {
                int scaledX = serializer.GetInt();
                int scaledY = serializer.GetInt();
                LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(scaledX, scaledY);
            }
            TimeOverride = serializer.GetInt();
            MiniBossDescs = new List<MapMiniBossDesc>();
            int sizeMiniBossList = serializer.GetInt();
            for (int i = 0; i < sizeMiniBossList; i++)
            {
                var desc = new MapMiniBossDesc(serializer);
                MiniBossDescs.Add(desc);
            }
            BossDesc = new BossDesc(serializer);
        }

        /// <summary>
        /// defBossKey is used when obj has no BossKey; bossObj supplies the boss body separately.
        /// </summary>
        public MapBossDesc(DatabaseObject obj, DatabaseObject bossObj, string defBossKey)
        {
            Key = HelperFunctions.GetStringValueInObj(obj, "BossKey", defBossKey);
            if (obj.Contains("LocationTag"))
            {
                LocationTag = obj.GetString("LocationTag");
            }
            else
            {
                // With no LocationTag, the legacy Pos object is converted, with missing X or Y
                // read as 0; with neither present the tag is empty.
                DatabaseObject pos = obj.GetObject("Pos");
                if (pos != null)
                {
                    int scaledX = HelperFunctions.GetIntValueInObj(pos, "X", 0);
                    int scaledY = HelperFunctions.GetIntValueInObj(pos, "Y", 0);
                    LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(scaledX, scaledY);
                }
                else
                {
                    LocationTag = string.Empty;
                }
            }
            TimeOverride = HelperFunctions.GetIntValueInObj(obj, "TimeOverride", 0);
            MiniBossDescs = new List<MapMiniBossDesc>();
            DatabaseArray miniBosses = obj.GetArray("MiniBosses");
            if (miniBosses != null)
            {
                for (int i = 0; i < miniBosses.Count; i++)
                {
                    var desc = new MapMiniBossDesc(miniBosses.GetObject(i));
                    // Entries whose Num is zero or less are dropped on load, so they are also not
                    // written back by a later SaveToDB.
                    if (desc.Num > 0)
                        MiniBossDescs.Add(desc);
                }
            }
            BossDesc = new BossDesc(bossObj);
        }

        public string Key { get; private set; }
        public string LocationTag { get; private set; }
        public int TimeOverride { get; private set; }
        public BossDesc BossDesc { get; private set; }

        /// <summary>
        /// saveType is passed only to BossDesc; the placement fields are written the same way for
        /// every save type.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(Key);
            serializer.Add(LocationTag);
            serializer.Add(TimeOverride);
            serializer.Add(MiniBossDescs.Count);
            foreach (var desc in MiniBossDescs)
            {
                desc.Save(serializer);
            }
            BossDesc.Save(serializer, saveType);
        }

        public void SaveToDB(DatabaseObject obj, DatabaseObject bossObj)
        {
            obj.Set("BossKey", Key);
            obj.Set("LocationTag", LocationTag ?? string.Empty);
            obj.Set("TimeOverride", TimeOverride);
            // The MiniBosses array is written only when there are entries; the loader treats a
            // missing array as an empty list.
            if (MiniBossDescs.Count > 0)
            {
                var miniBossesArr = new DatabaseArray();
                obj.Set("MiniBosses", miniBossesArr);
                foreach (MapMiniBossDesc desc in MiniBossDescs)
                {
                    var miniBossObj = new DatabaseObject();
                    miniBossesArr.Add(miniBossObj);
                    desc.SaveToDB(miniBossObj);
                }
            }
            BossDesc.SaveToDB(bossObj);
        }

        /// <summary>
        /// Returns true when the boss body, the location tag or a mini-boss's own fields report a
        /// change.
        /// </summary>
        public bool DoGUI(WODescMgr woDescMgr, MapTagManager mapTagManager, GUIDataHelper guiDataHelper, int bossIndex)
        {
            bool ret = false;
            GUILayout.BeginVertical("box");
            {
                if (BossDesc.DoGUI(woDescMgr))
                    ret = true;
                string tag = LocationTag;
                // The control id includes bossIndex, so each boss's location picker keeps its own
                // state.
                if (mapTagManager.DoSelectionGUI(guiDataHelper, "BossDesc_" + bossIndex, ref tag))
                {
                    LocationTag = tag;
                    ret = true;
                }

                GUILayout.Label("MiniBosses");
                // The scroll position is kept in guiDataHelper per list, so it survives from frame
                // to frame.
                GUIDataHelper.GUIScrollData scrollData = guiDataHelper.GetScrollData(MiniBossDescs);
                scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                {
                    int index = 0;
                    foreach (MapMiniBossDesc desc in MiniBossDescs)
                    {
                        GUILayout.BeginHorizontal();
                        {
                            GUILayout.BeginVertical("box");
                            if (desc.DoGUI(mapTagManager, guiDataHelper, index))
                                ret = true;
                            GUILayout.EndVertical();
                            // Removing changes the list being enumerated, so the loop must end
                            // before the enumerator moves on, which would throw
                            // InvalidOperationException.
                            if (GUILayout.Button("Remove"))
                            {
                                MiniBossDescs.Remove(desc);
                                GUILayout.EndHorizontal(); // just to keep our GUI balanced up, even though we're going to leave this GUI iteration
                                break;
                            }
                        }
                        GUILayout.EndHorizontal();
                        ++index;
                    }
                    // The new default entry appears on the next GUI pass.
                    if (GUILayout.Button("Add MiniBoss Description"))
                        MiniBossDescs.Add(new MapMiniBossDesc());
                }
                GUILayout.EndScrollView();
            }
            GUILayout.EndVertical();
            return ret;
        }
    }
}
