/*
 * Holds every world object of a game in one list, builds each from the type string of its WODesc
 * package, and gives out ids from two counters: lasting ids from 0 up, and dynamic ids from
 * 0x40000000 up, which ResetDynamicObjectID rewinds. Objects register delegates per
 * ProcessingType, and Process runs them for a tick. Clean only works once HasDeadObj is set; it
 * then destroys the DeadAndDone objects and drops their delegates. Added and removed listeners
 * hear events only while IsReady is set, and SetIsReady replays an added event for the objects
 * already held. Save writes the id counter, the count, and each object's WODesc key before its
 * data, and Load reads them back in that order.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Owns every world object of a game: creates them from their WODesc type, hands out their ids,
    /// runs their processing delegates by ProcessingType and tick, removes the dead ones and saves/loads them.
    /// </summary>
    public class WorldObjectsMgr
    {
        // Dynamic objects (ants) are recreated every cycle; their ids restart each cycle in a range of their own
        private const int FirstDynamicObjectID = 0x40000000;

        /// <summary>
        /// Every non-ghost object created or loaded, dead ones included until Clean removes them;
        /// AllWorldObjects returns this same list, so changes made through it change the manager's
        /// contents.
        /// </summary>
        private readonly List<WorldObject> _worldObjects = new List<WorldObject>();
        /// <summary>
        /// The objects created with isPostLoadObject; ClearAllPostLoadObjects kills them, and Clean
        /// drops them from here as they are removed.
        /// </summary>
        private readonly List<WorldObject> _postLoadObjects = new List<WorldObject>();
        /// <summary>
        /// One delegate list per ProcessingType, indexed by the enum's value; the constructor fills
        /// every slot, so Process and AddToProcessingList never meet a null list.
        /// </summary>
        private readonly List<ProcessingDelegateEntry>[] _processingLists = new List<ProcessingDelegateEntry>[(int)ProcessingType.NumProcessingTypes];
        /// <summary>
        /// Snapshot taken by SetupForTesting; while it is null, ClearPostTesting does nothing.
        /// </summary>
        private HashSet<WorldObject> _objectsBeforeTesting;

        private int _nextObjectID;
        /// <summary>
        /// Starts at FirstDynamicObjectID, so dynamic ids can never collide with lasting ids unless
        /// the lasting counter climbs that far.
        /// </summary>
        private int _nextDynamicObjectID = FirstDynamicObjectID;

        private event OnWorldObjectAdded OnWorldObjectAdded;
        private event OnWorldObjectRemoved OnWorldObjectRemoved;

        public bool IsServer { get; private set; }
        public bool IsTutorial { get; private set; }
        public bool IsReady { get; private set; }

        /// <summary>
        /// Clean does nothing unless this is true, and it resets it before sweeping, so an object
        /// marked DeadAndDone stays in the lists until this flag is set again.
        /// </summary>
        public bool HasDeadObj { get; set; }
        public int GlobalModifierState { get; set; }
        public GameProcessingBase GameProcessingBase { get; set; }

        public List<WorldObject> AllWorldObjects
        {
            get { return _worldObjects; }
        }

        public WorldObjectsMgr(bool isServer, bool isTutorial)
        {
            IsServer = isServer;
            IsTutorial = isTutorial;

            // A server is ready at once; a client gets no added or removed events until
            // SetIsReady.
            if (isServer)
            {
                IsReady = true;
            }

            for (int i = 0; i < _processingLists.Length; ++i)
            {
                _processingLists[i] = new List<ProcessingDelegateEntry>();
            }
        }

        public void SetIsReady()
        {
            if (IsReady)
            {
                return;
            }

            // Listeners that were added before the client became ready learn here about every
            // object created in the meantime, in list order.
            if (OnWorldObjectAdded != null)
            {
                foreach (WorldObject wo in _worldObjects)
                {
                    OnWorldObjectAdded(wo);
                }
            }

            IsReady = true;
        }

        public void AddWorldObjectAddedHandler(OnWorldObjectAdded onWorldObjectAdded)
        {
            OnWorldObjectAdded += onWorldObjectAdded;
        }

        public void AddWorldObjectRemovedHandler(OnWorldObjectRemoved onWorldObjectRemoved)
        {
            OnWorldObjectRemoved += onWorldObjectRemoved;
        }

        public List<WorldObject> GetAllObjectsForPlayer(int playerIndex)
        {
            // Returns a new list and leaves out DeadAndDone objects, even those that Clean has not
            // yet removed.
            return _worldObjects.FindAll(wo => wo.PlayerIndex == playerIndex && wo.WorldObjectState != WorldObjectState.DeadAndDone);
        }

        /// <summary>
        /// Several type strings share a class, for example "wotype_car" gives a WOAnt. An unknown
        /// type logs an error and returns null, and the callers pass that null on or fail their
        /// assert.
        /// </summary>
        private static WorldObject NewWorldObject(string woType)
        {
            switch (woType)
            {
                case "wotype_ant":
                case "wotype_car":
                    return new WOAnt();
                case "wotype_antnode":
                    return new WOAntNode();
                case "wotype_altar":
                    return new WOAltar();
                case "wotype_basic":
                    return new WOBasic();
                case "wotype_blank_recipe_altar":
                case "wotype_recipe_altar":
                    return new WORecipeAltar();
                case "wotype_catandcatcher":
                    return new WOCatAndCatcher();
                case "wotype_chat":
                    return new WOChat();
                case "wotype_craftingstation":
                    return new WOCraftingStation();
                case "wotype_deco":
                    return new WODeco();
                case "wotype_harvestable":
                    return new WOHarvestable();
                case "wotype_icefort":
                    return new WOIceFort();
                case "wotype_icefortress":
                    return new WOIceFortress();
                case "wotype_icetotem":
                    return new WOIceTower();
                case "wotype_museum":
                    return new WOMuseum();
                case "wotype_path":
                    return new WORoad();
                case "wotype_rotatestation":
                    return new WORotateStation();
                case "wotype_sellstore":
                    return new WOSellStore();
                case "wotype_signpost":
                    return new WOSignPost();
                case "wotype_totem":
                    return new WOTotem();
                case "wotype_tower":
                    return new WOTower();
                case "wotype_transferstation":
                    return new WOTransferStation();
                case "wotype_xpstar":
                    return new COXpStar();
                default:
                    Log.LogError(LogCategory.Game, "No world object for type: " + woType);
                    return null;
            }
        }

        public WorldObject CreateWorldObject(World world, Config config, string woKey, WorldObjectMetadata metadata, int playerIndex, int objectID, int cycleCreated, bool isGhost,
                                             bool isTutorialObject = false, bool isPostLoadObject = false, bool suppressAddedEvent = false, bool allowTutorialHighlight = false)
        {
            WODescPackage woDescPackage = config.WODescMgr.GetWODescPackage(woKey);
            if (woDescPackage == null)
            {
                Log.LogError(LogCategory.Game, "No WODesc for key: " + woKey);
                return null;
            }

            // The class is chosen from the desc for the given playerIndex, so a per-player desc
            // can change what is built.
            WorldObject wo = NewWorldObject(woDescPackage.GetWODesc(playerIndex).Type);
            if (wo == null)
            {
                return null;
            }

            // Automatic takes the next lasting id and AutomaticDynamic takes the next dynamic one.
            // An explicit lasting id at or above the counter pushes the counter past it: with the
            // counter at 5 and id 9, the counter becomes 10. Explicit ids below the counter or in
            // the dynamic range leave both counters as they are.
            if (objectID == WorldObjectID.Automatic)
            {
                objectID = _nextObjectID++;
            }
            else if (objectID == WorldObjectID.AutomaticDynamic)
            {
                objectID = _nextDynamicObjectID++;
            }
            else if (objectID >= _nextObjectID && objectID < FirstDynamicObjectID)
            {
                _nextObjectID = objectID + 1;
            }

            // The id and creation cycle are fixed up before Init runs.
            wo.FixupObject(world.Game, objectID, cycleCreated, false);
            wo.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            // A ghost only shows where a placement would go: it is rendered but never part of the world
            if (!isGhost)
            {
                _worldObjects.Add(wo);
                if (isPostLoadObject)
                {
                    _postLoadObjects.Add(wo);
                }
            }

            TerrainObject terrainObject = wo as TerrainObject;
            if (allowTutorialHighlight && IsTutorial && terrainObject != null)
            {
                // In a tutorial each move of the object adds its current Loc to the tutorial
                // highlights.
                terrainObject.AddLocationChangeHandler(id => world.AddTutorialHighlightLoc(terrainObject.Loc));
            }

            // Ghosts also raise the added event here, because this check does not look at isGhost.
            if (IsReady && !suppressAddedEvent && OnWorldObjectAdded != null)
            {
                OnWorldObjectAdded(wo);
            }

            return wo;
        }

        public void AddToProcessingList(WorldObject wo, ProcessingDelegate processingDelegate, ProcessingType processingType, int processingMod)
        {
            // Entries are appended in registration order, and Process runs them in that order;
            // only Clean takes them out again.
            _processingLists[(int)processingType].Add(new ProcessingDelegateEntry
            {
                WorldObject = wo,
                ProcessingDelegate = processingDelegate,
                ProcessingType = processingType,
                ProcessingMod = processingMod
            });
        }

        public void Process(Game game, ProcessingType processingType, int tick)
        {
            List<ProcessingDelegateEntry> list = _processingLists[(int)processingType];

            // Objects created while processing start with the next pass
            int count = list.Count;
            for (int i = 0; i < count; ++i)
            {
                ProcessingDelegateEntry entry = list[i];
                // Dead entries stay in the list until Clean, so they are skipped here.
                if (entry.WorldObject.WorldObjectState == WorldObjectState.DeadAndDone)
                {
                    continue;
                }

                // A mod of 0 or 1 runs every tick; a mod of 4 runs only on ticks 0, 4, 8 and so
                // on.
                if (entry.ProcessingMod > 1 && tick % entry.ProcessingMod != 0)
                {
                    continue;
                }

                entry.ProcessingDelegate(game);
            }
        }

        public void Clean(Game game)
        {
            if (!HasDeadObj)
            {
                return;
            }
            HasDeadObj = false;

            // Walking backwards lets RemoveAt drop an object without shifting the ones still to be
            // visited.
            for (int i = _worldObjects.Count - 1; i >= 0; i--)
            {
                WorldObject wo = _worldObjects[i];
                if (wo.WorldObjectState != WorldObjectState.DeadAndDone)
                {
                    continue;
                }

                // The removed event fires before Destroy, so listeners still see the object
                // intact.
                if (IsReady && OnWorldObjectRemoved != null)
                {
                    // informs listeners GO is about to be destroyed..
                    OnWorldObjectRemoved(wo);
                }

                wo.Destroy(game);
                _worldObjects.RemoveAt(i);
                _postLoadObjects.Remove(wo);
            }

            foreach (List<ProcessingDelegateEntry> list in _processingLists)
            {
                // Delegates of the removed objects are dropped last, once every dead object has
                // been destroyed.
                list.RemoveAll(entry => entry.WorldObject.WorldObjectState == WorldObjectState.DeadAndDone);
            }
        }

        public void ResetDynamicObjectID()
        {
            // The next AutomaticDynamic object gets 0x40000000 again, so ids from the previous
            // cycle's dynamic objects can be used again.
            _nextDynamicObjectID = FirstDynamicObjectID;
        }

        public void ClearAllPostLoadObjects(Game game)
        {
            foreach (WorldObject wo in _postLoadObjects)
            {
                // Die is called on each object, but it stays in _worldObjects until Clean removes
                // it.
                wo.Die(game);
            }
            _postLoadObjects.Clear();
        }

        public void SetupForTesting()
        {
            _objectsBeforeTesting = new HashSet<WorldObject>(_worldObjects);
        }

        public void ClearPostTesting(Game game)
        {
            if (_objectsBeforeTesting == null)
            {
                return;
            }

            // Objects that were created after SetupForTesting are killed; Clean then removes them
            // only if HasDeadObj has been set.
            foreach (WorldObject wo in _worldObjects)
            {
                if (!_objectsBeforeTesting.Contains(wo))
                {
                    wo.Die(game);
                }
            }
            _objectsBeforeTesting = null;

            Clean(game);
        }

        public void LockAllCurrent(bool locked)
        {
            foreach (WorldObject wo in _worldObjects)
            {
                TerrainObject terrainObject = wo as TerrainObject;
                if (terrainObject != null)
                {
                    // Only terrain objects are affected, and both their placement and their
                    // rotation take the same lock.
                    terrainObject.SetLocked(locked);
                    terrainObject.SetLockedRotation(locked);
                }
            }
        }

        public void ClearForFullCreepRecalc()
        {
            foreach (WorldObject wo in _worldObjects)
            {
                TerrainObject terrainObject = wo as TerrainObject;
                if (terrainObject != null)
                {
                    // Resets the creep-processed mark on every terrain object, so a following
                    // creep pass can treat each one again.
                    terrainObject.ClearHasBeenCreepProcessed();
                }
            }
        }

        /// <summary>
        /// Renumbers the lasting objects from 0 up, so a saved map starts with compact ids.
        /// </summary>
        public void RebaseObjectIds(Game game)
        {
            // Negative ids and dynamic ids are left alone. The others are renumbered in list
            // order, dead ones included: ids 3, 7 and 12 become 0, 1 and 2, and the counter ends
            // at 3.
            _nextObjectID = 0;
            foreach (WorldObject wo in _worldObjects)
            {
                if (wo.ObjectID >= 0 && wo.ObjectID < FirstDynamicObjectID)
                {
                    wo.FixupObject(game, _nextObjectID++, wo.CycleCreated, false);
                }
            }
        }

        public void HandleConfigReload(World world, Config config)
        {
            foreach (WorldObject wo in _worldObjects)
            {
                // Dead objects that Clean has not yet removed are reloaded as well.
                wo.HandleConfigReload(world, config);
            }
        }

        public void Save(Serializer serializer)
        {
            // Dynamic objects live for one cycle and are made again by their nodes, so they are not saved
            List<WorldObject> toSave = _worldObjects.FindAll(wo => !(wo is DynamicObject) && wo.WorldObjectState != WorldObjectState.DeadAndDone);

            // Load reads the counter, the count, then key and data per object, so this order must
            // stay the same on both sides.
            serializer.Add(_nextObjectID);
            serializer.Add(toSave.Count);
            foreach (WorldObject wo in toSave)
            {
                // WorldObject.Save does not write what the object is
                serializer.Add(wo.WODescPackage.Key);
                wo.Save(serializer);
            }
        }

        public void Load(Serializer serializer, World world, Config config, MapDesc mapDesc, int numPlayers)
        {
            // The saved counter replaces the current one, and loaded objects are appended to any
            // already in the list.
            _nextObjectID = serializer.GetInt();
            int count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                string key = serializer.GetString();
                WODescPackage woDescPackage = config.WODescMgr.GetWODescPackage(key);
                Assert.Test(woDescPackage != null, "No WODesc for saved object: " + key);

                // The shared desc, player -1, picks the class, because the owner is only known
                // after wo.Load has run.
                WorldObject wo = NewWorldObject(woDescPackage.GetWODesc(-1).Type);
                Assert.Test(wo != null, "No world object for saved object: " + key);

                wo.Init(world, woDescPackage, null, -1, WorldObjectID.Unassigned, false, false);
                wo.Load(serializer, world, mapDesc);

                // Objects of players the game does not have are dropped
                if (wo.ActualUnmodifiedPlayerIndex >= numPlayers)
                {
                    wo.Die(world.Game);
                    continue;
                }

                _worldObjects.Add(wo);
            }

            // This second pass runs once every saved object is in the list. It also covers objects
            // that were already held before Load, and only objects with an id of 0 or more start
            // processing.
            foreach (WorldObject wo in _worldObjects)
            {
                wo.PostLoad(config, world);
                if (wo.ObjectID >= 0)
                {
                    wo.BeginProcessing(world.Game);
                }
            }
        }
    }
}
