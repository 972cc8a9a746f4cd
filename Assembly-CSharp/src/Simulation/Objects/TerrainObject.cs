/*
 * Gives a placed world object its map location, creep-cell ownership and save and edit state.
 * SetLoc subscribes OnActiveStateChanged to every creep cell under the object's footprint, then
 * calls SetLocInternal, which registers the object with the world's terrain grid and raises the
 * location-changed event. Die and SetLoc detach the object first by passing null to
 * SetLocInternal. TerrainOwner is the player index shared by all those cells, or -1, and it drives
 * PlayerIndex, IsFrozen and UnfrozenBy. Save and Load must keep the same field order, and Load
 * branches on save versions; harvestables stop early in both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using String = System.String;

namespace LanleVo.Simulation
{
    public class TerrainObject : WorldObject
    {
        /// <summary>
        /// Null while the object is off the map; SetLocInternal stores a clone of the value it is
        /// given, never the caller's instance.
        /// </summary>
        public override WorldLoc Loc { get; protected set; }

        public float ObjectRenderHeight { get; set; }

        /// <summary>
        /// Goes through the virtual GetCreepRadius, so subclass overrides apply here but not where
        /// WODesc.CreepRadius is read directly.
        /// </summary>
        public int CreepRadius => GetCreepRadius();

        private event OnNeedsModifierRecompute OnNeedsModifierRecompute;

        /// <summary>
        /// Creep cells under the footprint, filled by SetLoc. It stays null until SetLoc first runs
        /// for a non-ghost, and IsFrozen and UnfrozenBy treat null differently from an empty list.
        /// </summary>
        private List<CreepGridCell> CreepGridCells { get; set; }

        public void AddOnNeedsModifierRecomputeHandler(OnNeedsModifierRecompute onNeedsModifierRecompute) => OnNeedsModifierRecompute += onNeedsModifierRecompute;

        public void TriggerNeedsModifierRecompute() => OnNeedsModifierRecompute?.Invoke();

        /// <summary>
        /// Cells returned by world.SetTerrainObject for the current location; set to null when the
        /// object leaves its location.
        /// </summary>
        public List<TerrainObjectGridCell> TerrainObjectGridCells { get; private set; }

        public bool Locked { get; private set; }

        public bool LockedRotation { get; private set; }

        public int EditMarker { get; set; }

        /// <summary>
        /// Saved and loaded with the object, and reset by OnActiveStateChanged when the footprint
        /// owner no longer matches PlayerIndex.
        /// </summary>
        public bool HasBeenCreepProcessed { get; private set; }

        public void SetHasBeenCreepProcessed() => HasBeenCreepProcessed = true;
        public void ClearHasBeenCreepProcessed() => HasBeenCreepProcessed = false;


        /// <summary>
        /// Raised from OnActiveStateChanged, which each subscribed creep cell calls.
        /// </summary>
        private event Action<World> OnCreepStateChanged;
        /// <summary>
        /// Raised with ObjectID each time SetLocInternal puts the object at a new non-null
        /// location.
        /// </summary>
        protected event Action<int> OnLocationChanged;

        public void AddActiveStateChangeHandler(Action<World> handler) => OnCreepStateChanged += handler;
        public void RemoveActiveStateChangeHandler(Action<World> handler) => OnCreepStateChanged -= handler;


        /// <summary>
        /// A negative base index falls back to the terrain owner. For example, a base of -1 on
        /// cells all owned by player 2 gives 2, while a base of 3 stays 3 whatever the cells say.
        /// </summary>
        public override int PlayerIndex => base.PlayerIndex < 0 ? TerrainOwner : base.PlayerIndex;


        /// <summary>
        /// Cached result of GetMaxHarvests, valid while the global modifier state equals
        /// _lastModifierState.
        /// </summary>
        private int _lastHarvestValue;
        /// <summary>
        /// Starts at -1, so the first GetMaxHarvests call computes a value unless the global state
        /// is itself -1.
        /// </summary>
        private int _lastModifierState = -1;

        public TerrainObject()
        {
            ObjectRenderHeight = 0;
        }

        /// <summary>
        /// Returns the player index shared by every footprint cell. It is -1 when the list is null
        /// or empty or when any cell differs. For example, owners 1,1,1 give 1, and owners 1,1,2
        /// give -1.
        /// </summary>
        public int TerrainOwner
        {
            get
            {
                if (CreepGridCells == null || CreepGridCells.Count == 0)
                    return -1;

                var cell = CreepGridCells[0];

                for (var i = 1; i < CreepGridCells.Count; ++i)
                {
                    if (cell.PlayerIndex != CreepGridCells[i].PlayerIndex)
                    {
                        return -1;
                    }
                }

                return cell.PlayerIndex;
            }
        }

        /// <summary>
        /// Each creep cell the object subscribed to in SetLoc calls this. When the base index is
        /// negative, PlayerIndex equals TerrainOwner, so the flag is only cleared for objects with
        /// their own owner.
        /// </summary>
        protected virtual void OnActiveStateChanged(World world)
        {
            OnCreepStateChanged?.Invoke(world);

            if (TerrainOwner != PlayerIndex)
                HasBeenCreepProcessed = false;
        }


        /// <summary>
        /// cycleIncrement is not used here. The result is false while frozen or when ObjectID is
        /// negative.
        /// </summary>
        public virtual bool ModifiersActive(int cycleIncrement)
        {
            if (IsFrozen())
                return false;

            return ObjectID >= 0;
        }


        /// <summary>
        /// Recomputes only when the global modifier state changes. A change in PlayerIndex or Loc
        /// alone returns the cached value.
        /// </summary>
        public int GetMaxHarvests(Game game)
        {
            if (WODesc.HarvestingDesc == null)
                return 0;

            var modifierState = game.WorldObjectsMgr.GlobalModifierState;
            if (modifierState != _lastModifierState)
            {
                var maxHarvests = WODesc.HarvestingDesc.MaxHarvests.GetCurrValue(game.World, PlayerIndex, Loc, game.CurrCycleIncrement);

                _lastHarvestValue = maxHarvests;
                _lastModifierState = modifierState;
            }

            return _lastHarvestValue;
        }




        public virtual float GetGoodValueBonus()
        {
            return WODesc.GoodValueBonusPercent;
        }

        /// <summary>
        /// Subclasses may override this; MeltingPotential and CreepRadius use it.
        /// </summary>
        public virtual int GetCreepRadius() => WODesc.CreepRadius;


        public void SetLocked(bool onoff)
        {
            Locked = onoff;
        }

        public void SetLockedRotation(bool onoff)
        {
            LockedRotation = onoff;
        }

        /// <summary>
        /// Modifiers are applied after the base post-load, so they see the loaded object state.
        /// </summary>
        public override void PostLoad(Config config, World world)
        {
            base.PostLoad(config, world);

            ApplyModifiers(config);
        }

        /// <summary>
        /// The creep grid is flagged and then updated at once, but only for player 0 or for objects
        /// that spread creep.
        /// </summary>
        public void OnPlacedByPlayer(Game game, Player player)
        {
            Assert.Test(!IsGhost, "!IsGhost");          // This only gets called for player-placed objects
            Assert.Test(ObjectID != WorldObjectID.Unassigned, "ObjectID != WorldObjectID.Unassigned");      // We must have an ID

            ApplyModifiers(game.Config);

            if (player.PlayerIndex == 0 || WODesc.CreepRadius > 0)
            {
                game.World.CreepGrid.NeedsUpdate = true;
                game.World.CreepGrid.Update(game);
            }
        }

        /// <summary>
        /// The modifier state is ticked once before each listed modifier attaches to this object;
        /// nothing happens when the description has no modifiers.
        /// </summary>
        void ApplyModifiers(Config config)
        {
            if (WODesc.Modifiers != null)
            {
                TickModifierState();

                foreach (var item in WODesc.Modifiers)
                {
                    item.AddModifier(config, this);
                }
            }
        }


        public virtual void OnAddedToWorld(Game game)
        {
        }



        /// <summary>
        /// Only real, ID-assigned objects refresh the creep grid, and only when they spread creep,
        /// are tutorial objects or carry modifiers.
        /// </summary>
        public void OnRemovedFromWorld(Game game)
        {
            if (!IsGhost && ObjectID != WorldObjectID.Unassigned)
            {
                if (WODesc.CreepRadius > 0 || IsTutorialObject || WODesc.Modifiers!= null)
                {
                    game.World.CreepGrid.NeedsUpdate = true;
                    game.World.CreepGrid.Update(game);
                }
            }
        }

        public virtual MovementConnector MovementConnect => null;

        /// <summary>
        /// Returns null rather than an empty array when there is no connector or nothing is on it,
        /// so callers test for null only.
        /// </summary>
        public DynamicObject[] GetDynamicObjectsHere()
        {
            if (MovementConnect == null)
                return null;

            if (MovementConnect.CurrDynaObjects.Length == 0)
                return null;

            return MovementConnect.CurrDynaObjects;
        }


        /// <summary>
        /// The checks run in order, so a ghost or an object with PlayerIndex 0 is unfrozen even
        /// with no creep cells. PlayerIndex 0 can also come from TerrainOwner when the base index
        /// is negative.
        /// </summary>
        public virtual bool IsFrozen()
        {
            // Ghosts are never frozen
            if (IsGhost)
                return false;

            // Objects owned by the boss are never frozen
            if (PlayerIndex == 0)
                return false;

            // If this object doesn't care about terrain ownership, then it is never frozen...
            if (CreepGridCells == null)
                return true;

            // ... otherwise, this is frozen if there is no terrain owner
            return TerrainOwner < 0;
        }


        /// <summary>
        /// Returns true when playerIndex owns every footprint cell. When TerrainOwner is -1,
        /// passing -1 also returns true.
        /// </summary>
        public bool UnfrozenBy(int playerIndex)
        {
            // Ghosts are protected 
            if (IsGhost)
                return false;

            // If this object doesn't care about terrain ownership, then it is protected
            if (CreepGridCells == null)
                return true;

            return TerrainOwner == playerIndex;
        }


        /// <summary>
        /// Tries the four directions and keeps the one whose compatible neighbour (out to in, or in
        /// to out) has the highest ObjectID. A non-rotatable object returns 0 before any location
        /// check.
        /// </summary>
        public virtual int GetBestRotation(Game game, WorldLoc loc, int fallbackRotation)
        {
            int r = fallbackRotation;
            // If we can't rotate, return 0
            if (!WODesc.CanRotate)
                return 0;

            // If we don't know the location, return the fallback rotation
            if (loc == null)
                return r;

            // If we have no movement connector, return the fallback rotation
            if (MovementConnect == null)
                return r;

            // The location must lie inside the world bounds before the movement-grid lookup.
            Assert.Test(loc.X >= 0);
            Assert.Test(loc.Y >= 0);
            Assert.Test(loc.X < game.World.XSize);
            Assert.Test(loc.Y < game.World.YSize);

            MovementGridCell mgcell = game.World.MovementGrid.GetCellFromLoc(loc.X, loc.Y);
            // bad location... (default to 2 whatever that is), not sure this could happen, but this logic was here before
            if (mgcell == null)
                return 2;

            // Find the best rotation...
            int bestRank = -1;
            for (int i = 0; i < 4; i++)
            {
                var test = MovementConnect.CanConnect(game.World.MovementGrid, mgcell, i);
                if (test == null)   // this direction isn't available...
                    continue;

                // Check so that our connectors can connect
                if (   (MovementConnect.ConnectsOut && test.ConnectsIn)
                       || (MovementConnect.ConnectsIn && test.ConnectsOut))
                {
                    // Because the test is >=, a tie goes to the later direction. For example,
                    // neighbours with ID 5 at directions 1 and 3 give 3. With bestRank starting at
                    // -1, any connected neighbour with ID -1 or more wins.
                    if (test.TerrainObject.ObjectID >= bestRank)
                    {
                        r = i;
                        bestRank = test.TerrainObject.ObjectID;
                    }
                }
            }
            return r;
        }


        // note, this doesn't check the actual map to see if the terrain is here as well
        public bool IsAdjacentToLocation(World world, WorldLoc loc)
        {
            // A null world or an off-map object counts as not adjacent.
            if (world == null)  // won't hit this unless there are data errors need to remove redundant call somewhere
                return false;
            if (Loc == null)
                return false;

            // These are offsets from the footprint centre. XS 3 gives x = -1, 0, 1, and XS 2 gives
            // x = -0.5, 0.5, straddling the centre.
            float halfXS = (WODesc.XS - 1) / 2f;
            float halfYS = (WODesc.YS - 1) / 2f;

            for (float x = -halfXS; x <= halfXS; x++)
            {
                for (float y = -halfYS; y <= halfYS; y++)
                {
                    WorldLoc test = new WorldLoc(Loc.X + x, Loc.Y + y);
                    test.Normalize(world.XSize, world.YSize);
                    WorldLoc diff = test.Diff(loc, world);
                    diff.X = Math.Abs(diff.X);
                    diff.Y = Math.Abs(diff.Y);
                    // The Manhattan distance is truncated to int, so the tile itself (0) and
                    // diagonals (2) are excluded, but a distance of 1.5 still counts as adjacent.
                    if ((int)(diff.X + diff.Y) == 1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An object already DeadAndDone is skipped. Otherwise it leaves the terrain grid and its
        /// creep subscriptions before the base Die runs.
        /// </summary>
        public override void Die(Game game)
        {
            if (WorldObjectState == WorldObjectState.DeadAndDone)
                return;

            SetLocInternal(game.World, null);
            base.Die(game);
        }


        /// <summary>
        /// EditLoad reads the same order: Locked, LockedRotation, UseDialogInfo, then the dialog
        /// only when that flag is set.
        /// </summary>
        public virtual void EditSave(Serializer serializer)
        {
            serializer.Add(Locked);
            serializer.Add(LockedRotation);

            serializer.Add(UseDialogInfo);
            if (UseDialogInfo)
            {
                Assert.Test(DialogInfo != null, "DialogInfo != null");
                DialogInfo.EditSave(serializer);
            }
        }

        public virtual void EditLoad(Serializer serializer)
        {
            Locked = serializer.GetBoolean();
            LockedRotation = serializer.GetBoolean();

            UseDialogInfo = serializer.GetBoolean();
            if (!UseDialogInfo)
            {
                DialogInfo = null;
            }
            else
            {
                DialogInfo = new DialogInfo();
                DialogInfo.EditLoad(serializer);
            }
        }

        /// <summary>
        /// Writes X and Y, then, for non-harvestables, rotation, processed flag and the two lock
        /// flags. Load reads them back in the same order. No has-location flag is written, so Loc
        /// must be set.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);

            Assert.Test(Loc != null, "Saving terrain object with null loc?");
            serializer.Add(Loc.X);
            serializer.Add(Loc.Y);

            if (this is WOHarvestable)
                return; // Harvestables put their data after the loop counter data, and hence need their save routine to resume from there.

            serializer.Add(Rotation);
            serializer.Add(HasBeenCreepProcessed);
            serializer.Add(Locked);
            serializer.Add(LockedRotation);
        }


        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);

            // There may be no loc!
            var hasLoc = true;
            // Only saves older than SaveVersionLocationlessObjects carry a has-location flag;
            // newer saves always have X and Y.
            if (serializer.SaveVersion < SaveVersion.SaveVersionLocationlessObjects)
            {
                hasLoc = serializer.GetBoolean();
            }

            if (hasLoc == false)
            {
                Loc = null;
                // An object saved without a location loads as already dead.
                WorldObjectState = WorldObjectState.DeadAndDone;
            }
            else
            {
                var x = serializer.GetFloat();
                var y = serializer.GetFloat();

                var loc = new WorldLoc(x, y);

                // With a world, SetLoc hooks up the creep cells and terrain grid. Without one,
                // only Loc is stored.
                if (world != null)
                {
                    SetLoc(world, loc);
                }
				else
				{
					Loc = loc; // needed for converting savefiles (see Map.FromSavePortal)
				}
            }

            // The harvestable early exit applies only to newer saves; older harvestable records
            // still continue through the reads below.
            if (serializer.SaveVersion >= SaveVersion.SaveVersionLocationlessObjects && this is WOHarvestable)
                return; // Harvestables put their data after the loop counter data, and hence need their save routine to resume from there.

            // Older saves hold an extra location record that is read and discarded to keep the
            // stream position aligned.
            if (serializer.SaveVersion < SaveVersion.ReduceWorldObjSize)
            {
                var oldLoc = new WorldLoc();
                oldLoc.Load(serializer);
            }

            SetRotation(world, serializer.GetInt());

            if (serializer.SaveVersion >= SaveVersion.SaveCreepGrid)
            {
                HasBeenCreepProcessed = serializer.GetBoolean();
            }

            if (serializer.SaveVersion >= SaveVersion.AddedLockedStateForTOs)
            {
                Locked = serializer.GetBoolean();
                LockedRotation = serializer.GetBoolean();
            }

            // Dialog data is stored here only in saves inside this version range; outside it,
            // nothing more is read.
            if (serializer.SaveVersion >= SaveVersion.DialogInfoAddedToTerrainObject && serializer.SaveVersion < SaveVersion.DialogInfoMovedToWorldObject)
            {
                UseDialogInfo = serializer.GetBoolean();
                if (!UseDialogInfo)
                {
                    DialogInfo = null;
                }
                else
                {
                    DialogInfo = new DialogInfo();
                    DialogInfo.Load(serializer);
                }
            }
        }

        /// <summary>
        /// Returns null for indestructible, locked or off-map objects. Loc is cloned so that later
        /// moves don't alter the snapshot.
        /// </summary>
        public virtual TerrainObjectSnapshot GenerateSnapshot()
        {
            if (!WODesc.CanDestroy)
                return null;

            // landmarks/mines, etc. don't respawn with modifications
            if (Locked || LockedRotation)
                return null;

            if (Loc == null)
                return null;

            return new TerrainObjectSnapshot
            {
                Loc = Loc.Clone(),
                Rotation = Rotation,
                WOKey = WODesc.Key
            };
        }


        // For right now, objects always drop on their creep ball, so we don't need the creep ball state change handlers...
        public void AddLocationChangeHandler(Action<int> handler) => OnLocationChanged += handler;
        public void RemoveLocationChangeHandler(Action<int> handler) => OnLocationChanged -= handler;


        /// <summary>
        /// Ghosts get only a copy of the location, with no terrain-grid or creep registration.
        /// </summary>
        public override void SetLoc(World world, WorldLoc value)
        {
            Assert.Test(value != null);

            // Reference!  No sweat...
            if (IsGhost)
            {
                Loc = value.Clone();
                return;
            }

            // The list is created on first use and reused after that.
            if (CreepGridCells == null)
                CreepGridCells = new List<CreepGridCell>();
            // This detaches the object from its old position and creep cells, but SetLocInternal
            // leaves Loc set when given null.
            SetLocInternal(world, null);
            // Clearing Loc makes the final SetLocInternal see no old location. Otherwise it could
            // skip an unchanged location, or clear the creep list just rebuilt below and
            // unsubscribe from it.
            Loc = null;
            CreepGridCells.Clear();

            // Make sure that we correctly register for creep events on ALL of the creep tiles that our object will possibly affect
            if (world.Game.GameDescription.Version < RulesVersion.Version670TerrainObjectOwners)
            {
                // Older rules versions subscribe only to the cell under the centre; the cast
                // truncates the coordinates.
                var creepGridCell = world.CreepGrid.GetCell((int)value.X, (int)value.Y);
                Assert.Test(creepGridCell != null);

                creepGridCell.AddActiveStateChangeHandler(OnActiveStateChanged);
                CreepGridCells.Add(creepGridCell);
            }
            else
            {
                // Add a creep state change handler for every creep cell that I can be on top of...
                var halfXS = (WODesc.XS - 1) / 2f;
                // This uses the same footprint enumeration as IsAdjacentToLocation, so a 2 by 3
                // footprint subscribes to 6 cells.
                var halfYS = (WODesc.YS - 1) / 2f;
                for (float x = -halfXS; x <= halfXS; x++)
                {
                    for (float y = -halfYS; y <= halfYS; y++)
                    {
                        var test = new WorldLoc(value.X + x, value.Y + y);
                        test.Normalize(world.XSize, world.YSize);
                        var creepGridCell = world.CreepGrid.GetCell((int) test.X, (int) test.Y);
                        Assert.Test(creepGridCell != null);

                        creepGridCell.AddActiveStateChangeHandler(OnActiveStateChanged);
                        CreepGridCells.Add(creepGridCell);
                    }
                }
            }

            // This sends us on our way (puts us onto the grid, which triggers appropriate events and serialization...
            SetLocInternal(world, value);
        }

        /// <summary>
        /// Moving from null to null, or to an equal location, does nothing. Otherwise the old
        /// location is removed from the world and its creep handlers are dropped, then the new
        /// location is cloned, registered and announced. This method never adds creep handlers;
        /// SetLoc does that.
        /// </summary>
        private void SetLocInternal(World world, WorldLoc value)
        {
            // Nothing to do if the location doesn't change
            if (Loc == null)
            {
                if (value == null)
                    return;
            }
            else if (value != null && value.Equals(Loc))
            {
                return;
            }

            // If we had an old loc, pull ourselves out of our grid and remove from terrain
            if (Loc != null)
            {
                world.ClearTerrainObject(this, Loc);

                TerrainObjectGridCells = null;
                if (CreepGridCells != null)
                {
                    foreach (var creepGridCell in CreepGridCells)
                    {
                        creepGridCell.RemoveActiveStateChangeHandler(OnActiveStateChanged); 
                    }
                    CreepGridCells.Clear();
                }
            }


            // If we have a new loc, go onto grid, add to terrain, and get my terrain cells
            if (value != null)
            {
                Loc = value.Clone();

                // Re-calculate our terrain grid cells
                TerrainObjectGridCells = world.SetTerrainObject(this, value);

                // Notify people that we changed locations
                // (Client Terrain.cs uses this)
                if (OnLocationChanged != null)
                    OnLocationChanged(ObjectID);
            }
        }

        /// <summary>
        /// Tutorial objects scale the radius to two thirds with integer division: radius 4 gives
        /// 8/3 = 2, and radius 1 gives 0. The result is NumRad at that radius, minus 1 unless creep
        /// affects the object itself, so the radius must be a valid NumRad index.
        /// </summary>
        public int MeltingPotential(Game game)
        {
            int potential = GetCreepRadius();
            
            if(IsTutorialObject)
            {
                potential = (potential * 2)/3;
            }

            return (game.Config.NumRad[potential] - (WODesc.CreepAffectsSelf ? 0 : 1));
            
        }

        /// <summary>
        /// Each rotation step turns the offset a quarter turn. For example, (1,0) becomes (0,1) at
        /// rotation 1, (-1,0) at 2 and (0,-1) at 3. Any other rotation returns a new default
        /// WorldLoc.
        /// </summary>
        protected WorldLoc RotateOffset(WorldLoc loc)
        {
            WorldLoc r = new WorldLoc();
            switch (Rotation)
            {
                case 0:
                    r.X = loc.X;
                    r.Y = loc.Y;
                    break;
                case 1:
                    r.X = -loc.Y;
                    r.Y = loc.X;
                    break;
                case 2:
                    r.X = -loc.X;
                    r.Y = -loc.Y;
                    break;
                case 3:
                    r.X = loc.Y;
                    r.Y = -loc.X;
                    break;
            }
            return r;
        }

        /// <summary>
        /// Draws an immediate-mode editor panel and returns true when a lock, dialog flag or
        /// message changed, then raises TriggerDialogInfoChanged for any of them. A player-index
        /// change is queued as an edit action instead of being applied, so it does not set changed.
        /// </summary>
        public virtual bool DoGUI(GUIDataHelper guiDataHelper, MapDesc mapDesc)
        {
            bool changed = false;

            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("ID: " + ObjectID);

                GUILayout.Label("PlayerIndex: " + PlayerIndex);

                GUIDataHelper.GUIBoolData playerChange = guiDataHelper.GetBoolData(this);
                if (!playerChange.Bool)
                {
                    if (GUILayout.Button("Change"))
                    {
                        playerChange.Bool = true;
                    }
                }
                else
                {
                    GUILayout.BeginVertical("box");
                    {
                        // The buttons cover indices -1 through this count minus one.
                        int highestUsedIndex = mapDesc.GetNumPlayersForPlayersArray();

                        if (GUILayout.Button("Cancel"))
                        {
                            playerChange.Bool = false;
                        }

                        for (int i = -1; i < highestUsedIndex; i++)
                        {
                            string displayString;
                            if (i < 0)
                            {
                                displayString = "World (-1)";
                            }
                            else if (i == 0)
                            {
                                displayString = "Boss (0)";
                            }
                            else
                            {
                                displayString = string.Format("Player {0}", i);
                            }

                            if (GUILayout.Button(displayString))
                            {
                                playerChange.Bool = false;
                                Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionEdit(Globals.GameInstance.LocalPlayer, EditActionType.ChangePlayerIndex, ObjectID.ToString(System.Globalization.CultureInfo.InvariantCulture), i.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                            }
                        }
                    }
                    GUILayout.EndVertical();
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("Key: " + WODesc.Key);


            if (WODesc.CanRotate)
            {
                GUILayout.BeginHorizontal();
                {
                    bool newLocked = GUILayout.Toggle(Locked, "Locked");
                    if (newLocked != Locked)
                    {
                        SetLocked(newLocked);
                        changed = true;
                    }

                    bool newLockedRotation = GUILayout.Toggle(LockedRotation, "Locked Rotation");
                    if (newLockedRotation != LockedRotation)
                    {
                        SetLockedRotation(newLockedRotation);
                        changed = true;
                    }
                }
                GUILayout.EndHorizontal();
            }

            GUILayout.BeginVertical("box");
            {
                bool useDialogs = GUILayout.Toggle(UseDialogInfo, "Use Dialogs");
                if (useDialogs != UseDialogInfo)
                {
                    UseDialogInfo = useDialogs;
                    changed = true;
                }

                if (UseDialogInfo)
                {
                    GUILayout.BeginVertical("box");
                    {
                        DialogInfo dialogInfo = DialogInfo;
                        // The three toggles act as a radio group. Only switching one on changes
                        // the type; switching the current one off changes nothing.
                        bool oldShowAlways = dialogInfo.DialogInfoType == DialogInfoType.ShowAlways;
                        bool showAlways = GUILayout.Toggle(oldShowAlways, DialogInfoType.ShowAlways.ToString());
                        if (showAlways && !oldShowAlways)
                        {
                            changed = true;
                            dialogInfo.SetDialogInfoType(DialogInfoType.ShowAlways);
                        }

                        bool oldShowMouseOver = dialogInfo.DialogInfoType == DialogInfoType.ShowOnMouseover;
                        bool showMouseOver = GUILayout.Toggle(oldShowMouseOver, DialogInfoType.ShowOnMouseover.ToString());
                        if (showMouseOver && !oldShowMouseOver)
                        {
                            changed = true;
                            dialogInfo.SetDialogInfoType(DialogInfoType.ShowOnMouseover);
                        }

                        bool oldShowOnDemand = dialogInfo.DialogInfoType == DialogInfoType.ShowOnDemand;
                        bool showOnDemand = GUILayout.Toggle(oldShowOnDemand, DialogInfoType.ShowOnDemand.ToString());
                        if (showOnDemand && !oldShowOnDemand)
                        {
                            changed = true;
                            dialogInfo.SetDialogInfoType(DialogInfoType.ShowOnDemand);
                        }


                        // The scroll view is closed with this same hasMessages value, so the begin
                        // and end calls stay paired even if Remove or Add changes the count this
                        // frame.
                        bool hasMessages = dialogInfo.Messages.Count > 0;
                        if (hasMessages)
                        {
                            GUIDataHelper.GUIScrollData scroll = guiDataHelper.GetScrollData("DialogScrollPos");
                            scroll.ScrollVector = GUILayout.BeginScrollView(scroll.ScrollVector);
                        }

                        // Removals are collected during the loop and applied afterwards, so the
                        // list isn't changed while it is being drawn.
                        var deletes = new List<int>();
                        for (int i = 0; i < dialogInfo.Messages.Count; ++i)
                        {
                            GUILayout.BeginHorizontal();
                            {
                                var newMsg = GUILayout.TextArea(dialogInfo.Messages[i], GUILayout.MaxWidth(200));
                                if (newMsg != dialogInfo.Messages[i])
                                {
                                    dialogInfo.Messages[i] = newMsg;
                                    changed = true;
                                }
                                if (GUILayout.Button("Remove"))
                                {
                                    deletes.Add(i);
                                }
                            }
                            GUILayout.EndHorizontal();
                        }

                        // Removing in reverse index order keeps earlier indices valid. For
                        // example, deletes [1,3] removes 3 and then 1.
                        for (int i = deletes.Count - 1; i >= 0; --i)
                        {
                            dialogInfo.Messages.RemoveAt(deletes[i]);
                            changed = true;
                        }

                        if (hasMessages)
                        {
                            GUILayout.EndScrollView();
                        }

                        if (GUILayout.Button("Add"))
                        {
                            dialogInfo.Messages.Add("New Message");
                            changed = true;
                        }
                    }
                    GUILayout.EndVertical();
                }
            }
            GUILayout.EndVertical();

            if (changed)
            {
                TriggerDialogInfoChanged();
            }

            return changed;
        }
    }
}
