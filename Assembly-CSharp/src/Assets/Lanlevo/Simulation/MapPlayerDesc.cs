/*
 * Holds one human player slot of a map: its slot type and the tag naming its start location. It
 * can be built from a binary save stream or from a database record, and both paths convert older
 * layouts on load: two booleans become a slot type, and integer grid coordinates become a standard
 * start tag. Save and SaveToDB write only the newer layout, so a record loaded in the old form is
 * written back in the new form. DoGUI edits both values through the map's MapTagManager and
 * reports whether either changed.
 */
using System;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class MapPlayerDesc
    {
        public MapPlayerDesc(MapPlayerDescType type, string locationTag)
        {
            MapPlayerDescType = type;
            LocationTag = locationTag;
        }

        /// <summary>
        /// Reads must follow the exact order Save writes: the type name first, then the location
        /// tag. For older save versions, each of these values is read as its legacy pair instead.
        /// </summary>
        public MapPlayerDesc(Serializer serializer)
        {
            // Newer saves store the player type as a string
            if (serializer.SaveVersion >= SaveVersion.ExplicitMapPlayerDescType)
            {
                // Enum.Parse throws if the stored name does not match a MapPlayerDescType member.
                MapPlayerDescType = (MapPlayerDescType) Enum.Parse(typeof(MapPlayerDescType), serializer.GetString());
            }
            // Older saves store the old bool values, which we convert
            else
            {
                var isActive = serializer.GetBoolean();
                var isJoinable = serializer.GetBoolean();
                // An inactive slot stays Inactive whatever the joinable flag says: (false, true)
                // gives Inactive, and (true, false) gives NotJoinable.
                if (!isActive)
                {
                    MapPlayerDescType = MapPlayerDescType.Inactive;
                }
                else
                {
                    MapPlayerDescType = isJoinable ? MapPlayerDescType.Joinable : MapPlayerDescType.NotJoinable;
                }
            }

            // We also port the world loc to a MapTag loc
            if (serializer.SaveVersion >= SaveVersion.ConversionToLocationTags)
            {
                LocationTag = serializer.GetString();
            }
            else
            {
                var xPos = serializer.GetInt();
                var yPos = serializer.GetInt();

                // Legacy coordinates are grid multipliers, so (5, 3) becomes std_start_loc_5. Any
                // pair outside the nine standard positions gives an empty tag.
                LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(xPos, yPos);               
            }
        }

        public MapPlayerDesc(DatabaseObject obj)
        {
            if (obj.Contains("MapPlayerDescType"))
            {
                MapPlayerDescType =
                    (MapPlayerDescType)
                        Enum.Parse(typeof(MapPlayerDescType), obj.GetString("MapPlayerDescType"));
            }
            else
            {
                // With both keys absent, the defaults yield Inactive. With only IsActive true,
                // CanJoin defaults to true and the slot becomes Joinable.
                var isActive = HelperFunctions.GetBoolValueInObj(obj, "IsActive", false);
                var isJoinable = HelperFunctions.GetBoolValueInObj(obj, "CanJoin", true);

                if (!isActive)
                {
                    MapPlayerDescType = MapPlayerDescType.Inactive;
                }
                else
                {
                    MapPlayerDescType = isJoinable ? MapPlayerDescType.Joinable : MapPlayerDescType.NotJoinable;
                }
            }

            // We also port the world loc to a MapTag loc
            if (obj.Contains("LocationTag"))
            {
                LocationTag = obj.GetString("LocationTag");
            }
            else
            {
                // make sure we can port the pos loc
                var posObj = obj.GetObject("Pos");
                if (posObj != null)
                {
                    var xPos = HelperFunctions.GetIntValueInObj(posObj, "X", 0);
                    var yPos = HelperFunctions.GetIntValueInObj(posObj, "Y", 0);

                    LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(xPos, yPos);
                }
                else
                {
                    // A record with neither a LocationTag nor a Pos object ends up with an empty
                    // tag, not null.
                    LocationTag = string.Empty;
                }
            }
        }

        public MapPlayerDescType MapPlayerDescType { get; private set; }
        public string LocationTag { get; private set; }

        public void Save(Serializer serializer)
        {
            serializer.Add(MapPlayerDescType.ToString());
            serializer.Add(LocationTag ?? string.Empty);
        }

        public void SaveToDB(DatabaseObject obj)
        {
            obj.Set("MapPlayerDescType", MapPlayerDescType.ToString());
            obj.Set("LocationTag", LocationTag);
        }

        public bool DoGUI(GUIDataHelper guiDataHelper, MapTagManager mapTagManager, int playerIndex)
        {
            bool dirty = false;

            GUILayout.BeginVertical("box");
            GUILayout.Label("PlayerType");
            // The toggles act as a radio group over every enum member. The current type's toggle
            // draws checked and returns true on every frame, so the inequality check below stops
            // it from marking the desc dirty on each repaint.
            foreach (MapPlayerDescType pt in Enum.GetValues(typeof(MapPlayerDescType)))
            {
                if (GUILayout.Toggle(MapPlayerDescType == pt, pt.ToString()))
                {
                    if (MapPlayerDescType != pt)
                    {
                        MapPlayerDescType = pt;
                        dirty = true;
                    }
                }
            }
            GUILayout.EndVertical();

            string currStr = LocationTag;
            // The per-player key keeps each slot's dropdown open or closed state separate in
            // guiDataHelper. DoSelectionGUI returns true only when a different existing tag is
            // picked.
            if (mapTagManager.DoSelectionGUI(guiDataHelper, "PlayerDesc_"+playerIndex, ref currStr))
            {
                LocationTag = currStr;
                dirty = true;
            }

            return dirty;
        }
    }
}
