/*
 * Keeps the short map descriptions for each mode, the required-map lists for each population
 * segment, the set of map levels and the level-to-difficulty table. The config constructor fills
 * these from the MAP elements, and those feed only the Live mode. The serializer constructor reads
 * back, field by field, the layout that Save writes. Lookups search one mode's list by key. The
 * required-map, pruning and level queries build on that lookup and on the segment dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class MapDescMgr
    {
        #region Properties

        /// <summary>
        /// Indexed by (int)MapDescMode and sized to the enum's name count, so every mode value must
        /// fall in 0..count-1. Both constructors give each slot a non-null list.
        /// </summary>
        public List<MapShortDesc>[] MapDescShortsByMode { get; private set; }
        /// <summary>
        /// Maps a segment name to the keys of maps that segment must play, kept in the order they
        /// were added. A segment with no entry requires nothing.
        /// </summary>
        public Dictionary<string, List<string>> RequiredMapKeysForLiveByPopSeg { get; private set; }
        public Dictionary<int, string> MapDifficulties { get; private set; }
        public int MaxLevel { get; private set; }
        public int MinLevel { get; private set; }
        public List<int> AvailableLevels { get; private set; }

        #endregion

        #region Constructors  

        // The config's XML form: a MAP element for each live map (Key, DisplayName, Level, and RequiredFor: the
        // population segments whose princes play it first); no maps are being edited or tested.
        public MapDescMgr(XmlNode mapsXml, int configSet)
        {
            MapDescShortsByMode = new List<MapShortDesc>[Enum.GetNames(typeof(MapDescMode)).Length];
            for (int i = 0; i < MapDescShortsByMode.Length; i++)
            {
                MapDescShortsByMode[i] = new List<MapShortDesc>();
            }
            RequiredMapKeysForLiveByPopSeg = new Dictionary<string, List<string>>();
            AvailableLevels = new List<int>();
            // Each key is the lowest level at which its label applies; GetDifficultyFromLevel
            // picks the largest key not above a level. The same table is the fallback for old
            // saves.
            MapDifficulties = new Dictionary<int, string> { { 0, "Intro" }, { 1, "Easy" }, { 8, "Medium" }, { 13, "Hard" }, { 20, "Expert" } };
            // A null node is replaced by an empty node list. That leaves every list empty and
            // MinLevel and MaxLevel at 0.
            foreach (XmlNode mapXml in mapsXml == null ? new XmlDocument().ChildNodes : mapsXml.SelectNodes("MAP"))
            {
                // The map as a new one is made (its players, boss and goals: the map games are made from), under the config's name and level.
                DatabaseObject obj = new DatabaseObject();
                // Writes a fresh MapShortDesc into obj first. The Set calls below then supply the
                // state, name, level and hint flag before obj is read back into the kept entry.
                new MapShortDesc(new MapDesc(HelperFunctions.GetStringValueInElement(mapXml, "Key", "Unknown", configSet), MapSize.Small, false, "default")).SaveToDB(obj);
                obj.Set("MapState", MapState.Live.ToString());
                obj.Set("DisplayName", HelperFunctions.GetStringValueInElement(mapXml, "DisplayName", "Unknown Display Name", configSet));
                obj.Set("Level", HelperFunctions.GetIntValueInElement(mapXml, "Level", 0, configSet));
                obj.Set("ShowHints", HelperFunctions.GetBoolValueInElement(mapXml, "ShowHints", false, configSet));
                // Its players are those of the map the editor makes by default, as worlds are made from it.
                DatabaseArray playerCreationTypes = new DatabaseArray();
                // Reads Key back from obj, so this relies on SaveToDB above having stored it.
                foreach (MapShortDesc.PlayerCreationType type in new MapShortDesc(new MapDesc(obj.GetString("Key"), MapSize.Small, false, "default")).PlayerCreationTypes)
                {
                    playerCreationTypes.Add(type.ToString());
                }
                obj.Set("PlayerCreationTypes", playerCreationTypes);
                // Built from obj, so the kept entry carries the config's values rather than those
                // of the throwaway descriptions made above.
                MapShortDesc map = new MapShortDesc(obj);
                MapDescShortsByMode[(int) MapDescMode.Live].Add(map);
                // Empty pieces are dropped but spaces are kept: "a,,b" gives a and b, while "a, b"
                // gives a and " b". A missing element yields no segment.
                foreach (string popSeg in HelperFunctions.GetStringValueInElement(mapXml, "RequiredFor", string.Empty, configSet).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!RequiredMapKeysForLiveByPopSeg.ContainsKey(popSeg))
                    {
                        RequiredMapKeysForLiveByPopSeg[popSeg] = new List<string>();
                    }
                    RequiredMapKeysForLiveByPopSeg[popSeg].Add(map.Key);
                }
                // Levels are kept distinct here and sorted after the loop. For example, levels 5,
                // 1, 5, 3 give [1, 3, 5], so MinLevel is 1 and MaxLevel is 5.
                if (!AvailableLevels.Contains(map.Level))
                {
                    AvailableLevels.Add(map.Level);
                }
            }
            AvailableLevels.Sort();
            MinLevel = AvailableLevels.Count == 0 ? 0 : AvailableLevels[0];
            MaxLevel = AvailableLevels.Count == 0 ? 0 : AvailableLevels[AvailableLevels.Count - 1];
        }

        /// <summary>
        /// Reads exactly what Save writes, in the same order. A change to either one must be
        /// matched in the other, or every later field is misread.
        /// </summary>
        public MapDescMgr(Serializer serializer)     
        {
            MapDescShortsByMode = new List<MapShortDesc>[Enum.GetNames(typeof(MapDescMode)).Length];
            for (int i = 0; i < Enum.GetNames(typeof(MapDescMode)).Length; i++)
            {
                // Saves older than MapToJSVar carry full MapDesc records ahead of each mode's
                // short list. They are parsed only to move the stream past them, then dropped.
                if (serializer.SaveVersion < SaveVersion.MapToJSVar)
                {
                    int count = serializer.GetInt();
                    for (int j = 0; j < count; j++)
                    {
                        MapDesc mapDesc = new MapDesc(serializer);
                    }
                }
                int length = serializer.GetInt();
                MapDescShortsByMode[i] = new List<MapShortDesc>(length);
                for (int j = 0; j < length; j++)
                {
                    MapDescShortsByMode[i].Add(new MapShortDesc(serializer));
                }
            }
            
            int count4 = serializer.GetInt();
            RequiredMapKeysForLiveByPopSeg = new Dictionary<string, List<string>>();
            for (int i = 0; i < count4; i++)
            {
                string popSeg = serializer.GetString();
                // A segment that appears twice in the stream keeps only its last list.
                RequiredMapKeysForLiveByPopSeg[popSeg] = new List<string>();
                int count5 = serializer.GetInt();
                for (int j = 0; j < count5; j++)
                {
                    string mapKey = serializer.GetString();
                    RequiredMapKeysForLiveByPopSeg[popSeg].Add(mapKey);
                }
            }
            
            // MaxLevel comes before MinLevel in the stream, matching Save.
            MaxLevel = serializer.GetInt();
            MinLevel = serializer.GetInt();
            int levelCount = serializer.GetInt();
            AvailableLevels = new List<int>(levelCount);
            for (int i = 0; i < levelCount; i++) AvailableLevels.Add(serializer.GetInt());

            // Save always writes the table, so only data older than MapDescriptions2 lacks it.
            // That data gets the same defaults as the config constructor.
            if (serializer.SaveVersion < SaveVersion.MapDescriptions2)
            {
                MapDifficulties = new Dictionary<int, string>();
                MapDifficulties.Add(0, "Intro");
                MapDifficulties.Add(1, "Easy");
                MapDifficulties.Add(8, "Medium");
                MapDifficulties.Add(13, "Hard");
                MapDifficulties.Add(20, "Expert");
            }
            else
            {
                int mapDifficultyCount = serializer.GetInt();
                MapDifficulties = new Dictionary<int, string>(mapDifficultyCount);
                for (int i = 0; i < mapDifficultyCount; i++)
                {
                    int level = serializer.GetInt();
                    string difficulty = serializer.GetString();
                    MapDifficulties.Add(level, difficulty);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Linear search of one mode's list that returns the first entry whose Key equals key, or
        /// null when none does. The lookups below use that null to skip unknown keys.
        /// </summary>
        public MapShortDesc LookupMapDescShort(string key, MapDescMode mode)
        {
            List<MapShortDesc> mapDescsShort = MapDescShortsByMode[(int) mode];
        	Assert.Test(mapDescsShort != null, "mapDescsShort != null");
            return mapDescsShort.Find(delegate(MapShortDesc desc)
            {
				Assert.Test(desc != null, "desc != null");
				return desc.Key == key;
            });
        }

        /// <summary>
        /// For each mode, writes a count and then each entry; then the segment map, MaxLevel,
        /// MinLevel, the levels and the difficulty pairs. saveType is passed only to the map
        /// entries, and no save version is written here.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            for (int i = 0; i < Enum.GetNames(typeof(MapDescMode)).Length; i++)
            {
                serializer.Add(MapDescShortsByMode[i].Count);
                foreach (MapShortDesc mapDescShort in MapDescShortsByMode[i])
                {
                    mapDescShort.Save(serializer, saveType);
                }
            }
            serializer.Add(RequiredMapKeysForLiveByPopSeg.Count);
            foreach (KeyValuePair<string, List<string>> pair in RequiredMapKeysForLiveByPopSeg)
            {
                serializer.Add(pair.Key);
                serializer.Add(pair.Value.Count);
                foreach (string mapKey in pair.Value)
                {
                    serializer.Add(mapKey);
                }
            }
            serializer.Add(MaxLevel);
            serializer.Add(MinLevel);
            serializer.Add(AvailableLevels.Count);
            foreach (int level in AvailableLevels) serializer.Add(level);

            serializer.Add(MapDifficulties.Count);
            foreach (KeyValuePair<int, string> pair in MapDifficulties)
            {
                serializer.Add(pair.Key);
                serializer.Add(pair.Value);
            }
        }

        /// <summary>
        /// A null or empty popSeg means any segment. The method then recurses with each stored
        /// segment and returns true on the first one that lists mapKey.
        /// </summary>
        public bool IsRequiredMap(string popSeg, string mapKey)
        {
            if (string.IsNullOrEmpty(popSeg))
            {
                foreach (string otherPopSeg in RequiredMapKeysForLiveByPopSeg.Keys)
                {
                    if (IsRequiredMap(otherPopSeg, mapKey))
                    {
                        return true;
                    }
                }
                return false;
            }
            if (!RequiredMapKeysForLiveByPopSeg.ContainsKey(popSeg))
            {
                return false;
            }
            return RequiredMapKeysForLiveByPopSeg[popSeg].Contains(mapKey);
        }

        /// <summary>
        /// Returns true when popSeg lists a map the prince still has to play. A listed map is
        /// passed over if the prince has stars on it, if it is the current map, if it is missing
        /// from the Live list, or if the prince's level is above its level. For example, a level-5
        /// prince with no stars on a required level-3 map skips it, while a required level-5 map
        /// returns true. popSeg must not be null, since Dictionary.ContainsKey throws on a null
        /// key.
        /// </summary>
        public bool HasRequiredMap(Config config, PrinceDescription princeDesc, string popSeg, string currMapKey)
        {
            if (!RequiredMapKeysForLiveByPopSeg.ContainsKey(popSeg))
            {
                return false;
            }
            foreach (string mapKey in RequiredMapKeysForLiveByPopSeg[popSeg])
            {
                if (princeDesc.StarsEarnedForMap(mapKey) > 0)
                {
                    continue;
                }
                else if (mapKey == currMapKey)
                {
                    continue;
                }
                MapShortDesc mapDescShort = LookupMapDescShort(mapKey, MapDescMode.Live);
                if (mapDescShort == null)
                {
                    continue;
                }
                if (princeDesc.GetLevel(config) > mapDescShort.Level)
                {
                    //Player has already beaten a map that requires this one
                    continue;
                }
                return true;
            }
            return false;   //Even though there may be required maps, player has beaten them.
        }

        /// <summary>
        /// Finds the largest key not above level. With the default table, level 10 qualifies keys
        /// 0, 1 and 8 and gives "Medium", while level 25 gives "Expert". A level below every key
        /// leaves bestKey at -1, which is not in the table, so the assert check fails and the
        /// lookup cannot succeed.
        /// </summary>
        public string GetDifficultyFromLevel(int level)
        {
            Assert.Test(MapDifficulties != null, "MapDifficulties != null");
            int bestKey = -1;
            foreach (KeyValuePair<int, string> pair in MapDifficulties)
            {
                if (pair.Key > level)
                {
                    continue;
                }
                if (pair.Key < bestKey)
                {
                    continue;
                }
                bestKey = pair.Key;
            }
            Assert.Test(MapDifficulties.ContainsKey(bestKey), "No difficulty for level " + level);
            return MapDifficulties[bestKey];
        }

        /// <summary>
        /// Returns, in list order, the keys of Live-list maps that sit at exactly this level, are
        /// allowed in popSeg and have a MapState of Live.
        /// </summary>
        public List<string> GetAllMapsForLevel(int level, string popSeg)
        {
            List<string> retVal = new List<string>();
            foreach (MapShortDesc msd in MapDescShortsByMode[(int) MapDescMode.Live]) //only do live ones!
            {
                if (msd.Level != level)
                {
                    continue;
                }
                if (!msd.IsAllowedInPopSeg(popSeg))
                {
                    continue;
                }
                if (msd.MapState != MapState.Live)
                {
                    continue;
                }
                retVal.Add(msd.Key);
            }
            return retVal;
        }

        /// <summary>
        /// Resolves popSeg's required keys against the Live list in their stored order, dropping
        /// any key with no Live entry. An unknown segment gives an empty list.
        /// </summary>
        public List<MapShortDesc> GetAllRequiredMaps(string popSeg)
        {
            List<MapShortDesc> retVal = new List<MapShortDesc>();
            if (!RequiredMapKeysForLiveByPopSeg.ContainsKey(popSeg))
            {
                return retVal;
            }
            foreach (string mapKey in RequiredMapKeysForLiveByPopSeg[popSeg])
            {
                MapShortDesc mapShortDesc = LookupMapDescShort(mapKey, MapDescMode.Live);
                if (mapShortDesc == null)
                {
                    continue;
                }
                retVal.Add(mapShortDesc);
            }
            return retVal;
        }

        /// <summary>
        /// Keeps the input order and drops keys that are not found in the given mode or not allowed
        /// in popSeg. The list is pre-sized to the input length, the most it can hold.
        /// </summary>
        public string[] PruneMapKeysByPopSeg(string[] keys, string popSeg, MapDescMode mode)
        {
            List<string> retVal = new List<string>(keys.Length);
            foreach (string key in keys)
            {
                MapShortDesc mapDescShort = LookupMapDescShort(key, mode);
                if (mapDescShort == null)
                {
                    continue;
                }
                if (!mapDescShort.IsAllowedInPopSeg(popSeg))
                {
                    continue;
                }
                retVal.Add(key);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Applies the same filter as PruneMapKeysByPopSeg, keyed on each game's map key. It
        /// returns the game descriptions themselves, not the looked-up map entries.
        /// </summary>
        public GameDescription[] PruneGameDescsByPopSeg(GameDescription[] gameDescs, string popSeg, MapDescMode mode)
        {
            List<GameDescription> retVal = new List<GameDescription>(gameDescs.Length);
            foreach (GameDescription gameDesc in gameDescs)
            {
                MapShortDesc mapDescShort = LookupMapDescShort(gameDesc.MapShortDesc.Key, mode);
                if (mapDescShort == null)
                {
                    continue;
                }
                if (!mapDescShort.IsAllowedInPopSeg(popSeg))
                {
                    continue;
                }
                retVal.Add(gameDesc);
            }
            return retVal.ToArray();
        }
        #endregion
    }
}
