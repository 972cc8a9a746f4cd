/*
 * Records a player's alive, editor-placed world objects, their tower positions and their recipe
 * altar outputs. It can later turn that record into actions that clear the player's current
 * objects and rebuild the recorded ones. TakeScreenshot fills three lists, and RecoverSnapshot
 * reads them and needs all three to be non-null, which TakeScreenshot and Load ensure.
 * ClearScreenshot sets them to null so IsEmpty reports true. Save writes each list as a count
 * followed by its entries, and Load reads them back while handling older save versions.
 */
namespace LanleVo.Simulation
{
    using System.Collections.Generic;

    public class PlayerSnapshot
    {
        /// <summary>
        /// Object snapshots in ascending ObjectID order, as built by TakeScreenshot or read by
        /// Load.
        /// </summary>
        private List<TerrainObjectSnapshot> _objects;

        /// <summary>
        /// Positions of recorded towers. RecoverSnapshot neither picks up nor places anything at
        /// these locations, so towers stay as they are.
        /// </summary>
        public List<WorldLoc> TowerLocs { get; private set; }

        public bool IsEmpty()
        {
            // Returns true if any list is missing or no objects were recorded. Empty tower or
            // altar lists alone do not make the snapshot empty.
            return _objects == null || this.TowerLocs == null || _objects.Count == 0 || _recipeAltarSnapshots == null;
        }

        public void ClearScreenshot()
        {
            _objects = null;
            this.TowerLocs = null;
            _recipeAltarSnapshots = null;
        }

