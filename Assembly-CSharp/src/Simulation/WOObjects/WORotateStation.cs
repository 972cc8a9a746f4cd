/*
 * A four-slot turntable that ants load and unload from adjacent cells. The ant's side, from
 * SlotAtLoc, is shifted by GoodRotation to find the storage index, so goods appear to move round
 * as GoodRotation changes. Each Dropoff or Pickup starts a rotation of WODesc.MoveCost beats, and
 * neither accepts ants until ProcessBeats counts it down and steps GoodRotation. Goods are cleared
 * at the start and end of every day cycle.
 */
using UnityEngine;
using LanleVo.Simulation;

namespace LanleVo.Simulation
{
    public class WORotateStation : TerrainObject, LanleVo.Simulation.GoodContainer, LanleVo.Simulation.Carrier, LanleVo.Simulation.GoodDropoff, LanleVo.Simulation.GoodPickup
    {
        private const int NumSlots = 4;

        #region Saved state
        public int TransferBeats { get; private set; }
        public int GoodRotation { get; private set; }
        public bool IsRotating { get; private set; }
        /// <summary>
        /// Indexed by storage position; callers go through GetGood and SetGood with the ant-facing
        /// slot.
        /// </summary>
        private Good[] _good;
        #endregion

        public WORotateStation ()
        {
            _good = new Good[NumSlots];
        }

        public int DropoffPriority
        {
            get { return 3; }
        }

        public override void BeginProcessing(Game game)
        {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeats, ProcessingType.Craft, WODesc.MoveCost);
        }

        public int NumGoodSlots
        {
            get { return NumSlots; }
        }

        public void ClearGoods ()
        {
            for (int i = 0; i < NumSlots; i++)
            {
                if (_good[i] != null)
                {
                    _good[i].ClearOwner();
                    _good[i] = null;
                }
            }
            TransferBeats = 0;
            IsRotating = false;
        }

        public Good GetGood (int slot)
        {
            // A slot outside 0-3 yields null instead of throwing; e.g. GoodRotation 3 and slot 2
            // read storage index (2 + 3) % 4 = 1.
            return (slot >= 0 && slot < NumGoodSlots) ? _good[(slot + GoodRotation) % NumGoodSlots] : null;
        }

        public void SetGood(Good good, int slot)
        {
            Assert.Test( slot >= 0 && slot < NumGoodSlots, "slot >= 0 && slot < NumGoodSlots" );
            // The good's owner slot is this storage index, not the ant-facing slot.
            int localSlot = (slot + GoodRotation) % NumGoodSlots;
            if (good == null)
            {
                // Removing needs an occupied slot owned by this station; adding needs an empty
                // slot and an unowned good.
                Assert.Test(_good[localSlot] != null);
                Assert.Test(_good[localSlot].Owner == this);

                _good[localSlot].ClearOwner();
                _good[localSlot] = null;
            }
            else
            {
                Assert.Test(_good[localSlot] == null);
                Assert.Test(good.Owner == null);

                _good[localSlot] = good;
                _good[localSlot].SetOwner(this, localSlot, MoveType.Linear, 0.2f, 0f );
            }
        }

        public void ProcessBeats(Game game)
        {
            if (TransferBeats > 0)
            {
                --TransferBeats;
                if (TransferBeats == 0)
                {
                    IsRotating = false;
                    // GoodRotation steps down and wraps from 0 to 3, so a good at storage index 1
                    // seen at slot 1 under rotation 0 is seen at slot 2 under rotation 3.
                    if (--GoodRotation < 0) GoodRotation = NumSlots - 1;
                }
            }
        }

        // Returns the slot (0-3) of the ant relative to the station or -1 if it's not adjacent
        private int SlotAtLoc (WorldLoc otherLoc, World world)
        {
            WorldLoc diff = otherLoc.Diff(Loc, world);

            // Only the four orthogonal neighbours at distance one get a slot; the station's own
            // cell and diagonals give -1.
            if (Mathf.Abs(diff.X) + Mathf.Abs(diff.Y) != 1) return -1;
            // +X is slot 0, -Y slot 1, -X slot 2 and +Y slot 3.
            if (diff.X == 1) return 0;
            if (diff.X == -1) return 2;
            if (diff.Y == 1) return 3;
            return 1;
        }

        #region Interface GoodDropoff

        public DropoffResult Dropoff (Game game, WOAnt ant)
        {
            if (IsFrozen()) return DropoffResult.NoDropoff;

            // A rotation in progress blocks every transfer until ProcessBeats finishes it.
            if (IsRotating) return DropoffResult.NoDropoff;

            Assert.Test(ant.GetTopGood() != null);

            // Get the slot (0-3) of the ant
            int slot = SlotAtLoc(ant.CurrConnector.Loc, game.World);
            
            // Make sure the ant is above an empty adjacent slot:
            if (slot < 0 || GetGood(slot) != null) return DropoffResult.NoDropoff;

            // Do the drop
            var good = ant.GetTopGood();
            // The ant lets go first, because SetGood below asserts the good has no owner.
            ant.SetGood(null);
            SetGood(good, slot);

            // This locks the station for MoveCost beats, after which ProcessBeats advances
            // GoodRotation.
            TransferBeats = WODesc.MoveCost;
            IsRotating = true;

            PlaySound();

            return DropoffResult.Success;
        }
        #endregion

        #region Interface GoodPickup

        public bool Pickup (Game game, WOAnt ant)
        {
            if (IsFrozen()) return false;

            if (IsRotating) return false;

            // Get the slot (0-3) of the ant
            int slot = SlotAtLoc(ant.CurrConnector.Loc, game.World);

            // Make sure the ant is above an adjacent occupied slot:
            if (slot < 0 || GetGood(slot) == null) return false;

            // The good is read before SetGood(null) empties the slot.
            var pickupGood = GetGood(slot);
            
            // Grab the good
            SetGood(null, slot);
            ant.SetGood(pickupGood);

            TransferBeats = WODesc.MoveCost;
            IsRotating = true;

            PlaySound();

            return true;
        }
        #endregion

        public void ProcessBeginCycle(Game game)
        {
            // ClearGoods also zeroes TransferBeats, so a rotation in progress is dropped without
            // advancing GoodRotation.
            ClearGoods ();
        }

        public void ProcessEndCycle(Game game)
        {
            ClearGoods ();
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            // This sets the object's Rotation, not GoodRotation, and this Load reads neither
            // GoodRotation nor the goods.
            SetRotation(world, 0);
        }
    }
}
