/*
 * Implements a station whose footprint edge cells take input goods and whose far corner holds one
 * output good. Dropoff puts the ant's good into the first empty input block next to the ant. Once
 * every input is filled, it sets CraftingBeats to WODesc.MoveCost and the state to Crafting.
 * Pickup hands out the output only in the Crafted state and then switches to Uncrafting. Slot 0
 * means the output and slot k means _inputs[k - 1]; a rotation change and both day-cycle
 * boundaries empty every block and reset the state to AcceptingInput.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// One cell of the station, holding at most one good and its offset from the station centre.
    /// </summary>
    class CraftingStationBlock
    {
        public WorldLoc Offset;
        public Good Good { get; private set; }

        /// <summary>
        /// Passing null requires an existing good that is owned by owner at this slot, and releases
        /// it. Passing a good requires an empty block and an unowned good. Callers check Good
        /// before clearing because clearing an empty block fails the assertion.
        /// </summary>
        public void SetGood(Good good, WorldObject owner, int slot){
            if (good == null){
                Assert.Test(Good != null);
                Assert.Test(Good.Owner == owner);
                Assert.Test(Good.Slot == slot);
                Good.ClearOwner();
                Good = null;
            }else{
                Assert.Test(Good == null);
                Assert.Test(good.Owner == null);

                Good = good;
                Good.SetOwner(owner, slot, MoveType.Linear, 0.2f, 0);
            } 
        }
    }

    public class WOCraftingStation : TerrainObject, GoodContainer, Carrier, GoodDropoff, GoodPickup
    {
        #region FIELDS

        /// <summary>
        /// Filled in Init in footprint order, so a block's list position plus one is its slot
        /// number.
        /// </summary>
        readonly List<CraftingStationBlock> _inputs = new List<CraftingStationBlock>(); //elements should be created in Init function
        /// <summary>
        /// Replaced in Init by a block that carries the corner offset; until then its offset is the
        /// default value.
        /// </summary>
        CraftingStationBlock _output = new CraftingStationBlock();

        /// <summary>
        /// Count of filled inputs; reaching _inputs.Count starts crafting. Only ClearAllGoods
        /// resets it.
        /// </summary>
        public int NumInputs { get; private set; }

        public int CraftingBeats { get; private set; }
        
        public Good CraftedGood { get { return _output.Good; } }

        public bool CraftedThisCycle { get; private set; }

        public CraftingState CraftingState { get; private set; }

        /// <summary>
        /// Maps slot 0 to the output offset and slot k to _inputs[k - 1]. The offsets are
        /// unrotated, as Init stored them.
        /// </summary>
        public override WorldLoc GetSlotOffset(int slot)
        {
            if(slot == 0){
                return _output.Offset;
            }else{
                Assert.Test(slot <= _inputs.Count, "slot <= _inputs.Count");
                return _inputs[slot - 1].Offset;
            }
        }

        public int DropoffPriority { get { return 2; } }
        #endregion

        public WOCraftingStation(){
            CraftingState = CraftingState.AcceptingInput;
        }

        public override void SetRotation(World world, int rotation) {
            base.SetRotation(world, rotation);
            ClearAllGoods();
        }

        #region GoodContainer methods
        /// <summary>
        /// The output plus one slot per input, so the value depends on Init having built _inputs.
        /// </summary>
        public int NumGoodSlots { get { return 1 + _inputs.Count; } }

        /// <summary>
        /// Empties the blocks but, unlike ClearAllGoods, leaves NumInputs, CraftingBeats and
        /// CraftingState unchanged.
        /// </summary>
        public void ClearGoods(){
            if (_output.Good != null){
                _output.SetGood(null, this, 0);
            }
            
            for(int i = 0; i < _inputs.Count; ++i){
                var input = _inputs[i];
                if (input.Good != null){
                    input.SetGood(null, this, i+1);
                }
            }
        }

        /// <summary>
        /// An out-of-range slot returns null here, whereas SetGood asserts on it.
        /// </summary>
        public Good GetGood(int slot){
            if(slot == 0){
                return _output.Good;
            }else if(slot > 0 && slot <= _inputs.Count){ 
                return _inputs[slot-1].Good;
            }else{
                return null;
            }
        }

        public void SetGood(Good good, int slot)
        {
            CraftingStationBlock block;
            
            if(slot == 0){
                block =  _output;
            }else{
                Assert.Test(slot > 0 && slot <= _inputs.Count);
                block = _inputs[slot-1];
            }

            block.SetGood(good, this, slot);
        }
        #endregion

        /// <summary>
        /// Builds the blocks from the footprint centred on the station. With halfX = (XS - 1) / 2,
        /// x runs from -halfX to halfX in unit steps, and y likewise. Cells in the first column or
        /// first row are counted in loop order by misser, and the cell whose count equals
        /// WODesc.MiserSlot gets no block; cell (halfX, halfY) becomes the output. Example: 3 by 3
        /// with MiserSlot 2 visits (-1,-1), (-1,0), (-1,1), (0,-1), (1,-1) and skips (-1,1), so
        /// four inputs remain and the output is (1,1).
        /// </summary>
        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject) {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            var halfX = (WODesc.XS - 1)/2.0f;
            var halfY = (WODesc.YS - 1)/2.0f;
            int misser = 0;
            for (var x = -halfX; x <= halfX; x++) {
                for (var y = -halfY; y <= halfY; y++) {
                    if(x == -halfX || y == -halfY){
                        if(misser != WODesc.MiserSlot){
                            CraftingStationBlock block = new CraftingStationBlock(){
                                Offset = new WorldLoc(x, y)
                            };

                            _inputs.Add(block);    
                        }
                        ++misser;
                    }else if(x == halfX && y == halfY){
                        _output = new CraftingStationBlock(){
                            Offset = new WorldLoc(x, y)
                        };
                    }
                }
            }
        }
        
        public override void BeginProcessing(Game game) {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessCraft, ProcessingType.Craft, WODesc.MoveCost);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
        }

        public void ProcessCraft(Game game) {
            Assert.Test(false, "Not currently supported");
        }

        /// <summary>
        /// Requires an unfrozen station in the AcceptingInput state. Crystal goods are refused when
        /// the game description version is 675 or higher.
        /// </summary>
        public DropoffResult Dropoff(Game game, WOAnt ant) {
            if(IsFrozen()){
                return DropoffResult.NoDropoff;
            }

            if (CraftingState != CraftingState.AcceptingInput) {
                return DropoffResult.NoDropoff;
            }

            Assert.Test(_output.Good == null);
            Assert.Test(CraftingBeats == 0);

            Assert.Test (ant.GetTopGood() != null);
            bool isCrystal = ant.GetTopGood().GoodDesc.GoodType == GoodType.Crystal;
            if (isCrystal && (int)game.GameDescription.Version >= 675)
            {
                return DropoffResult.NoDropoff;
            }


            // blockIndex is the slot number of the block being checked, starting at 1 for the
            // first input, so every skipped block must increment it.
            int blockIndex = 1;
            foreach(var block in _inputs){
                if(block.Good != null){
                    ++blockIndex;
                    continue;
                }

                // The first empty input whose rotated cell is one orthogonal step (|dx| + |dy| =
                // 1) from the ant's connector receives the good. Filled blocks and blocks not next
                // to the ant are skipped.
                WorldLoc offset = RotateOffset(block.Offset);
                WorldLoc checkOffset = new WorldLoc(Loc.X + offset.X, Loc.Y + offset.Y);
                checkOffset.Normalize(game.World.XSize, game.World.YSize);
                WorldLoc testOffset = checkOffset.Diff(ant.CurrConnector.Loc, game.World);
                testOffset.X = System.Math.Abs(testOffset.X);
                testOffset.Y = System.Math.Abs(testOffset.Y);
                if (testOffset.X + testOffset.Y != 1){
                    ++blockIndex;
                    continue;
                }

                Good good = ant.GetTopGood();
                ant.SetGood(null, 0);
                SetGood(good, blockIndex);
                ++NumInputs;
                // Filling the last input starts crafting. Further drop-offs are refused because
                // the state is no longer AcceptingInput.
                if (NumInputs == _inputs.Count){
                    Assert.Test(_output.Good == null);
                    CraftingBeats = WODesc.MoveCost;
                    CraftingState = CraftingState.Crafting;
                }
                Player player = game.GetPlayerByIndex(PlayerIndex);
                if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
                {
                    player.AddGoodTrackingEvent(GoodTrackingEvent.ToCraftingStation, good.GoodDesc, ant, this, game.CyclesToCredit);
                }

                return DropoffResult.Success;
            }

            // Also reached when every input is full or none is next to the ant.
            return DropoffResult.NoDropoff;
        }

        /// <summary>
        /// Gives the output good to an adjacent ant only in the Crafted state, then starts
        /// Uncrafting with CraftingBeats set to MoveCost.
        /// </summary>
        public bool Pickup(Game game, WOAnt ant){
            if(IsFrozen()){
                return false;
            }

            if (CraftingState != CraftingState.Crafted)  {
                return false;
            }

            Assert.Test(_output.Good != null);
            Assert.Test(CraftingBeats == 0);

            WorldLoc offset = RotateOffset(_output.Offset);
            WorldLoc exitCheckLoc = new WorldLoc(Loc.X + offset.X, Loc.Y + offset.Y);
            WorldLoc diffLoc = exitCheckLoc.Diff(ant.CurrConnector.Loc, game.World);
            diffLoc.X = System.Math.Abs(diffLoc.X);
            diffLoc.Y = System.Math.Abs(diffLoc.Y);
            if (diffLoc.X + diffLoc.Y != 1){
                return false;
            }

            Good good = _output.Good;
            SetGood(null, 0);
            
            ant.SetGood(good, 0);

            CraftingBeats = WODesc.MoveCost;
            CraftingState = CraftingState.Uncrafting;

            Player player = game.GetPlayerByIndex(PlayerIndex);
            if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
            {
                player.AddGoodTrackingEvent(GoodTrackingEvent.FromCraftingStation, good.GoodDesc, this, ant, game.CyclesToCredit);
            }
            
            return true;
        }

        /// <summary>
        /// Full reset used on rotation and on both cycle boundaries: empties each filled block
        /// under its own slot number and returns NumInputs, CraftingBeats and CraftingState to
        /// their starting values.
        /// </summary>
        private void ClearAllGoods(){
            NumInputs = 0;

            for(int i = 0; i < _inputs.Count; ++i){
                var block = _inputs[i];
                if(block.Good != null){
                    block.SetGood(null, this, i + 1);
                }
            }

            if (_output.Good != null){
                _output.SetGood(null, this, 0);
            }
            
            CraftingBeats = 0;
            CraftingState = CraftingState.AcceptingInput;
        }

        public void ProcessBeginCycle(Game game) {
            // CraftedThisCycle is cleared only here, at the start of a cycle.
            CraftedThisCycle = false;
            ClearAllGoods();
        }

        public void ProcessEndCycle(Game game){ 
            ClearAllGoods();
        }

        #region World Object Methods

        /// <summary>
        /// Only CraftingBeats is written beyond the base data, and Load reads that single int back
        /// in the same position.
        /// </summary>
        public override void Save(Serializer serializer){
            base.Save(serializer);
            serializer.Add(CraftingBeats);
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            CraftingBeats = serializer.GetInt();
        }
        #endregion
    }
}