        public void TakeScreenshot(Game game, Player player)
        {
            this.TowerLocs = new List<WorldLoc>();
            _objects = new List<TerrainObjectSnapshot>();
            _recipeAltarSnapshots = new List<RecipeAltarSnapshot>();

            // The sorted dictionary orders entries by ObjectID whatever order the objects are
            // enumerated in. For example, IDs 7, 2, 5 end up as 2, 5, 7. Add throws if two objects
            // share an ObjectID.
            var snapshotsByID = new SortedDictionary<int, TerrainObjectSnapshot>();

            foreach (var obj in game.WorldObjectsMgr.AllWorldObjects)
            {
                if (obj.PlayerIndex != player.PlayerIndex)
                    continue;

                var terrainObject = obj as TerrainObject;
                if (terrainObject == null)
                    continue;

                // "Object ID" generated in the editor is nonnegative. Order matters for rooting out bugs.
                if (terrainObject.ObjectID < 0)
                    continue;

                if (terrainObject.WorldObjectState != WorldObjectState.Alive)
                    continue;

                // An object whose snapshot comes back null is skipped entirely, so its tower
                // location and altar recipe are not recorded either.
                var terrainObjectSnapshot = terrainObject.GenerateSnapshot();
                if (terrainObjectSnapshot == null)
                    continue;

                snapshotsByID.Add(terrainObject.ObjectID, terrainObjectSnapshot);

                var wObject = obj as WOTower;
                if (wObject != null)
                {
                    var towerLoc = wObject.Loc.Clone();
                    this.TowerLocs.Add(towerLoc);
                }

                // Only objects that passed every filter above reach this point, so each recorded
                // recipe belongs to a recorded object.
                if (obj as WORecipeAltar != null)
                {
                    RecipeAltarSnapshot s;
                    s.loc = obj.Loc;
                    s.outputGoodKey = ((WORecipeAltar)obj).GetOutputGoodKey();
                    s.outputGoodSubKey = ((WORecipeAltar)obj).GetOutputGoodSubKey();
                    s.outputGoodLevel = ((WORecipeAltar)obj).GetOutputGoodLevel();

                    _recipeAltarSnapshots.Add(s);
                }
            }

            // Copies the snapshots into the list in ascending ObjectID order.
            foreach (var kvp in snapshotsByID)
            {
                _objects.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Requires all three lists to be non-null. It returns pickups first, then placements, then
        /// recipe settings, and applies nothing itself.
        /// </summary>
        public List<PlayerAction> RecoverSnapshot(Game game, Player player)
        {
            var actionList = new List<PlayerAction>();

            foreach (var obj in game.WorldObjectsMgr.AllWorldObjects)
            {
                if (obj.PlayerIndex != player.PlayerIndex)
                    continue;

                // Do not restore or destruct WOGroundMarkers, because they are not part of the
                // Level Editor object list, and they need world terrain to work correctly.
                // Cannot use TerrainObject as a filter, because it inherits from WOGroundMarker.
                if (!obj.WODesc.CanDestroy)
                    continue;

                // "Object ID" generated in the editor is nonnegative. Order matters for rooting out bugs.
                if (obj.ObjectID < 0)
                    continue;

                if (obj.WorldObjectState != WorldObjectState.Alive)
                    continue;

                // The location lookup uses List.Contains, so it relies on WorldLoc equality.
                if (this.TowerLocs.Contains(obj.Loc))
                    continue;

                var actionPickup = new PlayerActionPickupResourceFromSnapshot(player, obj.Loc);
                // CanDoAction is checked against the current game state. An object that fails it
                // is left where it is and gets no pickup action.
                if (!actionPickup.CanDoAction(game))
                {
                    continue;
                }

                actionList.Add(actionPickup);
            }

            foreach (var terrainObjectSnapshot in _objects)
            {
                if (this.TowerLocs.Contains(terrainObjectSnapshot.Loc))
                    continue;

                var objMeta = new WorldObjectMetadata();
                objMeta.Rotation = terrainObjectSnapshot.Rotation;

                // Only the rotation is carried into the placement metadata.
                var actionPlace = new PlayerActionPlaceResourceFromSnapshot(player, terrainObjectSnapshot.Loc, terrainObjectSnapshot.WOKey, objMeta, false, -1);
                actionList.Add(actionPlace);
            }

            // Recipe settings come after all placements in the list, and they are not filtered by
            // tower location.
            foreach (var recipeAltarSnapshot in _recipeAltarSnapshots)
            {
                var actionSetRecipe = new PlayerActionSetAltarRecipeFromSnapshot(player, recipeAltarSnapshot.loc, recipeAltarSnapshot.outputGoodKey, recipeAltarSnapshot.outputGoodSubKey, recipeAltarSnapshot.outputGoodLevel);
                actionList.Add(actionSetRecipe);
            }

            return actionList;
        }

        public void Save(Serializer serializer)
        {
            // A null list is written as a count of 0, so Load produces an empty list rather than
            // null.
            if (_objects == null)
            {
                serializer.Add(0);
            }
            else
            {
                serializer.Add(_objects.Count);
                foreach (var o in _objects)
                {
                    // Each entry is written as key, rotation, then location, the same order Load
                    // reads.
                    serializer.Add(o.WOKey);
                    serializer.Add(o.Rotation);
                    o.Loc.Save(serializer);
                }
            }

            if (this.TowerLocs == null)
            {
                serializer.Add(0);
            }
            else
            {
                serializer.Add(this.TowerLocs.Count);
                foreach (var loc in this.TowerLocs)
                {
                    loc.Save(serializer);
                }
            }

            if (_recipeAltarSnapshots == null)
            {
                serializer.Add(0);
            }
            else
            {
                serializer.Add(_recipeAltarSnapshots.Count);
                foreach (var loc in _recipeAltarSnapshots)
                {
                    // Each altar entry is written as location, key, sub key, then level. This is
                    // the current format that Load reads in full.
                    loc.loc.Save(serializer);
                    serializer.Add(loc.outputGoodKey);
                    serializer.Add(loc.outputGoodSubKey);
                    serializer.Add(loc.outputGoodLevel);
                }
            }
        }

        public void Load(Serializer serializer)
        {
            // Object List
            var count = serializer.GetInt();
            _objects = new List<TerrainObjectSnapshot>(count);
            // The pre-decrement loop runs count times: for a count of 3, the test sees 2, 1 and 0.
            while (--count >= 0)
            {
                var o = new TerrainObjectSnapshot();
                o.WOKey = serializer.GetString();
                o.Rotation = serializer.GetInt();
                o.Loc = new WorldLoc();
                o.Loc.Load(serializer);
                _objects.Add(o);
            }

            // Tower List
            count = serializer.GetInt();
            this.TowerLocs = new List<WorldLoc>(count);
            while (--count >= 0)
            {
                var loc = new WorldLoc();
                loc.Load(serializer);
                this.TowerLocs.Add(loc);
            }

            // Streams older than RecipeAltarSnapshotSupport have no altar section, so an empty
            // list is used instead. That keeps RecoverSnapshot usable for them.
            if (serializer.SaveVersion >= SaveVersion.RecipeAltarSnapshotSupport)
            {
                var numRecipeAltars = serializer.GetInt();
                _recipeAltarSnapshots = new List<RecipeAltarSnapshot>(numRecipeAltars);
                for (var i = 0; i < numRecipeAltars; ++i)
                {
                    var s = new RecipeAltarSnapshot();
                    s.loc = new WorldLoc();
                    s.loc.Load(serializer);
                    s.outputGoodKey = serializer.GetString();
                    if (serializer.SaveVersion >= SaveVersion.GoodDescSubKeyAdded)
                    {
                        s.outputGoodSubKey = serializer.GetString();
                    }
                    else
                    {
                        // Saves made before sub keys existed reuse the key as the sub key.
                        s.outputGoodSubKey = s.outputGoodKey;
                    }

                    // Without a stored level, outputGoodLevel keeps the struct default of 0.
                    if (serializer.SaveVersion >= SaveVersion.GoodDescLevelAdded)
                    {
                        s.outputGoodLevel = serializer.GetInt();
                    }

                    _recipeAltarSnapshots.Add(s);
                }
            }
            else
            {
                _recipeAltarSnapshots = new List<RecipeAltarSnapshot>();
            }
        }

        /// <summary>
        /// Holds one recipe altar's location and the output good it was set to produce, as recorded
        /// by TakeScreenshot.
        /// </summary>
        private struct RecipeAltarSnapshot
        {
            public WorldLoc loc;
            public string outputGoodKey;
            public string outputGoodSubKey;
            public int outputGoodLevel;
        }

        private List<RecipeAltarSnapshot> _recipeAltarSnapshots;
    }
}
