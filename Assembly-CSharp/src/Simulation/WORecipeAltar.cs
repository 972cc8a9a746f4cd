/*
 * Implements a crafting altar with one output slot and one slot for each required ingredient of
 * its configured recipe, and turns the delivered ingredients into a crafted good. SetRecipe
 * rebuilds the ingredient slots from the recipe's good description. Dropoff places ant goods into
 * matching slots and, once every slot is filled or a junk good is accepted, switches to
 * WaitingToCraft. ProcessCraft counts down and creates the output, and Pickup hands it to an
 * adjacent ant and returns to WaitingForIngredients. Slot 0 is the output and slot i+1 maps to
 * ingredient i; ClearAllGoods empties everything on rotation, recipe change and both cycle
 * boundaries.
 */
using PlayerIOClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanleVo.Simulation
{
    /// <summary>
    /// One ingredient slot: the good key it asks for and the good an ant delivered into it, which
    /// the altar owns while it is held.
    /// </summary>
    public class RecipeAltarIngredient
    {
        public string GoodKey { get; set; }
        public Good DeliveredGood { get; private set; }
        public RecipeAltarIngredient()
        {
        }

        /// <summary>
        /// The slot must be empty and the good must have no owner; the good is then attached to the
        /// given owner at the given slot number.
        /// </summary>
        public void SetGood( Good good, WorldObject owner, int slot )
        {
            Assert.Test(good != null, "good != null");
            Assert.Test( DeliveredGood == null );
            Assert.Test( good.Owner == null );
            DeliveredGood = good;
            DeliveredGood.SetOwner( owner, slot, MoveType.Linear, 0.2f, 0.0f );
        }

        public void ClearGood()
        {
            if (DeliveredGood != null)
            {
                DeliveredGood.ClearOwner();
                DeliveredGood = null;
            }
        }
    }

    public class WORecipeAltar : WOBlankRecipeAltar, GoodContainer, Carrier, GoodDropoff, GoodPickup
    {
        public const string CUSTOM_DATA_DELIM = "|";
        /// <summary>
        /// -1 matches no rotation, so the first adjacency check computes the output position.
        /// </summary>
        private int _lastRotation = -1;
        private string _outputGoodKey;
        private string _outputGoodSubKey;
        private int _outputGoodLevel;
        private GoodDesc _outputGoodDesc;
        /// <summary>
        /// One entry per required unit of each recipe ingredient, in recipe order; rebuilt by
        /// SetRecipe.
        /// </summary>
        private readonly List<RecipeAltarIngredient> _ingredients;
        private CraftingStationBlock _output;
        private WorldLoc _lastOutputPos;
        public enum State
        {
            WaitingForIngredients,
            WaitingToCraft,
            WaitingForPickup,
        }
        public WORecipeAltar.State CraftingState { get; private set; }
        /// <summary>
        /// Beats left before ProcessCraft makes the output; set to MoveCost by the dropoff that
        /// completes the inputs.
        /// </summary>
        private int CraftingBeats { get; set; }
        /// <summary>
        /// Incremented on every SetRecipe call, including the one made in PostLoad.
        /// </summary>
        public int RecipeSetCount { get; private set; }
        public int CraftedGoodsCount { get; private set; }
        /// <summary>
        /// Copied from the output description; lets an unmatched good start a junk craft.
        /// </summary>
        private bool AllowJunk { get; set; }
        public bool LockedRecipe { get; private set; }

        public WORecipeAltar()
            : base()
        {
            RecipeSetCount = 0;
            CraftedGoodsCount = 0;
            CraftingState = State.WaitingForIngredients;
            _ingredients = new List<RecipeAltarIngredient>();
            _output = new CraftingStationBlock();
            _outputGoodKey = string.Empty;
            _outputGoodSubKey = string.Empty;
            _outputGoodLevel = 0;
            _outputGoodDesc = null;
        }

        public override WorldObjectMetadata GetMetadata()
        {
            WorldObjectMetadata metadata = base.GetMetadata();
            // Packs the recipe as key|sub|level, the three-part format that Init splits back.
            metadata.CustomData = _outputGoodKey + CUSTOM_DATA_DELIM + _outputGoodSubKey + CUSTOM_DATA_DELIM + _outputGoodLevel;
            return metadata;
        }

        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata,
            int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            // Puts the output slot at the object's corner: XS and YS of 3 give an offset of (-1,
            // -1).
            float halfXSize = (WODesc.XS - 1) / 2.0f;
            float halfYSize = (WODesc.YS - 1) / 2.0f;
            _output = new CraftingStationBlock
            {
                Offset = new WorldLoc(-halfXSize, -halfYSize)
            };

            if (metadata != null)
            {
                // Null metadata leaves the recipe alone, while empty custom data clears it.
                if (string.IsNullOrEmpty(metadata.CustomData))
                {
                    SetRecipe(world.Game.Config, null, null, 0);
                }
                else
                {
                    string[] customDataParts = metadata.CustomData.Split(new string[] { CUSTOM_DATA_DELIM },
                        StringSplitOptions.None);
                    SetRecipe(world.Game.Config, customDataParts[0], customDataParts[1], int.Parse(customDataParts[2]));
                }
            }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(_outputGoodKey);
            serializer.Add(_outputGoodSubKey);
            serializer.Add(_outputGoodLevel);
            serializer.Add(LockedRecipe);
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            // Recipe fields are read only for new-enough saves or for objects that are not the
            // blank-altar type; other objects keep their defaults.
            if (serializer.SaveVersion >= SaveVersion.BlankRecipeAltarsNowLoadAsRegularAltars ||
                WODesc.Type != "wotype_blank_recipe_altar")
            {
                _outputGoodKey = serializer.GetString();
                if (serializer.SaveVersion >= SaveVersion.GoodDescSubKeyAdded)
                {
                    _outputGoodSubKey = serializer.GetString();
                }
                else
                {
                    // For compatibility with older saves
                    _outputGoodSubKey = _outputGoodKey;
                }
                if (serializer.SaveVersion >= SaveVersion.MoreGoodDescLevel)
                {
                    _outputGoodLevel = serializer.GetInt();
                }
                else
                {
                    _outputGoodLevel = 0;
                }
                if (serializer.SaveVersion >= SaveVersion.RecipeAltarLock)
                {
                    // Only saves that have the lock flag set it; older ones stay unlocked.
                    LockedRecipe = serializer.GetBoolean();
                }
            }
        }

        public override void PostLoad(Config config, World world)
        {
            base.PostLoad(config, world);
            // Load only stores the keys, so this call rebuilds the ingredient slots and the output
            // description.
            SetRecipe(config, _outputGoodKey, _outputGoodSubKey, _outputGoodLevel);
        }
        public override void BeginProcessing(Game game)
        {
            // Crafting is registered with WODesc.MoveCost as its last argument, and both cycle
            // boundaries clear the altar.
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessCraft, ProcessingType.Craft, WODesc.MoveCost);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
        }

        public int DropoffPriority { get { return 2; } }


        public override int GetBestRotation(Game game, WorldLoc loc, int fallbackRotation)
        {
            int direction = fallbackRotation;
            if (loc == null) return direction;

            // Without a game instance or a local player, the fallback rotation is used.
            if (Globals.GameInstance != null &&
                Globals.GameInstance.LocalPlayer != null)
            {
                WorldLoc origin = Globals.GameInstance.LocalPlayer.GetBaseLoc( game );
                // Squared distances are compared, and the nearest ice tower replaces the player's
                // base as the origin when it is closer.
                float minDistance = origin.DistanceSquared( loc );

                // Use the closest ice tower instead if it is nearer than the base
                Assert.Test(loc.X >= 0 && loc.Y >= 0 && loc.X < game.World.XSize && loc.Y < game.World.YSize);
                MovementGridCell centerCell = game.World.MovementGrid.GetCellFromLoc(loc.X, loc.Y);
                if (centerCell == null) return direction;
                foreach (WorldObject wo in game.WorldObjectsMgr.AllWorldObjects)
                {
                    WOIceTower iceTower = wo as WOIceTower;
                    if (iceTower == null) continue;
                    float dist = iceTower.Loc.DistanceSquared(loc);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        origin = iceTower.Loc;
                    }
                }

                // The signs of the difference pick the rotation: negative X gives 3 when Y is
                // positive and 0 otherwise, and non-negative X gives 2 when Y is positive and 1
                // otherwise.
                WorldLoc diff = origin.Diff(loc, game.World);
                if (diff.X < 0)
                    return diff.Y > 0 ? 3 : 0;
                else
                    return diff.Y > 0 ? 2 : 1;
            }
            
            return direction;
        }

        public override void SetRotation(World world, int rotation)
        {
            base.SetRotation(world, rotation);
            ClearAllGoods();
        }

        public void SetLockedRecipe( bool onoff )
        {
            LockedRecipe = onoff;
        }

        private void ProcessCraft(Game game)
        {
            // Each call lowers the beats by one before anything is crafted, so with CraftingBeats
            // at 3 the fourth call crafts.
            if (CraftingState != State.WaitingToCraft) return;

            if (CraftingBeats > 0)
            {
                CraftingBeats--;
                return;
            }

            // A frozen altar waits with zero beats and crafts on the first call after it
            // unfreezes.
            if (IsFrozen()) return;

            CraftingState = State.WaitingForPickup;
            Assert.Test(_output.Good == null);
            Assert.Test(_outputGoodDesc != null);

            bool matches = DoInputsMatchRecipe();
            Assert.Test(matches || AllowJunk, "matches || AllowJunk");
            // Inputs that do not match, allowed only with AllowJunk, produce the junk package's
            // default good instead of the recipe output.
            GoodDesc actualGoodDesc = matches ? _outputGoodDesc : game.Config.GoodDescMgr.JunkPackage.GetDefaultGoodDesc();
            Assert.Test(actualGoodDesc != null, "actualGoodDesc != null");

            // Each delivered good is detached from its slot and passed to the new good as an
            // ingredient; empty slots are skipped.
            List<Good> ingredientsUsed = new List<Good>();
            foreach (var ing in _ingredients)
            {
                if (ing.DeliveredGood != null)
                {
                    ingredientsUsed.Add(ing.DeliveredGood);
                    ing.ClearGood();
                }
            }

            var crafted = game.GoodsMgr.CreateGoodCrafted(actualGoodDesc, _outputGoodLevel, ingredientsUsed, PlayerIndex, this, 
                game.CurrCycleIncrement);
            Assert.Test(crafted != null, "null good crafted");
            SetGood(crafted, 0);

            Player player = game.GetPlayerByIndex(PlayerIndex);
            // Crafting is recorded for the owning player only outside the score updater and before
            // the game ends.
            if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
            {
                Assert.Test(_output != null, "WORecipeAltar._output != null");
                Assert.Test(_output.Good != null, "WORecipeAltar._output.Good != null");
                player.AddGoodTrackingEvent(GoodTrackingEvent.Crafted, _output.Good.GoodDesc, null, null, game.CyclesToCredit);
            }

            CraftedGoodsCount++;
        }

        private void ProcessBeginCycle(Game game)
        {
            // The crafted count covers one cycle.
            CraftedGoodsCount = 0;
            ClearAllGoods();
        }

        private void ProcessEndCycle(Game game)
        {
            ClearAllGoods();
        }

        public void SetRecipe(Config config, string outputGoodKey, string outputGoodSubKey, int outputGoodLevel)
        {
            // Goods are cleared before the slots are rebuilt. An empty key, or a sub key with no
            // description, leaves no ingredient slots, so HasValidRecipe becomes false.
            RecipeSetCount++;
            _outputGoodKey = outputGoodKey;
            _outputGoodSubKey = outputGoodSubKey;
            _outputGoodLevel = outputGoodLevel;
            ClearAllGoods();

            _ingredients.Clear();
            if (string.IsNullOrEmpty(outputGoodKey))
            {
                return;
            }

            GoodDescPackage goodDescPackage = config.GoodDescMgr.LookupGoodsDescPackage( outputGoodKey );
            Assert.Test(goodDescPackage != null, "null package for " + outputGoodKey, false );
            _outputGoodDesc = goodDescPackage.GetGoodDesc(outputGoodSubKey);
            if (_outputGoodDesc == null) 
            {
                return;
            }
            AllowJunk = _outputGoodDesc.AllowJunk;

            // Recipes can change levels, so raise the recipe level to the level of the output good.
            if (_outputGoodDesc.Level > _outputGoodLevel)
            {
                _outputGoodLevel = _outputGoodDesc.Level;
            }

            // One slot per required unit: a recipe needing two A and one B gives slots A, A and B,
            // numbered 1 to 3, with NumGoodSlots at 4.
            foreach (GoodRecipeIngredient ingredient in _outputGoodDesc.Recipe.Ingredients)
            {
                for (int i = 0, n = ingredient.NumRequired; i < n; i++)
                {
                    RecipeAltarIngredient newIngredient = new RecipeAltarIngredient
                    {
                        GoodKey = ingredient.GoodKey
                    };
                    _ingredients.Add(newIngredient);
                }
            }
        }

        public bool HasValidRecipe()
        {
            return !string.IsNullOrEmpty(_outputGoodKey) && _ingredients.Count > 0;
        }

        public string GetOutputGoodKey()
        {
            return _outputGoodKey;
        }

        public string GetOutputGoodSubKey()
        {
            return _outputGoodSubKey;
        }

        public int GetOutputGoodLevel()
        {
            return _outputGoodLevel;
        }

        public GoodDesc GetOutputGoodDesc()
        {
            return _outputGoodDesc;
        }

        public int NumIngredientsRequired()
        {
            return _ingredients.Count;
        }

        public RecipeAltarIngredient GetIngredient( int index )
        {
            return _ingredients[index];
        }

        public int NumIngredientsDelivered()
        {
            return _ingredients.Count(ing => ing.DeliveredGood != null);
        }

        public override WorldLoc GetSlotOffset( int slot )
        {
            if ( slot == 0 )
            {
                return _output.Offset;
            }
            else
            {
                // Ingredient slot numbers start at 1, so this converts to a list index.
                slot--;
                int numIngredients = _ingredients.Count;
                Assert.Test(slot < numIngredients, "slot < numIngredients");

                WorldLoc offset = new WorldLoc();

                const float timePerRev = 5;
                DateTime now = DateTime.UtcNow;
                // Fraction of a five-second turn taken from the wall clock: at second 7 and 500 ms
                // this is (500 + 1000 × 2) / 5000 = 0.5.
                float time = (now.Millisecond + ( 1000 * ( now.Second % timePerRev ) ) ) / ( 1000 * timePerRev );

                // Each slot is shifted by its share of a full turn, so n goods sit evenly on a
                // circle of radius 0.25 centred at (0.4, -0.4).
                double theta = 2 * Math.PI * time + 2 * Math.PI * (numIngredients - slot) / numIngredients;
                offset.X = (float)(Math.Sin(theta) / 4.0f);
                offset.Y = (float)(Math.Cos(theta) / 4.0f);

                offset.X += 0.4f;
                offset.Y += -0.4f;
                return offset;
            }
        }

        private bool IsValidSlotForGood( int slot, Good good )
        {
            if ( good == null ) return false;

            RecipeAltarIngredient ingredient = _ingredients[slot];
            // Match if the goodkey matches or the goodkey is goodtype_crystal and the good type matches.
            bool match = good.GoodDesc.Key == ingredient.GoodKey;
            // The goodtype_crystal key accepts any good whose type is Crystal.
            bool crystalMatch = ingredient.GoodKey == "goodtype_crystal" && ( good.GoodDesc.GoodType == GoodType.Crystal );
            return match || crystalMatch;
        }

        private bool DoInputsMatchRecipe()
        {
            for ( int i = 0; i < _ingredients.Count; ++i )
            {
                RecipeAltarIngredient ingredient = _ingredients[i];
                // An empty or mismatched slot fails the recipe; passing this loop also means every
                // DeliveredGood below is non-null.
                if ( !IsValidSlotForGood( i, ingredient.DeliveredGood ) )
                    return false;
            }

            // Crystal type goods may fill several slots only if each delivered crystal is a different good.
            for (int i = 0; i < _ingredients.Count; ++i) {
                // Two crystal slots holding the same crystal key fail the recipe, while two
                // different crystals pass.
                RecipeAltarIngredient ingredient = _ingredients[i];
                bool isCrystal = ingredient.DeliveredGood.GoodDesc.GoodType == GoodType.Crystal;
                if (!isCrystal) {
                    continue;
                }
                for (int j = i + 1; j < _ingredients.Count; j++) {
                    RecipeAltarIngredient ingredient2 = _ingredients[j];
                    bool match = ingredient2.DeliveredGood.GoodDesc.Key == ingredient.DeliveredGood.GoodDesc.Key;
                    if (match) {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsValidIngredient( Good good )
        {
            // Filled slots are checked too, so a good the recipe uses counts as valid even when
            // its slots are all taken.
            for ( int i = 0, n = _ingredients.Count; i < n; ++i )
            {
                if ( IsValidSlotForGood( i, good ) )
                {
                    return true;
                }
            }
            return false;
        }

        // Returns -1 if no open slot is found.
        private int FindFirstOpenSlot()
        {
            for ( int i = 0, n = _ingredients.Count; i < n; ++i )
            {
                RecipeAltarIngredient ingredient = _ingredients[i];
                if ( ingredient.DeliveredGood != null )
                    continue;

                // Returns a slot number, one above the list index.
                return i + 1;
            }

            return -1;
        }

        private int FindOpenSlotForGood( Good good )
        {
            // A crystal that has already been delivered gets no further slot
            if (good.GoodDesc.GoodType == GoodType.Crystal)
            {
                // A crystal whose key is already in any slot gets no slot.
                foreach (RecipeAltarIngredient ingredient in _ingredients) 
                {
                    if (ingredient.DeliveredGood == null)
                    {
                        continue; // skip empty slots
                    }
                    if (ingredient.DeliveredGood.GoodDesc.Key == good.GoodDesc.Key)
                    {
                        return -1; // Enough crystals
                    }
                }
            }
            for ( int i = 0, n = _ingredients.Count; i < n; ++i )
            {
                RecipeAltarIngredient ingredient = _ingredients[i];
                if ( ingredient.DeliveredGood != null )
                    continue;

                if ( IsValidSlotForGood( i, good ) )
                {
                    // Returns a slot number, one above the list index.
                    return i + 1;
                }
            }
            return -1;
        }

        public DropoffResult Dropoff( Game game, WOAnt ant )
        {
            // Goods are accepted only while the altar waits for ingredients and is not frozen.
            if (CraftingState != State.WaitingForIngredients) return DropoffResult.NoDropoff;

            if ( IsFrozen() ) return DropoffResult.NoDropoff;

            Assert.Test( ant.GetTopGood() != null );
            // Descriptions of version 680 or higher refuse goods with the output key; lower
            // versions refuse ants standing next to the output tile.
            bool bNewRecipeAltarRules = game.GameDescription != null && (int)game.GameDescription.Version >= 680;
            Good g = ant.GetTopGood();
            if ( !bNewRecipeAltarRules )
            {
                if ( IsLocationAdjacentToOutput( game, ant.CurrConnector.Loc ) ) return DropoffResult.NoDropoff;
            }
            else
            {
                if ( g.GoodDesc.Key == GetOutputGoodKey() )
                {
                    return DropoffResult.NoDropoff;
                }
            }

            int slot = FindOpenSlotForGood(g);
            bool hasOpenSlot = slot > 0;
            bool validIngredient = IsValidIngredient( g );
            bool usedJunk = false;
            // The junk path runs only when the good fits no slot at all, so a valid good whose
            // slots are full is refused. The assert expects some slot to be empty.
            if ( AllowJunk && !hasOpenSlot && !validIngredient )
            {
                // If this recipe supports junk inputs, and there's room in the altar for one more ingredient, add it to the altar
                // even if it's not valid.
                slot = FindFirstOpenSlot();
                Assert.Test( slot > 0 );
                usedJunk = true;
                hasOpenSlot = true;
            }

            if ( hasOpenSlot )
            {
                // The ant releases the good first because SetGood requires a good with no owner.
                ant.SetGood( null, 0 );
                SetGood( g, slot );
                var player = game.GetPlayerByIndex(PlayerIndex);
                if (player != null)
                    player.AddGoodTrackingEvent(GoodTrackingEvent.ToRecipeAltar, g.GoodDesc, ant, this, game.CyclesToCredit);

                bool allIngredientsFilled = true;
                foreach ( RecipeAltarIngredient ingredient in _ingredients )
                {
                    if ( ingredient.DeliveredGood == null )
                    {
                        allIngredientsFilled = false;
                        break;
                    }
                }
                // A junk good starts crafting at once even with slots still empty, and
                // ProcessCraft then finds the inputs mismatched and makes junk.
                if (allIngredientsFilled || usedJunk)
                {
                    Assert.Test(_output.Good == null);
                    CraftingState = State.WaitingToCraft;
                    CraftingBeats = WODesc.MoveCost;
                }

                return DropoffResult.Success;
            }

            return DropoffResult.NoDropoff;
        }

        public bool Pickup( Game game, WOAnt ant )
        {
            // Only a finished output can be collected, and only by an ant next to the output tile.
            if ( CraftingState != State.WaitingForPickup ) return false;

            if (IsFrozen()) return false;

            Assert.Test(_output.Good != null);
            Assert.Test( CraftingBeats == 0 );

            if (!IsLocationAdjacentToOutput(game, ant.CurrConnector.Loc))
                return false;

            Good g = _output.Good;
            SetGood(null, 0);
            ant.SetGood( g, 0 );
            CraftingState = State.WaitingForIngredients;

            Player player = game.GetPlayerByIndex(PlayerIndex);
            if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
                player.AddGoodTrackingEvent(GoodTrackingEvent.FromCraftingStation, g.GoodDesc, this, ant, game.CyclesToCredit);

            return true;
        }

        private bool IsLocationAdjacentToOutput( Game game, WorldLoc loc )
        {
            // The output position is recomputed only when Rotation differs from the cached
            // rotation, and is then wrapped into the world bounds.
            if (_lastRotation != Rotation)
            {
                WorldLoc rotatedOffset = RotateOffset( _output.Offset );
                _lastOutputPos = new WorldLoc( Loc.X + rotatedOffset.X, Loc.Y + rotatedOffset.Y );
                _lastOutputPos.Normalize( game.World.XSize, game.World.YSize );
                _lastRotation = Rotation;
            }

            WorldLoc diff = _lastOutputPos.Diff( loc, game.World );
            diff.X = System.Math.Abs( diff.X );
            diff.Y = System.Math.Abs( diff.Y );
            // Adjacent means a truncated Manhattan distance of 1: (1, 0) passes, while (1, 1)
            // gives 2 and (0.4, 0.5) gives 0, and both fail.
            bool isAdjacent = (int)( diff.X + diff.Y ) == 1;
            return isAdjacent;
        }

        public void SetGood( Good good, int slot )
        {
            // Slot 0 is the output; any other slot maps to ingredient index slot - 1.
            if ( slot == 0 )
            {
                _output.SetGood( good, this, slot );
            }
            else
            {
                int index = slot - 1;
                Assert.Test( index >= 0 && index <= _ingredients.Count );
                _ingredients[index].SetGood( good, this, slot );
            }
        }

        public Good GetGood( int slot )
        {
            if ( slot == 0 )
            {
                return _output.Good;
            }
            int index = slot - 1;
            Assert.Test( index >= 0 && index <= _ingredients.Count );
            return _ingredients[index].DeliveredGood;
        }

        public string GetGoodKey( int slot )
        {
            if ( slot == 0 )
            {
                return _outputGoodKey;
            }
            int index = slot - 1;
            Assert.Test( index >= 0 && index <= _ingredients.Count );
            return _ingredients[index].GoodKey;
        }

        public void ClearGoods()
        {
            ClearAllGoods();
        }

        public int NumGoodSlots
        {
            get
            {
                // One extra slot for the output.
                return _ingredients.Count + 1;
            }
        }

        private void ClearAllGoods()
        {
            // Empties every slot and returns to WaitingForIngredients with zero beats, which
            // cancels any pending craft.
            foreach ( RecipeAltarIngredient ingredient in _ingredients )
            {
                ingredient.ClearGood();
            }
            if ( _output.Good != null )
            {
                _output.SetGood( null, this, 0 );
            }
            CraftingBeats = 0;
            CraftingState = State.WaitingForIngredients;
        }

        public override bool DoGUI( GUIDataHelper guiDataHelper, MapDesc mapDesc )
        {
            bool changed = base.DoGUI(guiDataHelper, mapDesc);

            UnityEngine.GUILayout.BeginHorizontal();
            // Editor toggle for the lock flag that Save writes; flipping it is reported as a
            // change.
            bool newValue = UnityEngine.GUILayout.Toggle(LockedRecipe, "Locked Recipe");
            if (newValue != LockedRecipe)
            {
                SetLockedRecipe(newValue);
                changed = true;
            }
            UnityEngine.GUILayout.EndHorizontal();

            return changed;
        }
    }

}
