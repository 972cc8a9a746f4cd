/*
 * Holds the game map's grids and generates a new world on it. The constructor builds the movement,
 * terrain-object and creep grids empty, and Create or Load then gives them a size through
 * SetupGrid before anything is placed. Terrain objects are written over a footprint of cells
 * centred on a location, and every write or clear bumps a change marker that readers can poll.
 * BuildWorld fills the map in a fixed order: player bases first, then boss fortresses with their
 * mini-forts and totems, then rings of harvestable resources around each player base, which avoid
 * the bosses' creep radius. Save and Load write and read the size, ready flag and creep grid in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;

namespace LanleVo.Simulation {
    /// <summary>
    /// Owns the grids for one Game; the grids are created here but only sized when SetupGrid runs
    /// from Create or Load.
    /// </summary>
    public class World {
        public World(Game game) {
            Game = game;
            CreepGrid = new CreepGrid();
            MovementGrid = new MovementGrid();
            TerrainObjectGrid = new TerrainObjectGrid();

            // Starts at zero; SetTerrainObject and ClearTerrainObject bump it on each change.
            TerrainObjectChangeMarker = 0;
        }

        public Game Game {
            get;
            private set;
        }

        /// <summary>
        /// Width in cells, set only by SetupGrid or by Load.
        /// </summary>
        public int XSize {
            get;
            private set;
        }

        public int YSize {
            get;
            private set;
        }

        /// <summary>
        /// Becomes true once SetupGrid has sized all three grids.
        /// </summary>
        public bool IsReady {
            get;
            private set;
        }

        public int TutorialHighlightIncrement; // Used to indicate that the world highlights have changed.  Actual value doesn't matter.
        /// <summary>
        /// Locations currently highlighted for the tutorial; changed through the three methods
        /// below.
        /// </summary>
        public readonly List<WorldLoc> TutorialHighlightLocs = new List<WorldLoc>();

        /// <summary>
        /// A counter rather than a flag: callers can keep the last value they saw and compare it to
        /// detect any terrain change since then.
        /// </summary>
        public int TerrainObjectChangeMarker {
            get;
            set;
        }

        public MovementGrid MovementGrid {
            get;
            private set;
        }

        public CreepGrid CreepGrid {
            get;
            private set;
        }

        public TerrainObjectGrid TerrainObjectGrid {
            get;
            private set;
        }

        /// <summary>
        /// Appends the location, even if it is already in the list, and bumps the increment so
        /// viewers redraw highlights.
        /// </summary>
        public void AddTutorialHighlightLoc(WorldLoc loc) {
            TutorialHighlightLocs.Add(loc);
            TutorialHighlightIncrement++;
        }

        /// <summary>
        /// Removes only the first entry equal to loc; a location not in the list is ignored.
        /// </summary>
        public void RemoveTutorialHighlightLoc(WorldLoc loc) {
            var index = TutorialHighlightLocs.FindIndex(worldLoc => worldLoc.Equals(loc));
            if (index >= 0) {
                TutorialHighlightLocs.RemoveAt(index);
            }
        }

        public void ClearTutorialHighlightLocs() {
            TutorialHighlightLocs.Clear();
            TutorialHighlightIncrement++;
        }

        /// <summary>
        /// Writes the object into every cell of its XS by YS footprint, centred on loc, and returns
        /// the grid cells that were written.
        /// </summary>
        public List<TerrainObjectGridCell> SetTerrainObject(TerrainObject terrainObject, WorldLoc loc) {
            Assert.Test(terrainObject != null);
            var changedCells = new List<TerrainObjectGridCell>();

            var woDesc = terrainObject.WODesc;
            // Footprint offsets run from -(XS-1)/2 to (XS-1)/2 in steps of 1. For XS 3 they are
            // -1, 0, 1; for XS 4 they are -1.5, -0.5, 0.5, 1.5, so even-sized footprints use
            // half-cell offsets from loc. An XS of 0 or less gives no offsets at all.
            var minX = -(woDesc.XS - 1) / 2.0f;
            var maxX = (woDesc.XS - 1) / 2.0f;
            var minY = -(woDesc.YS - 1) / 2.0f;
            var maxY = (woDesc.YS - 1) / 2.0f;
            var locStartX = loc.X;
            var locStartY = loc.Y;
            for (float dx = minX; dx <= maxX; dx++) {
                for (float dy = minY; dy <= maxY; dy++) {
                    // The grid call receives float coordinates, so it is the grid that maps each
                    // offset point to a cell.
                    changedCells.Add(TerrainObjectGrid.SetTerrainObject(terrainObject, locStartX + dx, locStartY + dy));
                }
            }
            // Bumped after the whole footprint is written, so a reader never sees the marker
            // change before the cells do.
            TerrainObjectChangeMarker++;

            // The object is told it is in the world only after its cells are occupied.
            terrainObject.OnAddedToWorld(Game);

            return changedCells;
        }

        /// <summary>
        /// Undoes SetTerrainObject: it needs the same loc and WODesc so the same footprint cells
        /// are cleared.
        /// </summary>
        public void ClearTerrainObject(TerrainObject terrainObject, WorldLoc loc) {
            Assert.Test(terrainObject != null);
            var woDesc = terrainObject.WODesc;
            var minX = -(woDesc.XS - 1) / 2.0f;
            var maxX = (woDesc.XS - 1) / 2.0f;
            var minY = -(woDesc.YS - 1) / 2.0f;
            var maxY = (woDesc.YS - 1) / 2.0f;
            var locStartX = loc.X;
            var locStartY = loc.Y;
            for (float dx = minX; dx <= maxX; dx++) {
                for (float dy = minY; dy <= maxY; dy++) {
                    TerrainObjectGrid.ClearTerrainObject(terrainObject, locStartX + dx, locStartY + dy);
                }
            }
            TerrainObjectChangeMarker++;

            terrainObject.OnRemovedFromWorld(Game);
        }

        /// <summary>
        /// Checks a footprint of xs by ys around loc using the same offsets as SetTerrainObject. It
        /// returns false as soon as any cell is already taken, and true if every cell is empty.
        /// </summary>
        public bool CanPlaceTerrainObject(int xs, int ys, WorldLoc loc) {
            var minX = -(xs - 1) / 2.0f;
            var maxX = (xs - 1) / 2.0f;
            var minY = -(ys - 1) / 2.0f;
            var maxY = (ys - 1) / 2.0f;
            var locStartX = loc.X;
            var locStartY = loc.Y;
            for (float dx = minX; dx <= maxX; dx++) {
                for (float dy = minY; dy <= maxY; dy++) {
                    if (TerrainObjectGrid.GetTerrainObject(locStartX + dx, locStartY + dy) != null) {
                        return false;
                    }
                }
            }
            return true;
        }

        public TerrainObject GetTerrainObject(WorldLoc loc) {
            return TerrainObjectGrid.GetTerrainObject(loc.X, loc.Y);
        }

        /// <summary>
        /// Scans every world object in a line, skipping non-collectables, ghosts and objects in the
        /// DeadAndDone state. It returns the first one in the same whole cell as loc, or null.
        /// </summary>
        public CollectableObject GetCollectableObject(WorldLoc loc) {
            foreach (var wo in Game.WorldObjectsMgr.AllWorldObjects) {
                var collectableObject = wo as CollectableObject;
                if (collectableObject == null) {
                    continue;
                }

                if (collectableObject.IsGhost) {
                    continue;
                }

                if (collectableObject.WorldObjectState == WorldObjectState.DeadAndDone) {
                    continue;
                }

                // Both positions are cast to int, which truncates toward zero, so loc (3.7, 5.2)
                // matches an object at (3.1, 5.9), since both give (3, 5).
                if ((int)collectableObject.Loc.X == (int)loc.X && (int)collectableObject.Loc.Y == (int)loc.Y) {
                    return collectableObject;
                }
            }
            return null;
        }

        /// <summary>
        /// The field order here must match Load: ready flag, X size, Y size, then the creep grid.
        /// </summary>
        public void Save(Serializer serializer) {
            serializer.Add(IsReady);
            serializer.Add(XSize);
            serializer.Add(YSize);

            CreepGrid.Save(serializer);
        }

        /// <summary>
        /// Reads the fields in the order Save wrote them, then rebuilds the grids at the loaded
        /// size.
        /// </summary>
        public void Load(Serializer serializer) {
            IsReady = serializer.GetBoolean();
            XSize = serializer.GetInt();
            YSize = serializer.GetInt();
            // SetupGrid sets IsReady to true again, whatever value was read from the save.
            SetupGrid(XSize, YSize);

            // Saves older than the SaveCreepGrid version hold no creep data, so the creep grid
            // keeps the empty state SetupGrid gave it.
            if (serializer.SaveVersion >= SaveVersion.SaveCreepGrid) {
                CreepGrid.Load(serializer);
            }
        }

        /// <summary>
        /// Sizes all grids for a new or loaded world and marks it ready.
        /// </summary>
        private void SetupGrid(int numCellsX, int numCellsY) {
            XSize = numCellsX;
            YSize = numCellsY;

            // MovementGrid is set up first because TerrainObjectGrid.Init is handed it.
            MovementGrid.Init(this);
            TerrainObjectGrid.Init(numCellsX, numCellsY, MovementGrid);
            CreepGrid.Init(numCellsX, numCellsY);

            IsReady = true;
        }

        /// <summary>
        /// A null start gives an empty array instead of throwing; otherwise it uses rotation 0 of
        /// the ant-priority ordering.
        /// </summary>
        public TerrainObjectGridCell[] GetCardinalCells(WorldLoc startLoc) {
            if (startLoc == null) {
                return new TerrainObjectGridCell[0];
            }

            return TerrainObjectGrid.GetCardinalCellsByAntPriority(startLoc.X, startLoc.Y, 0);
        }

        public TerrainObjectGridCell[] GetCardinalCellsByAntPriority(WorldLoc startLoc, int rotation) {
            if (startLoc == null) {
                return new TerrainObjectGridCell[0];
            }

            return TerrainObjectGrid.GetCardinalCellsByAntPriority(startLoc.X, startLoc.Y, rotation);
        }

        /// <summary>
        /// Turns map placement values into world coordinates. With WorldSizeDividedByValue, x 5,
        /// worldSize 100 and value 10 give 5*100/10 = 50; x*worldSize is multiplied as ints before
        /// the float division.
        /// </summary>
        private WorldLoc BuildPlacementLoc(int x, int y, PlacementType placementType, int placementTypeValue, int worldSize) {
            switch (placementType) {
                case PlacementType.WorldSizeDividedByValue:
                    return new WorldLoc(x * worldSize / (float)placementTypeValue, y * worldSize / (float)placementTypeValue);
                case PlacementType.Explicit:
                    return new WorldLoc(x, y);
                default:
                    throw new ArgumentOutOfRangeException("placementType");
            }
        }

        /// <summary>
        /// Maps a MapSize to the side length of the square world in cells; an unknown value throws.
        /// </summary>
        public static int GetWorldSizeFromMapSize(MapSize mapSize) {
            switch (mapSize) {
                case MapSize.Tiny:
                    return 60;
                case MapSize.Small:
                    return 80;
                case MapSize.Medium:
                    return 100;
                case MapSize.Large:
                    return 120;
                default:
                    throw new ArgumentOutOfRangeException("mapSize");
            }
        }

        /// <summary>
        /// Tracks one kind of good within one resource ring, so the kinds can be spread over the
        /// ring in proportion to their counts.
        /// </summary>
        private class RingPlacementHelper {
            public readonly WODesc Good;
            public int NumSoFar;
            public readonly int NumTotal;
            /// <summary>
            /// The next fractional position, between 0 and 1, at which this kind is due to be
            /// placed. The kind with the lowest value is placed next.
            /// </summary>
            public double NextValue;

            public RingPlacementHelper(WODesc good, int numTotal, double rand) {
                Good = good;
                NumTotal = numTotal;
                // The first slot is a random point in the first 1/NumTotal of the ring. A zero
                // NumTotal is a double division, so it does not throw.
                NextValue = rand / NumTotal;
            }
        }

        /// <summary>
        /// Bits that choose which parts of the world BuildWorld creates; a build with some bits
        /// clear reuses objects that already exist for the parts it skips.
        /// </summary>
        [Flags]
        public enum WorldBuildingFlags {
            PlaceNone = 0,
            PlacePlayers = 1 << 0,
            PlaceMajorBosses = 1 << 1,
            PlaceMiniBosses = 1 << 2,
            PlaceHarvestables = 1 << 3,

            /// <summary>
            /// Covers all four placement bits and more.
            /// </summary>
            PlaceAll = 0xFFFF
        }

        /// <summary>
        /// A player's base location and the player index whose resources are placed around it.
        /// </summary>
        public struct HarvestCenter {
            public WorldLoc Loc;
            public int PlayerIndex;
        }

        /// <summary>
        /// Populates the world from the map description and returns false if any exception is
        /// thrown along the way. Placement uses the world's sizes, so the grids must already be set
        /// up, as Create does.
        /// </summary>
        public bool BuildWorld(Config config, MapDesc mapDesc, WorldObjectsMgr worldObjectsMgr, WorldBuildingFlags worldBuildingFlags, ErrorLog errorLog) {
            // The random seed comes from the clock, so each build differs; the seed is written to
            // the error log when building fails so the failure can be reproduced.
            var t = (int)DateTime.UtcNow.Ticks;

            try {
                var rand = new Random(t);

                var crystal = config.WODescMgr.GetWODesc("wo_crystal_source", -1);
                var stone = config.WODescMgr.GetWODesc("wo_rock", -1);
                var water = config.WODescMgr.GetWODesc("wo_pond", -1);
                var food = config.WODescMgr.GetWODesc("wo_berry_bush", -1);
                var wood = config.WODescMgr.GetWODesc("wo_tree", -1);
                // The order of this array sets the major, minor and third resource indices used
                // below: 0 is wood, 1 is food, 2 is water.
                var woDescs = new[] { wood, food, water };

                // Fisher–Yates shuffle in place, using the seeded generator.
                Action<int[]> shuffle = arr => {
                    for (var i = arr.Length - 1 ; i >= 1; i--) {
                        var index = rand.Next(i + 1);

                        var val = arr[index];
                        arr[index] = arr[i];
                        arr[i] = val;
                    }
                    return;
                };

                // Places one boss. With PlaceMajorBosses set it creates the ice fortress and one
                // totem per required good. With PlaceMiniBosses set it also creates the mini-boss
                // forts around the requested location, each with its own towers.
                Action<MapBossDesc, WorldLoc, int, WorldBuildingFlags> placeBosses = (MapBossDesc mapBossDesc, WorldLoc locRequested, int pIdx, WorldBuildingFlags buildFlags) => {
                    var iceFortWoDesc = config.WODescMgr.GetWODesc("wo_icefortress", -1);
                    if (0 != (buildFlags & WorldBuildingFlags.PlaceMajorBosses)) {
                        // Tutorial highlights are allowed only when the build is not PlaceAll; the
                        // check uses BuildWorld's own flags, not buildFlags.
                        var worldObj = worldObjectsMgr.CreateWorldObject(this, config, iceFortWoDesc.Key, null, pIdx, -3,
                                                                         0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;

                        if (worldObj == null) {
                            return;
                        }

                        var bfort = (WOIceFortress)worldObj;
                        bfort.Boss = mapBossDesc.Key;

                        // The fortress is placed at the adjusted location loc, but the mini-forts
                        // below are spread around locRequested.
                        var loc = iceFortWoDesc.GetPlacementLocation(locRequested, XSize, YSize);
                        if (CanPlaceTerrainObject(iceFortWoDesc.XS, iceFortWoDesc.YS, loc)) {
                            worldObj.SetLoc(this, loc);
                        } else {
                            Assert.Test(false);
                        }
                        var bossDesc = mapBossDesc.BossDesc;
                        Assert.Test(bossDesc != null, "bossDesc != null");

                        var cnt = bossDesc.RequiredGoods.Count;

                        // A copy of the list, so the totems can draw requirements without
                        // replacement and none is left out.
                        var reqList = new List<string>();
                        foreach (var req in bossDesc.RequiredGoods) {
                            reqList.Add(req);
                        }

                        for (var ti = 0; ti < cnt; ti++) {
                            var towerWoDesc = config.WODescMgr.GetWODesc("wo_icetotem", -1);
                            var tower = worldObjectsMgr.CreateWorldObject(this, config, towerWoDesc.Key, null, pIdx, -3,
                                                                          0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;

                            if (tower == null) {
                                return;
                            }
                            var rndIdx = rand.Next(reqList.Count);
                            var req = reqList[rndIdx];
                            reqList.RemoveAt(rndIdx);

                            var wtower = (WOIceTower)tower;
                            wtower.SetRequirement(req);
                            wtower.SetIceFortress(worldObj as WOIceFortress, mapDesc.MapTagManager);
                            bfort.AddTotem(tower as WOIceTower);

                            // Totems sit evenly on a circle of radius 7 around the fortress,
                            // starting at angle 3π/2. With 4 totems they are at 3π/2, 2π, 5π/2 and
                            // 3π.
                            var theta = Math.PI * 2.0 * ti / cnt + 3 * Math.PI / 2;
                            var tloc = towerWoDesc.GetPlacementLocation(new WorldLoc(loc.X + (float)(7 * Math.Cos(theta)), loc.Y + (float)(7 * Math.Sin(theta))), XSize, YSize);
                            if (CanPlaceTerrainObject(towerWoDesc.XS, towerWoDesc.YS, tloc)) {
                                tower.SetLoc(this, tloc);
                            } else {
                                Assert.Test(false);
                            }
                        }
                    }

                    if (0 != (buildFlags & WorldBuildingFlags.PlaceMiniBosses)) {
                        foreach (var minbossData in mapBossDesc.MiniBossDescs) {
                            var miniboss_count = minbossData.Num;
                            var theta_delta = Math.PI * 2.0 / miniboss_count;

                            // About 30% of the forts in this group, rounded up, are marked in the
                            // locked array, starting at a random index and stepping by lockedIncr
                            // with wrap-around. For 4 forts, locked_count is ceil(1.2) = 2.
                            var locked_count = (int)Math.Ceiling(miniboss_count * 0.3f);
                            var locked = new bool[miniboss_count];
                            var lockedIdx = rand.Next(0, locked.Length);
                            var lockedIncr = (int)Math.Ceiling((float)locked_count / miniboss_count * miniboss_count);
                            while (locked_count > 0) {
                                locked[lockedIdx] = true;
                                locked_count--;

                                if (locked_count > 0) {
                                    lockedIdx += lockedIncr;
                                    if (lockedIdx >= locked.Length) {
                                        lockedIdx -= locked.Length;
                                    }
                                }
                            }

                            // Each mini-fort is 12 to 32 cells from the boss, since the upper
                            // bound of Next is exclusive.
                            for (var mbi = 0 ; mbi < miniboss_count ; mbi++) {
                                var distFromBoss = rand.Next(12, 33);

                                var icefortWoDesc = config.WODescMgr.GetWODesc("wo_icefort", -1);
                                var icefort = worldObjectsMgr.CreateWorldObject(this, config, icefortWoDesc.Key, null, pIdx, -3,
                                                                                0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;

                                if (icefort == null) {
                                    return;
                                }

                                // Angles are evenly spaced with a random jitter of up to a quarter
                                // of the spacing either way, so neighbouring forts cannot swap
                                // order.
                                var theta = Math.PI * 2.0 * mbi / miniboss_count + (1 - rand.NextDouble() * 2) * theta_delta / 4;
                                var iloc = icefortWoDesc.GetPlacementLocation
                                                        (new WorldLoc(locRequested.X + (float)(distFromBoss * Math.Cos(theta)),
                                                                      locRequested.Y + (float)(distFromBoss * Math.Sin(theta))),
                                                         XSize, YSize);
                                // If the spot is occupied, the fort is left without a location and
                                // no assert fires, unlike the totems.
                                if (CanPlaceTerrainObject(icefortWoDesc.XS, icefortWoDesc.YS, iloc)) {
                                    icefort.SetLoc(this, iloc);
                                }


                                // The mini-boss type is picked at random within the level range
                                // given for this group.
                                var bossDesc = config.BossDescMgr.GetRandomMiniBossDesc(minbossData.MinLevel, minbossData.MaxLevel, rand);
                                Assert.Test(bossDesc != null, "minibossDesc != null");

                                var wIcefort = (WOIceFort)icefort;
                                wIcefort.Boss = bossDesc.MiniBossKey;
                                // The flag array chosen above feeds each fort's IsLocked setting.
                                wIcefort.IsLocked = !locked[mbi];

                                var reqs = new List<string>();
                                foreach (var req in bossDesc.RequiredGoods) {
                                    reqs.Add(req);
                                }

                                var count = reqs.Count;
                                for (var i = 0; i < count; i++) {

                                    var towerWoDesc = config.WODescMgr.GetWODesc("wo_icetotem", -1);
                                    var tower = worldObjectsMgr.CreateWorldObject(this, config, towerWoDesc.Key, null, pIdx, -3,
                                                                                  0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;

                                    if (tower == null) {
                                        return;
                                    }

                                    var rndIdx = rand.Next(0, reqs.Count);
                                    var req = reqs[rndIdx];
                                    reqs.RemoveAt(rndIdx);

                                    // Towers sit evenly on a circle of radius 4 around the fort's
                                    // adjusted location, each with one required good drawn at
                                    // random.
                                    var towerTheta = 2 * Math.PI * i / count;
                                    var tloc = towerWoDesc.GetPlacementLocation(new WorldLoc(iloc.X + (float)(4 * Math.Cos(towerTheta)), iloc.Y + (float)(4 * Math.Sin(towerTheta))), XSize, YSize);
                                    if (CanPlaceTerrainObject(towerWoDesc.XS, towerWoDesc.YS, tloc)) {
                                        tower.SetLoc(this, tloc);
                                    } else {
                                        Assert.Test(false, "poop");
                                    }

                                    var wTower = (WOIceTower)tower;
                                    wTower.SetRequirement(req);
                                    wTower.SetIceFort(icefort as WOIceFort, mapDesc.MapTagManager);
                                    wIcefort.AddTower(tower as WOIceTower);
                                }
                            }
                        }
                    }
                };

                // Creates the player's 4x4 sell store at the requested location, asserting if the
                // spot is taken.
                Action<WorldLoc, int> placePlayers = (WorldLoc locRequested, int pIdx) => {
                    var sellStoreWoDesc = config.WODescMgr.GetWODesc("wo_sellstore_4x4", -1);

                    var so = worldObjectsMgr.CreateWorldObject(this, config, sellStoreWoDesc.Key, null, pIdx, -3,
                                                               0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;
                    if (so == null) {
                        return;
                    }

                    var loc = sellStoreWoDesc.GetPlacementLocation(locRequested, XSize, YSize);
                    if (CanPlaceTerrainObject(sellStoreWoDesc.XS, sellStoreWoDesc.YS, loc)) {
                        so.SetLoc(this, loc);
                    } else {
                        Assert.Test(false, "could not place player base");
                    }
                };

                // Filled during the boss pass and read by placeHarvestable, so bosses must be
                // handled before harvestables.
                var bossCenters = new List<WorldLoc>();
                var bossFortWoDesc = config.WODescMgr.GetWODesc("wo_icefortress", 0);
                // Kept as a square so the distance checks below can compare against
                // DistanceSquared without a square root.
                var bossCreepSqr = bossFortWoDesc.CreepRadius * bossFortWoDesc.CreepRadius;

                // Tries to place one harvestable at angle theta and distance dist from centerLoc.
                // It gives up silently if the spot is inside a boss's creep radius, next to an ice
                // tower or crystal, or occupied.
                Action<WorldLoc, WODesc, double, double> placeHarvestable = (centerLoc, woDesc, theta, dist) => {
                    var loc = new WorldLoc(centerLoc.X + (float)(dist * Math.Cos(theta)),
                                           centerLoc.Y + (float)(dist * Math.Sin(theta)));
                    loc = woDesc.GetPlacementLocation(loc, XSize, YSize);

                    foreach (var bloc in bossCenters) {
                        if (loc.DistanceSquared(bloc) < bossCreepSqr) {
                            return;
                        }
                    }
                    // The object is created before the fit checks, so a rejected one is set to
                    // DeadAndDone rather than left in the world.
                    var worldObj =
                            worldObjectsMgr.CreateWorldObject(this, config, woDesc.Key, null, -1, -3,
                                                              0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as
                            TerrainObject;
                    if (worldObj == null) {
                        return;
                    }

                    var needsMove = false;
                    var cardinalCells = GetCardinalCells(loc);
                    foreach (var cell in cardinalCells) {
                        var objNearby = cell.TerrainObject;
                        if (objNearby == null) {
                            continue;
                        }

                        if (objNearby is WOIceTower || objNearby.WODescPackage.Key == crystal.Key) {
                            needsMove = true;
                            break;
                        }
                    }

                    if (needsMove || !CanPlaceTerrainObject(woDesc.XS, woDesc.YS, loc)) {
                        worldObj.WorldObjectState = WorldObjectState.DeadAndDone;
                        return;
                    }
                    worldObj.SetLoc(this, loc);

                    // A placed tree gets a second tree in a random one of the four neighbouring
                    // cells; if no neighbour passes the same checks, the extra tree is marked
                    // DeadAndDone.
                    if (woDesc == wood) {
                        worldObj = worldObjectsMgr.CreateWorldObject(this, config, woDesc.Key, null, -1, -3,
                                                                     0, false, allowTutorialHighlight: worldBuildingFlags != WorldBuildingFlags.PlaceAll) as TerrainObject;
                        if (worldObj == null) {
                            return;
                        }

                        var idxs = new[] { 0, 1, 2, 3 };
                        shuffle(idxs);
                        foreach (var idx in idxs) {
                            WorldLoc aloc;
                            switch (idx) {
                                case 0:
                                    aloc = new WorldLoc(loc.X + 1, loc.Y);
                                    break;
                                case 1:
                                    aloc = new WorldLoc(loc.X - 1, loc.Y);
                                    break;
                                case 2:
                                    aloc = new WorldLoc(loc.X, loc.Y + 1);
                                    break;
                                default:
                                    aloc = new WorldLoc(loc.X, loc.Y - 1);
                                    break;
                            }

                            aloc = woDesc.GetPlacementLocation(aloc, XSize, YSize);

                            needsMove = false;
                            cardinalCells = GetCardinalCells(aloc);
                            foreach (var cell in cardinalCells) {
                                var objNearby = cell.TerrainObject;
                                if (objNearby == null) {
                                    continue;
                                }

                                if (objNearby is WOIceTower || objNearby.WODescPackage.Key == crystal.Key) {
                                    needsMove = true;
                                    break;
                                }
                            }
                            if (!needsMove) {
                                if (CanPlaceTerrainObject(woDesc.XS, woDesc.YS, aloc)) {
                                    worldObj.SetLoc(this, aloc);
                                    return;
                                }
                            }
                        }

                        worldObj.WorldObjectState = WorldObjectState.DeadAndDone;
                    }
                };

                // Slots cover bosses and active players, matching the player indices used below,
                // where bosses take 0 to bossCount-1 and players follow.
                var numPlayerSlots = mapDesc.MapBossDescs.Count;
                foreach (var playerDesc in mapDesc.MapPlayerDescs) {
                    if (playerDesc.MapPlayerDescType == MapPlayerDescType.Inactive) {
                        continue; // ghost player
                    }

                    numPlayerSlots++;
                }

                // The major resource types are dealt out evenly over the slots and then shuffled.
                // With 2 bosses and 3 active players there are 5 slots holding [0,1,2,0,1] in
                // random order.
                var majors = new int[numPlayerSlots];
                for (var i = 0; i < majors.Length; i++) {
                    majors[i] = i % woDescs.Length;
                }
                shuffle(majors);

                // Places a player's resource rings. The major resource comes from majors, and the
                // other two types fill the minor and third roles in random order.
                Action<WorldLoc, int> placeHarvestables = (centerLoc, pIdx) => {
                    var majorIdx = 0;
                    if (pIdx < majors.Length) {
                        majorIdx = majors[pIdx];
                    }

                    var minorIdx = majorIdx;
                    var thirdIdx = majorIdx;
                    // The two branches give the other two indices in either order. With majorIdx
                    // 2, branch 0 gives minor 3, wrapped to 0, and third 4, wrapped to 1.
                    if (rand.Next(2) == 0) {
                        minorIdx++;
                        thirdIdx += 2;
                    } else {
                        thirdIdx++;
                        minorIdx += 2;
                    }
                    if (minorIdx >= woDescs.Length) {
                        minorIdx -= woDescs.Length;
                    }
                    if (thirdIdx >= woDescs.Length) {
                        thirdIdx -= woDescs.Length;
                    }

                    var majorResourceDesc = woDescs[majorIdx];
                    var minorResourceDesc = woDescs[minorIdx];
                    var thirdResourceDesc = woDescs[thirdIdx];

                    // Players is indexed by pIdx, so the index here must be a player slot and not
                    // a boss one.
                    Game.Players[pIdx].MajorGoodSource = majorResourceDesc.Key;
                    Game.Players[pIdx].MinorGoodSource = minorResourceDesc.Key;

                    var lastRingRadius = 0f;
                    // The rings are read in order, and each must have a larger radius than the
                    // last ring used; any other is skipped.
                    var ringInfos = config.RingInfos[mapDesc.WorldBuildingKey];
                    foreach (var ringInfo in ringInfos) {
                        if (ringInfo.Radius <= lastRingRadius) {
                            continue;
                        }

                        var numCrystals = ringInfo.NumCrystals;
                        var numStones = ringInfo.NumStone;

                        var numMajorResource = 0;
                        var numMinorResource = 0;
                        var numThirdResource = 0;

                        // Each count depends on which of the three types fills that role, since
                        // the ring data holds a separate count per type per role.
                        if (majorResourceDesc == water) {
                            numMajorResource = ringInfo.NumMajorIfWater;
                        }
                        if (majorResourceDesc == food) {
                            numMajorResource = ringInfo.NumMajorIfFood;
                        }
                        if (majorResourceDesc == wood) {
                            numMajorResource = ringInfo.NumMajorIfWood;
                        }

                        if (minorResourceDesc == water) {
                            numMinorResource = ringInfo.NumMinorIfWater;
                        }
                        if (minorResourceDesc == food) {
                            numMinorResource = ringInfo.NumMinorIfFood;
                        }
                        if (minorResourceDesc == wood) {
                            numMinorResource = ringInfo.NumMinorIfWood;
                        }

                        if (thirdResourceDesc == water) {
                            numThirdResource = ringInfo.NumThirdIfWater;
                        }
                        if (thirdResourceDesc == food) {
                            numThirdResource = ringInfo.NumThirdIfFood;
                        }
                        if (thirdResourceDesc == wood) {
                            numThirdResource = ringInfo.NumThirdIfWood;
                        }

                        var ringList = new[] {
                            new RingPlacementHelper(crystal, numCrystals, rand.NextDouble()),
                            new RingPlacementHelper(stone, numStones, rand.NextDouble()),
                            new RingPlacementHelper(majorResourceDesc, numMajorResource, rand.NextDouble()),
                            new RingPlacementHelper(minorResourceDesc, numMinorResource, rand.NextDouble()),
                            new RingPlacementHelper(thirdResourceDesc, numThirdResource, rand.NextDouble()),
                        };

                        var totalNum = ringList.Sum(h => h.NumTotal);
                        for (var i = 0; i < totalNum; i++) {
                            // Picks the helper whose next slot is soonest, with ties going to the
                            // earlier entry, and then moves that helper to a random point in its
                            // next 1/NumTotal interval. This interleaves the goods in proportion
                            // to their counts around the ring.
                            var helper = ringList.Aggregate((a, b) => (a.NextValue <= b.NextValue) ? a : b);
                            helper.NumSoFar++;
                            helper.NextValue = (helper.NumSoFar + rand.NextDouble()) / helper.NumTotal;

                            // Item i gets a random angle within the i-th of totalNum equal
                            // sectors, so the items go once around the circle.
                            var theta = 2 * Math.PI * (rand.NextDouble() + i) / totalNum;
                            // The distance is uniform between the previous ring's radius and this
                            // one, so each ring fills an annulus.
                            var dist = lastRingRadius + (ringInfo.Radius - lastRingRadius) * rand.NextDouble();

                            placeHarvestable(centerLoc, helper.Good, theta, dist);
                        }
                        lastRingRadius = ringInfo.Radius;
                    }
                };

                var centers = new List<HarvestCenter>();

                // Player indices start after the boss indices, matching the slot layout behind
                // majors.
                var playerIndex = mapDesc.MapBossDescs.Count;
                foreach (var playerDesc in mapDesc.MapPlayerDescs) {
                    if (playerDesc.MapPlayerDescType == MapPlayerDescType.Inactive) {
                        continue; // ghost player
                    }

                    var buildingLoc = mapDesc.MapTagManager.GetLocFromTag(playerDesc.LocationTag);

                    // On a full player build the base is created at the map tag. Otherwise an
                    // existing sell store or mounted prince owned by this index serves as the
                    // harvest centre, and players with neither get no resources.
                    if (0 != (worldBuildingFlags & WorldBuildingFlags.PlacePlayers)) {
                        placePlayers(buildingLoc, playerIndex);
                        centers.Add(new HarvestCenter {
                            Loc = buildingLoc,
                            PlayerIndex = playerIndex
                        });
                    } else {
                        var so = worldObjectsMgr.AllWorldObjects.Find(wo => wo.PlayerIndex == playerIndex &&
                                                                            ((wo.WODesc.Type == "wotype_sellstore") || (wo.WODesc.Key == "wo_mounted_prince")));
                        if (so != null) {
                            centers.Add(new HarvestCenter {
                                Loc = so.Loc,
                                PlayerIndex = playerIndex
                            });
                        }
                    }

                    playerIndex++;
                }

                // Bosses take indices from 0 upward, matching the ownership given to their
                // fortresses.
                playerIndex = 0;
                foreach (var bossDesc in mapDesc.MapBossDescs) {
                    var bossLoc = mapDesc.MapTagManager.GetLocFromTag(bossDesc.LocationTag);
                    // If either boss flag is set, placeBosses runs at the map tag and decides for
                    // itself which parts to create. Otherwise an existing fortress with this index
                    // is found, so its location can still keep harvestables out of its creep.
                    if (0 != (worldBuildingFlags & (WorldBuildingFlags.PlaceMajorBosses | WorldBuildingFlags.PlaceMiniBosses))) {
                        placeBosses(bossDesc, bossLoc, playerIndex, worldBuildingFlags);
                        bossCenters.Add(bossLoc);
                    } else {
                        var bfort = worldObjectsMgr.AllWorldObjects.Find(wo => wo.PlayerIndex == playerIndex && wo.WODesc.Key == "wo_icefortress");
                        if (bfort != null) {
                            if (0 != (worldBuildingFlags & WorldBuildingFlags.PlaceMiniBosses)) {
                                placeBosses(bossDesc, bfort.Loc, playerIndex, worldBuildingFlags);
                            }
                            bossCenters.Add(bfort.Loc);
                        }
                    }

                    playerIndex++;
                }

                // Harvestables are placed last so that bossCenters is full and the towers and
                // crystals they must avoid are already on the grid.
                if (0 != (worldBuildingFlags & WorldBuildingFlags.PlaceHarvestables)) {
                    foreach (var center in centers) {
                        placeHarvestables(center.Loc, center.PlayerIndex);
                    }
                }

                return true;
            } catch (Exception) {
                if (errorLog != null) {
                    // The message carries the map key and the seed needed to rebuild the same
                    // world.
                    errorLog.WriteError(string.Format("World building failure (mapkey: {0} seed: {1}", mapDesc.Key, t));
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh square world for the map: it sizes the grids, flags the creep grid for
        /// recomputation, and then places everything with PlaceAll.
        /// </summary>
        public bool Create(Config config, MapDesc mapDesc, WorldObjectsMgr worldObjectsMgr, ErrorLog errorLog) {
            var worldSize = GetWorldSizeFromMapSize(mapDesc.MapSize);
            SetupGrid(worldSize, worldSize);
            CreepGrid.NeedsUpdate = true;

            var result = BuildWorld(config, mapDesc, worldObjectsMgr, WorldBuildingFlags.PlaceAll, errorLog);

            return result;
        }
    }
}
