using System.Collections.Generic;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class CreepGridCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreepGridCell"/> class.
        /// </summary>
        public CreepGridCell(WorldLoc loc)
        {
            Loc = loc;
            PlayerIndex = -1;
            ComputedPlayerIndex = -1;
            TutorialLocked = false;
            ComputedTutorialLocked = false;
        }

        event System.Action<World> OnCreepStateChanged;
        public int PlayerIndex { get; private set; }
        public int ComputedPlayerIndex { get; set; }
        public WorldLoc Loc { get; private set; }
        public bool TutorialLocked { get; private set; }
        public bool ComputedTutorialLocked { private get; set; }

        public void AddActiveStateChangeHandler(System.Action<World> handler)
        {
            OnCreepStateChanged += handler;
        }

        public void RemoveActiveStateChangeHandler(System.Action<World> handler)
        {
            OnCreepStateChanged -= handler;
        }

        public void ResetForFullRecalc()
        {
            PlayerIndex = -1;
            ComputedPlayerIndex = -1;
            TutorialLocked = false;
            ComputedTutorialLocked = false;
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(PlayerIndex);
            serializer.Add(TutorialLocked);
        }

        public void Load(Serializer serializer)
        {
            PlayerIndex = serializer.GetInt();
            TutorialLocked = serializer.GetBoolean();
        }

        public bool CanEdit(Player player, bool canPlaceOnOthersTerritory)
        {
            if (!player.CanEditTutorialLocked && TutorialLocked)
                return false;

            if (canPlaceOnOthersTerritory && PlayerIndex > 0)
                return true;

            return PlayerIndex == player.PlayerIndexForCreep;
        }

        public bool Update(World world)
        {
            if (PlayerIndex != ComputedPlayerIndex || TutorialLocked != ComputedTutorialLocked)
            {
                PlayerIndex = ComputedPlayerIndex;

                // re-map neutral creep to no owner
                if (PlayerIndex == 100)
                    PlayerIndex = -1;

                TutorialLocked = ComputedTutorialLocked;
                ComputedPlayerIndex = -1;
                ComputedTutorialLocked = false;

                if (OnCreepStateChanged != null)
                    OnCreepStateChanged(world);

                return true;
            }

            ComputedPlayerIndex = -1;
            ComputedTutorialLocked = false;
            return false;
        }
    }

    public class CreepGrid
    {
        public CreepGrid()
        {
            NeedsUpdate = true;
            LastChangedTick = -1;
        }
        event OnCreepUpdated OnCreepUpdated;
        public int LastChangedTick { get; set; }

        public bool NeedsUpdate
        {
            get { return _needsUpdate; }
            set { _needsUpdate = value; }
        }
        public void AddOnCreepUpdatedHandler(OnCreepUpdated onCreepUpdated)
        {
            OnCreepUpdated += onCreepUpdated;
        }
        public void ResetForFullRecalc()
        {
            if (null == _cells)
                return;
            foreach (CreepGridCell cell in _cells)
                cell.ResetForFullRecalc();
        }

        public List<CreepGridCell> RawCells
        {
            get { return _cells; }
        }

        public void Init(int numCellsX, int numCellsY)
        {
            _sizeXS = numCellsX;
            _sizeYS = numCellsY;
            _cells = new List<CreepGridCell>(_sizeXS * _sizeYS);
            for (int i = 0; i < _sizeXS * _sizeYS; i++)
                _cells.Add(null);
            for (int x = 0; x < _sizeXS; x++)
            {
                for (int y = 0; y < _sizeYS; y++)
                    _cells[x + (y * _sizeXS)] = new CreepGridCell(new WorldLoc(x, y));
            }
            LastChangedTick++;
        }

        /// <summary>
        /// Saves the specified serializer.
        /// </summary>
        public void Save(Serializer serializer)
        {
            foreach (CreepGridCell cell in _cells)
                cell.Save(serializer);
        }

        /// <summary>
        /// Loads the specified serializer.
        /// </summary>
        public void Load(Serializer serializer)
        {
            foreach (CreepGridCell cell in _cells)
                cell.Load(serializer);
        }

        /// <summary>
        /// Gets the player index.
        /// </summary>
        public int GetPlayerIndex(int x, int y)
        {
            return GetCell(x, y).PlayerIndex;
        }

        /// <summary>
        /// Get the cell at the coordinates, which can be negative.
        /// </summary>
        public CreepGridCell GetCell(int x, int y)
        {
            if(x < 0)
                x = x + _sizeXS;
            if(y < 0)
                y = y + _sizeYS;
            if (x >= _sizeXS)
                x = x - _sizeXS;
            if (y >= _sizeYS)
                y = y - _sizeYS;
            return _cells[x + y * _sizeXS];
        }

        /// <summary>
        /// Determines whether this cell is editable by this player.
        /// </summary>
        public bool CanEdit(Player player, WorldLoc loc, bool canPlaceOnOthersTerritory)
        {
            int x = (int)loc.X;
            int y = (int)loc.Y;
            return CanEdit(player, x, y, canPlaceOnOthersTerritory);
        }

        public bool CanEdit(Player player, int x, int y, bool canPlaceOnOthersTerritory)
        {
            CreepGridCell cell = GetCell(x, y);
            return cell.CanEdit(player, canPlaceOnOthersTerritory);
        }

        /// <summary>
        /// Determines whether this cell is editable by this player.
        /// </summary>
        public bool CanEdit(Player player, WorldLoc loc, int xs, int ys, bool canPlaceOnOthersTerritory)
        {
            float halfSizeX = (xs - 1) / 2.0f;
            float halfSizeY = (ys - 1) / 2.0f;

            for (float y = -halfSizeY; y <= halfSizeY; ++y)
            {
                for (float x = -halfSizeX; x <= halfSizeX; ++x)
                {
                    if (!CanEdit(player, (int)(loc.X - x), (int)(loc.Y - y), canPlaceOnOthersTerritory))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update(Game game)
        {
            if (_processingGuard)
                return;
            if (null == _cells)
                return;
            if (!NeedsUpdate)
                return;

            _processingGuard = true;

            var entriesToProcess = new List<TerrainObject>(32); // melting has expanded, need to work from new controlled spaces
            var processedEntries = new List<TerrainObject>(32); // after changing internal state, melting state will also become stale.

            // get the list of entries that need to be processed
            for (int i = 0; i < game.WorldObjectsMgr.AllWorldObjects.Count; ++i)
            {
                var obj = game.WorldObjectsMgr.AllWorldObjects[i];
                var terrainObject = obj as TerrainObject;
                if (terrainObject == null)
                    continue;

                // if they are uninited don't process them
                if (terrainObject.ObjectID == -1)
                    continue;
                // if they are not in the game don't process them
                if (terrainObject.WorldObjectState != WorldObjectState.Alive)
                    continue;
                // dont' process ghosts
                if (terrainObject.IsGhost)
                    continue;

                // process terrian objects that don't have creep radius
                var woDesc = terrainObject.WODesc;

                if (terrainObject.CreepRadius == 0)
                {
                    // harvestables never have creep
                    if (!(obj is WOHarvestable))
                    {
                        // only objects of player index 0 get base creep
                        if (terrainObject.PlayerIndex != 0)
                            continue;

                        // add base building creep
                        float radX = (woDesc.XS - 1) / 2.0f;
                        float radY = (woDesc.YS - 1) / 2.0f;
                        float baseLocX = terrainObject.Loc.X;
                        float baseLocY = terrainObject.Loc.Y;

                        for (float x = -radX; x <= radX; ++x)
                        {
                            for (float y = -radY; y <= radY; ++y)
                            {
                                CreepGridCell cell = GetCell((int)(baseLocX + x), (int)(baseLocY + y));
                                cell.ComputedPlayerIndex = 100;
                            }
                        }
                    }
                    continue;
                }
                // no spell creep can be created this way, so there should be no -1s here.
                Assert.Test(terrainObject.CycleCreated >= 0);
                if (woDesc.CreepAffectsSelf == false)
                    continue;

                entriesToProcess.Add(terrainObject);
            }

            CreepEntryProcessor creepEntryProcessor = (entry) =>
            {
                // when we get the entry out of the grid it has the player index we want to work with.
                int x = (int)entry.Loc.X;
                int y = (int)entry.Loc.Y;
                CreepGridCell cell = GetCell(x, y);
                Player player = game.GetPlayerByIndex(entry.PlayerIndex);
                int playerIndex = player.PlayerIndexForCreep;
                Assert.Test(entry.WODesc.CreepAffectsSelf || cell.ComputedPlayerIndex == playerIndex);

                // expand based on spreading
                int spreadMax = entry.MeltingPotential(game);
                var tower = entry as WOTower;
                int startRadius = entry.WODesc.CreepAffectsSelf ? 0 : 1; // Castles need to auto offset by one so the castle doesn't force creep under itself.
                for (int r = startRadius; r < spreadMax + startRadius; ++r)
                {
                    // compute desired radius coordinate
                    int targetX = x + game.Config.RadX[r];
                    int targetY = y + game.Config.RadY[r];

                    // get cell at new coordinates
                    CreepGridCell targetCell = GetCell(targetX, targetY);
                    // if it's already creeped, don't creep it again
                    if (targetCell.ComputedPlayerIndex >= 0)
                        continue;
                    if (tower != null)
                        tower.MeltedCells++;

                    // creep doesn't propagate to foreign creep, break out
                    if (entry.PlayerIndex > 0 && entry.HasBeenCreepProcessed && targetCell.PlayerIndex != playerIndex)
                        continue;

                    // update creep
                    targetCell.ComputedPlayerIndex = playerIndex >= 0 ? playerIndex : 100;
                    targetCell.ComputedTutorialLocked = entry.IsTutorialObject;

                    // get the object in the cell and see if it needs to be added
                    TerrainObject terrainObject = game.World.GetTerrainObject(targetCell.Loc);
                    if (terrainObject == null || terrainObject.IsGhost || terrainObject.ObjectID == -1 || terrainObject.WorldObjectState != WorldObjectState.Alive)
                        continue;

                    // if it's the same player index add it to the entries to process
                    if (terrainObject.PlayerIndex == targetCell.ComputedPlayerIndex)
                    {
                        // objects without a creep radius never need processing after being placed
                        bool addEntryToLater = (terrainObject.CreepRadius != 0);

                        if (addEntryToLater)
                        {
                            if (terrainObject is WOTower)
                                (terrainObject as WOTower).MeltedCells = 0;
                            entriesToProcess.Add(terrainObject);
                        }
                    }
                    // if new pi is bigger than previous add's it's resources back to it's player's inventory
                    else if (terrainObject.PlayerIndex >= 0 && terrainObject.WODesc.CanDestroy && !terrainObject.WODesc.CanPlaceInOthersTerritory)
                    {
                        Player foundPlayer = game.GetPlayerByIndex(terrainObject.PlayerIndex);
                        if (foundPlayer.IsHuman)
                            foundPlayer.PickupResource(game, terrainObject.Loc);
                    }
                }
            };

            while (entriesToProcess.Count > 0)
            {
                entriesToProcess.Sort(
                    (entry1, entry2) =>
                    {
                        // Set tutorial objects to the front of the list so that we can be sure to always calculate
                        // and cache tutorial locked creep first, so that it doesn't get cleared by other people's towers.
                        // This is cachable and deterministic, because tutorial objects for a given player are deterministic.
                        if (entry1.IsTutorialObject != entry2.IsTutorialObject)
                        {
                            if (entry1.IsTutorialObject)
                                return -1;
                            return 1;
                        }

                        return entry1.ObjectID < entry2.ObjectID ? -1 : entry1.ObjectID > entry2.ObjectID ? 1 : 0;
                    });

                TerrainObject entry = entriesToProcess[0];
                entriesToProcess.RemoveAt(0);

                if (entry.CreepRadius != 0)
                {
                    creepEntryProcessor(entry);
                    processedEntries.Add(entry);
                }
            }

            // mark entries as processed
            foreach (TerrainObject toa in processedEntries)
                toa.SetHasBeenCreepProcessed();

            // update creep state
            bool changed = false;
            foreach (CreepGridCell cell in _cells)
            {
                if (cell.Update(game.World))
                    changed = true;
            }

            if (changed)
                LastChangedTick++;

            NeedsUpdate = false;
            _processingGuard = false;

            if (OnCreepUpdated != null)
                OnCreepUpdated();
        }
        private delegate void CreepEntryProcessor(TerrainObject entry);
        int _sizeXS;
        int _sizeYS;
        List<CreepGridCell> _cells;
        bool _processingGuard;
        bool _needsUpdate = true;
    }
}
