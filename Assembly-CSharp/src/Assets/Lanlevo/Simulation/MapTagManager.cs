/*
 * Maps string tags to world positions so that map data can name locations instead of storing
 * coordinates. StandardMapTags holds nine fixed start-location tags plus a special local-player
 * tag. MapTagManager fills its dictionary from a MapDesc through SetupStandardTags, from a
 * database record or from a save stream, and writes it back with SaveToDB or Save. GetLocFromTag
 * resolves a tag, returning the local player's base for the local tag when a game is running and
 * (0, 0) for unknown tags. DoSelectionGUI is a dropdown for picking or adding a tag, and
 * ConvertLegacyScaledLocToTag turns old grid coordinates into standard tags.
 */
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Tag names are stored in player descs, saves and database records, so changing a value breaks
    /// lookups of existing data.
    /// </summary>
    public static class StandardMapTags
    {
        public const string StandardStartLoc0 = "std_start_loc_0";
        public const string StandardStartLoc1 = "std_start_loc_1";
        public const string StandardStartLoc2 = "std_start_loc_2";
        public const string StandardStartLoc3 = "std_start_loc_3";
        public const string StandardStartLoc4 = "std_start_loc_4";
        public const string StandardStartLoc5 = "std_start_loc_5";
        public const string StandardStartLoc6 = "std_start_loc_6";
        public const string StandardStartLoc7 = "std_start_loc_7";
        public const string StandardStartLoc8 = "std_start_loc_8";
        /// <summary>
        /// When a game instance with a local player exists, this tag resolves to that player's base
        /// location; otherwise its stored (0, 0) entry is used. See GetLocFromTag.
        /// </summary>
        public const string StandardStartLocLocal = "std_start_loc_local";

        /// <summary>
        /// Indices 0 to 8 map to the matching tag. Any other index, negative or 9 and up, falls
        /// back to std_start_loc_0.
        /// </summary>
        public static string GetStandardStartLocByIndex(int index)
        {
            switch (index)
            {
                case 0: return StandardStartLoc0;
                case 1: return StandardStartLoc1;
                case 2: return StandardStartLoc2;
                case 3: return StandardStartLoc3;
                case 4: return StandardStartLoc4;
                case 5: return StandardStartLoc5;
                case 6: return StandardStartLoc6;
                case 7: return StandardStartLoc7;
                case 8: return StandardStartLoc8;
                default:
                    return StandardStartLoc0;

            }
        }
    }

    public class MapTagManager
    {
        /// <summary>
        /// Keys use default string equality, so tags are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, WorldLoc> _taggedLocs;

        public MapTagManager(MapDesc mapDesc)
        {
            _taggedLocs = new Dictionary<string, WorldLoc>();
            // Standard tags are added first so that the player and boss tags added afterwards can
            // resolve standard tag names.
            SetupStandardTags(mapDesc);
        }

        public MapTagManager(DatabaseObject obj)
        {
            _taggedLocs = new Dictionary<string, WorldLoc>();
            // A null record, or one without a Tags array, gives an empty manager with no standard
            // tags.
            if (obj == null || !obj.Contains("Tags"))
                return; 

            var tagsArray = obj.GetArray("Tags");
            Assert.Test(tagsArray != null, "array != null");
            for (int i = 0, cnt = tagsArray.Count; i < cnt; ++i)
            {
                var tagObj = tagsArray.GetObject(i);
                Assert.Test(tagObj != null, "tagObj != null");

                var tag = tagObj.GetString("Tag");
                var x = tagObj.GetFloat("X");
                var y = tagObj.GetFloat("Y");

                // Dictionary.Add throws on a repeated tag, whereas the save-stream constructor
                // lets a later duplicate overwrite an earlier one.
                _taggedLocs.Add(tag, new WorldLoc(x, y));
            }
        }

        public MapTagManager(Serializer serializer)
        {
            _taggedLocs = new Dictionary<string, WorldLoc>();
            // Streams older than AddedTagManager hold no tag data, so nothing is read and the
            // manager stays empty.
            if (serializer.SaveVersion < SaveVersion.AddedTagManager)
                return;

            // now read in that many tags that we save
            var count = serializer.GetInt();
            for (int i = 0; i < count; ++i)
            {
                var tag = serializer.GetString();
                var x = serializer.GetFloat();
                var y = serializer.GetFloat();

                _taggedLocs[tag] = new WorldLoc(x, y);
            }
        }

        public void AddTaggedLoc(string tag, WorldLoc loc)
        {
            // Adding an existing tag again replaces its location.
            Assert.Test(!string.IsNullOrEmpty(tag), "!string.IsNullOrEmpty(tag)");
            Assert.Test(loc != null, "loc != null");
            _taggedLocs[tag] = loc;
        }

        public void RemoveTaggedLoc(string tag)
        {
            // Unknown tags are ignored.
            if (_taggedLocs.ContainsKey(tag))
            {
                _taggedLocs.Remove(tag);
            }
        }

        public string AddAutoTaggedLoc(WorldLoc loc)
        {
            Assert.Test(loc != null, "loc != null");
            // The tag is built from the coordinates formatted with the current culture, so (12.5,
            // 3) gives Loc_12.5_3. The same coordinates always produce the same tag, so adding
            // them again overwrites the entry instead of duplicating it.
            var tag = string.Format("Loc_{0}_{1}", loc.X, loc.Y);
            AddTaggedLoc(tag, loc);
            return tag;
        }

        /// <summary>
        /// There are three outcomes. The local tag, with a running game and a local player, gives
        /// that player's base location computed now. A known tag gives its stored location. A null
        /// or unknown tag gives a new (0, 0).
        /// </summary>
        public WorldLoc GetLocFromTag(string tag)
        {
            // Handle the special case
            if (tag == StandardMapTags.StandardStartLocLocal &&
                Globals.GameInstance != null &&
                Globals.GameInstance.LocalPlayer != null)
            {
                return Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game);
            }
            else if (tag != null)
            {
                if (_taggedLocs.ContainsKey(tag))
                {
                    return _taggedLocs[tag];
                }
            }

            return new WorldLoc(0, 0);
        }

        /// <summary>
        /// Each tag becomes an object with Tag, X and Y fields, which is the shape the database
        /// constructor reads.
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            Assert.Test(obj != null, "obj != null");
            var tagArray = new DatabaseArray();
            obj.Set("Tags", tagArray);
            foreach (var tag in _taggedLocs)
            {
                var tagObj = new DatabaseObject();
                tagArray.Add(tagObj);
                tagObj.Set("Tag", tag.Key);
                tagObj.Set("X", tag.Value.X);
                tagObj.Set("Y", tag.Value.Y);
            }
        }

        /// <summary>
        /// Writes a count, then tag, X and Y for each entry, in the order the Serializer
        /// constructor reads them.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(_taggedLocs.Count);
            foreach (var tagLoc in _taggedLocs)
            {
                serializer.Add(tagLoc.Key);
                serializer.Add(tagLoc.Value.X);
                serializer.Add(tagLoc.Value.Y);
            }
        }

        public void SetupStandardTags(MapDesc mapDesc)
        {
            // Positions are sixths of the world size. With a worldSize of 600, std_start_loc_0
            // sits at (300, 200) and std_start_loc_3 at (400, 0). The multipliers are the same
            // grid pairs that ConvertLegacyScaledLocToTag recognises.
            int worldSize = World.GetWorldSizeFromMapSize(mapDesc.MapSize);

            // set up the 'standard start locations'
            AddTaggedLoc(StandardMapTags.StandardStartLoc0, new WorldLoc(3 * worldSize / 6f, 2 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc1, new WorldLoc(1 * worldSize / 6f, 1 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc2, new WorldLoc(2 * worldSize / 6f, 0 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc3, new WorldLoc(4 * worldSize / 6f, 0 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc4, new WorldLoc(5 * worldSize / 6f, 1 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc5, new WorldLoc(5 * worldSize / 6f, 3 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc6, new WorldLoc(4 * worldSize / 6f, 4 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc7, new WorldLoc(2 * worldSize / 6f, 4 * worldSize / 6f));
            AddTaggedLoc(StandardMapTags.StandardStartLoc8, new WorldLoc(1 * worldSize / 6f, 3 * worldSize / 6f));
            // This stored (0, 0) is used only when GetLocFromTag cannot reach a local player.
            AddTaggedLoc(StandardMapTags.StandardStartLocLocal, new WorldLoc(0, 0));

            // add a tag for every human player location
            if (mapDesc.MapPlayerDescs != null)
            {
                int index = 0;
                foreach(var playerDesc in mapDesc.MapPlayerDescs)
                {
                    // Player and boss tags are snapshots: each is resolved now through
                    // GetLocFromTag. An unknown or empty LocationTag therefore stores (0, 0), and
                    // later changes to a desc's tag do not move the stored location.
                    WorldLoc loc = GetLocFromTag(playerDesc.LocationTag);
                    // Tags are numbered by position in MapPlayerDescs, inactive slots included, so
                    // Player_1 is always the second desc.
                    AddTaggedLoc("Player_" + index, loc);
                    ++index;
                }
            }

            // add a tag for every boss player location
            if (mapDesc.MapBossDescs != null)
            {
                int index = 0;
                foreach (var playerDesc in mapDesc.MapBossDescs)
                {
                    WorldLoc loc = GetLocFromTag(playerDesc.LocationTag);
                    AddTaggedLoc("Boss_" + index, loc);
                    ++index;
                }
            }
        }

        /// <summary>
        /// This is the inverse of the grid in SetupStandardTags: (x, y) are multipliers of
        /// worldSize / 6, so (4, 4) gives std_start_loc_6.
        /// </summary>
        public static string ConvertLegacyScaledLocToTag(int x, int y)
        {
            if (x == 3 && y == 2) 
                return StandardMapTags.StandardStartLoc0;
            else if (x == 1 && y == 1)
                return StandardMapTags.StandardStartLoc1;
            else if (x == 2 && y == 0)
                return StandardMapTags.StandardStartLoc2;
            else if (x == 4 && y == 0)
                return StandardMapTags.StandardStartLoc3;
            else if (x == 5 && y == 1)
                return StandardMapTags.StandardStartLoc4;
            else if (x == 5 && y == 3)
                return StandardMapTags.StandardStartLoc5;
            else if (x == 4 && y == 4)
                return StandardMapTags.StandardStartLoc6;
            else if (x == 2 && y == 4)
                return StandardMapTags.StandardStartLoc7;
            else if (x == 1 && y == 3)
                return StandardMapTags.StandardStartLoc8; 

            // Any other pair, including (0, 0), yields an empty tag.
            return string.Empty;
        }

        /// <summary>
        /// A read-only listing of every tag, with X shown to one decimal place and Y to two.
        /// Nothing here edits the dictionary, so the returned flag stays false.
        /// </summary>
        public bool DoGUI(GUIDataHelper dataHelper)
        {
            bool dirty = false;

            // The scroll position is kept in dataHelper under a fixed key, so it persists between
            // frames.
            var scrollData = dataHelper.GetScrollData("MapTagManagerScroll");
            scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
            foreach (var pair in _taggedLocs)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(pair.Key, GUILayout.Width(200));
                GUILayout.Label(string.Format("({0:F1}, {1:F2})", pair.Value.X, pair.Value.Y));
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();


            return dirty;
        }

        /// <summary>
        /// Draws one row: a button labelled with the key, plus the coordinates when loc is given.
        /// Returns true on the frame the button is clicked.
        /// </summary>
        private bool DoSelectionGUIElement(string key, WorldLoc loc)
        {
            bool selected = false;

            GUILayout.BeginHorizontal();
            if (GUILayout.Button(key, GUILayout.Width(200)))
            {
                selected = true;
            }

            if (loc != null)
            {
                GUILayout.Label(string.Format("({0:F1}, {1:F2})", loc.X, loc.Y), GUILayout.Width(100));
            }
            GUILayout.EndHorizontal();
            return selected;
        }

        /// <summary>
        /// An immediate-mode dropdown whose open state lives in guiDataHelper under a key built
        /// from dataTag, so each caller needs its own dataTag. Returns true only when the user
        /// picks a different existing tag, which is written back through currSelection.
        /// </summary>
        public bool DoSelectionGUI(GUIDataHelper guiDataHelper, string dataTag, ref string currSelection)
        {

            bool dirty = false;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Loc Tag: ", GUILayout.ExpandWidth(false));
            // open/close dropdown data
            var openBoolData = guiDataHelper.GetBoolData("MapTagManager_GUI" + dataTag);

            GUILayout.BeginVertical();
            // We are closed, just show the current selection
            if (!openBoolData.Bool)
            {
                // While the list is closed, clicking the current tag opens it.
                if (GUILayout.Button(currSelection, GUILayout.Width(200)))
                {
                    openBoolData.Bool = !openBoolData.Bool;
                }
            }
            else
            {
                // Show the current selection, or a blank option
                if (currSelection != null && _taggedLocs.ContainsKey(currSelection))
                {
                    // When open, the top row shows the current tag if it exists here, or a blank
                    // row otherwise. Clicking it closes the list without changing the selection.
                    if (DoSelectionGUIElement(currSelection, _taggedLocs[currSelection]))
                    {
                        openBoolData.Bool = false;
                    }
                }
                else if (DoSelectionGUIElement(string.Empty, null))
                {
                    openBoolData.Bool = false;
                }

                // Show all the tags that are not currently selected
                GUILayout.BeginVertical("box");
                foreach (var pair in _taggedLocs)
                {
                    // The current selection is already shown in the top row.
                    if (pair.Key == currSelection)
                        continue; // skip current selection

                    if (DoSelectionGUIElement(pair.Key, pair.Value))
                    {
                        if (currSelection != pair.Key)
                        {
                            currSelection = pair.Key;
                            dirty = true;
                        }
                        // Any pick closes the list.
                        openBoolData.Bool = false;
                    }
                }
                GUILayout.EndVertical();

                // the ability to add new locations
                GUILayout.BeginHorizontal();
                // The new-tag fields are also keyed by dataTag, so partly entered values survive
                // between frames.
                var tagStrData = guiDataHelper.GetStringData("MapTagManager_GUI" + dataTag + "NewKey");
                var tagXData = guiDataHelper.GetIntData("MapTagManager_GUI" + dataTag + "NewX");
                var tagYData = guiDataHelper.GetIntData("MapTagManager_GUI" + dataTag + "NewY");

                tagStrData.String = HelperFunctions.TextEditField("New Tag", tagStrData.String);
                tagXData.Int = HelperFunctions.NumberEditField("X", tagXData.Int);
                tagYData.Int = HelperFunctions.NumberEditField("Y", tagYData.Int);

                if(GUILayout.Button("Add Tag"))
                {
                    if (!string.IsNullOrEmpty(tagStrData.String))
                    {
                        // Adds or overwrites the tag at whole-number coordinates. The new tag is
                        // not selected, and the returned flag is unaffected.
                        _taggedLocs[tagStrData.String] = new WorldLoc(tagXData.Int, tagYData.Int);
                    }
                }
                GUILayout.EndHorizontal();

            }

            // Begin and End calls must balance on every path, including the closed branch.
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();

            return dirty;
        }
    }
}
