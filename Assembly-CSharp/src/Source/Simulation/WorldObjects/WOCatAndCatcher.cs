/*
 * Moves goods between catapult objects of this type. An ant drops a good into the launch slot. On
 * each craft tick the launcher searches up to RANGE cells ahead for another instance whose catch
 * corner lies on that line, and hands the good over with a parabolic move. Each instance has three
 * slots (launch, catch, pickup) and two countdowns, _launchingBeats and _catchingBeats, which
 * ProcessCraft steps in that order and which gate Dropoff and Pickup. The receiver's
 * _catchingBeats is written by the launcher, so two instances share state across a throw. A
 * rotation change or the start or end of a day cycle empties all slots and zeroes both countdowns.
 */
using System;

namespace LanleVo.Simulation
{
    public class WOCatAndCatcher : TerrainObject, GoodContainer, Carrier, GoodDropoff, GoodPickup
    {
        /// <summary>
        /// Maximum number of cells FindCatcher steps from the launch corner, so the beats it
        /// reports for a found catcher run from 1 to 12.
        /// </summary>
        public const int RANGE = 12;
        /// <summary>
        /// Craft ticks left before the launch slot may fire. Both a drop-off and a throw set it to
        /// 2, and Dropoff refuses goods while it is above zero.
        /// </summary>
        private int _launchingBeats = 0;
        /// <summary>
        /// Craft ticks left until the good in the catch slot moves to the pickup slot. The
        /// launching instance writes it in ProcessLaunch, and Pickup refuses while it is above
        /// zero.
        /// </summary>
        private int _catchingBeats = 0;
        /// <summary>
        /// Slot indexes are assigned in Init as 0, 1 and 2. CatchGood writes slot 1 directly, which
        /// is the value _catchSlot holds.
        /// </summary>
        private int _launchSlot = 0;
        private int _catchSlot = 0;
        private int _pickupSlot = 0;
        /// <summary>
        /// Storage indexed by slot; its length must match NumGoodSlots, which every slot assertion
        /// checks against.
        /// </summary>
        private Good[] _slots = new Good[3];

        public WOCatAndCatcher() { }

        public bool LaunchAnim { get; private set; }
        public bool CatchAnim { get; private set; }

        public int DropoffPriority { get { return 2; } }

        public override void SetRotation(World world, int rotation)
        {
            base.SetRotation(world, rotation);
            // Emptying is needed because slot corners in GetOffset depend on Rotation, so held
            // goods would otherwise sit at corners that no longer fit the new facing.
            ClearGoods();
        }

        public int NumGoodSlots { get { return 3; } }

        /// <summary>
        /// Clears through SetGood so each removed good has its owner cleared. LaunchAnim and
        /// CatchAnim keep their values.
        /// </summary>
        public void ClearGoods() 
        {
            for (int i = 0; i < NumGoodSlots; i++)
            {
                SetGood(null, i);
            }

            _launchingBeats = 0;
            _catchingBeats = 0;
        }

        public Good GetGood(int slot)
        {
            Assert.Test(slot >= 0 && slot < NumGoodSlots, "slot >= 0 && slot < NumGoodSlots");
            return _slots[slot];
        }

        public void SetGood(Good good, int slot)
        {
            Assert.Test(slot >= 0 && slot < NumGoodSlots, "slot >= 0 && slot < NumGoodSlots");

            // The previous occupant is released first so a replaced good does not keep this object
            // as its owner.
            if (_slots[slot] != null)
            {
                _slots[slot].ClearOwner();
            }

            _slots[slot] = good;

            if (good != null)
            {
                good.SetOwner(this, slot, MoveType.Linear, 0.2f, 0);
            }
        }

        /// <summary>
        /// Puts a thrown good straight into the catch slot without going through SetGood, giving it
        /// a parabolic move that lasts the launcher's travel time. The empty-slot assertion holds
        /// because FindCatcher only chooses a catcher whose catch slot is empty.
        /// </summary>
        private void CatchGood(Game game, Good good, float time)
        {
            Assert.Test(_slots[_catchSlot] == null, "_slots[_catchSlot] == null");
            Assert.Test(good != null, "good != null");
            _slots[_catchSlot] = good;
            good.SetOwner(this, 1, MoveType.Parabolic, time);
        }

        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);
            _launchSlot = NumGoodSlots - 3;
            _catchSlot = NumGoodSlots - 2;
            _pickupSlot = NumGoodSlots - 1;
        }

        public override void BeginProcessing(Game game)
        {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessCraft, ProcessingType.Craft, WODesc.MoveCost);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
        }

        /// <summary>
        /// Returns a slot's half-cell corner offset from Loc, chosen by (Rotation - slot + 4) % 4;
        /// the +4 keeps the dividend non-negative for Rotation 0 to 3 and slot 0 to 2. Example:
        /// Rotation 1 with launch slot 0 gives rot 1 and (-0.5, 0.5), while catch slot 1 at the
        /// same rotation gives rot 0 and (0.5, 0.5).
        /// </summary>
        private WorldLoc GetOffset(int slot)
        {
            WorldLoc offset = new WorldLoc();

            int rot = Rotation - slot + 4;
            rot = rot % 4;
            switch (rot)
            {
                case 0:
                    offset.X = 0.5f;
                    offset.Y = 0.5f;
                    break;
                case 1:
                    offset.X = -0.5f;
                    offset.Y = 0.5f;
                    break;
                case 2:
                    offset.X = -0.5f;
                    offset.Y = -0.5f;
                    break;
                case 3:
                    offset.X = 0.5f;
                    offset.Y = -0.5f;
                    break;
            }

            return offset;
        }        


        /// <summary>
        /// Walks from the launch corner one cell per step along the facing axis, wrapping at world
        /// edges. It returns the first other instance whose catch and pickup slots are both empty
        /// and whose own catch corner lands exactly on the current point, with beats set to r + 1.
        /// Objects that do not match are passed over rather than ending the search. Returns null
        /// and beats 0 when nothing matches within RANGE steps.
        /// </summary>
        private WOCatAndCatcher FindCatcher(Game game, out int beats)
        {
            WorldLoc offset = GetOffset(_launchSlot);


            WorldLoc launchLoc = new WorldLoc(Loc.X + offset.X, Loc.Y + offset.Y);
            WorldLoc checkOffset = new WorldLoc(0, 0);
            // Even rotations step along X and odd ones along Y: toward negative for rotations 0
            // and 1, toward positive for 2 and 3.
            if (Rotation % 2 == 0)
            {
                checkOffset.X = Rotation - 1;   // 0 -> -1, 2 -> 1
            }
            else
            {
                checkOffset.Y = Rotation - 2;   // 1 -> -1, 3 -> 1
            } 

            for (int r = 0; r < RANGE; ++ r)
            {
                launchLoc.X += checkOffset.X;
                launchLoc.Y += checkOffset.Y;
                // Wrapping happens before both the terrain lookup and the corner comparison, so a
                // search that crosses the world edge continues on the opposite side.
                launchLoc.Normalize(game.World.XSize, game.World.YSize);

                TerrainObject to = game.World.GetTerrainObject(launchLoc);
                if (to != null && to != this)
                {
                    if (to is WOCatAndCatcher)
                    {
                        WOCatAndCatcher wocac = to as WOCatAndCatcher;
                        if(wocac.GetGood(_catchSlot) == null && wocac.GetGood(_pickupSlot) == null)
                        {
                            // This object's _catchSlot index is used on the other instance; both
                            // hold 1 because Init assigns the same indexes to every instance.
                            WorldLoc checkOffset2 = wocac.GetOffset(_catchSlot);
                            checkOffset2.X += wocac.Loc.X;
                            checkOffset2.Y += wocac.Loc.Y;
                            checkOffset2.Normalize(game.World.XSize, game.World.YSize);
                            // Steps are whole cells from a half-cell corner, so a match needs the
                            // catcher's corner to sit on the launch line a whole number of cells
                            // away.
                            if (checkOffset2.Equals(launchLoc))
                            {
                                beats = r + 1;
                                return wocac;
                            }
                        }
                    }
                }
            }
            beats = 0;
            return null;
        }


        /// <summary>
        /// Counts down the throw. Once the countdown reaches zero, an occupied launch slot throws
        /// to the catcher FindCatcher returns; an empty slot clears LaunchAnim instead. If no
        /// catcher is found, the good stays put and the search repeats on the next craft tick.
        /// </summary>
        private void ProcessLaunch(Game game)
        {
            // Trace after Dropoff sets 2: the first tick takes it to 1 and returns, the second
            // takes it to 0 and falls through to the launch. A good therefore waits two craft
            // ticks before flying.
            if (_launchingBeats > 0)
            {
                _launchingBeats -= 1;
                if (_launchingBeats > 0)
                {
                    return;
                }
            }

            if (GetGood(_launchSlot) == null)
            {
                if (_launchingBeats == 0)
                {
                    LaunchAnim = false;
                }
                return;
            }

            int catcherBeats;
            WOCatAndCatcher wocac = FindCatcher(game, out catcherBeats);
            if (wocac != null)
            {
                Good good = GetGood(_launchSlot);
                SetGood(null, _launchSlot);

                float travelTime = 0.75f;
                // Turns the fixed 0.75 flight time into craft ticks. GetMoveTiming is divided by
                // 1000 and the result by MoveCost. Example: 250 and MoveCost 2 give (0.75 / 0.25 +
                // 1) / 2 = 2, plus 1 = 3 ticks. The distance found by FindCatcher does not enter
                // this count.
                int anttwitchbeats = (int)((travelTime / (game.GetMoveTiming() / 1000f) + 1) / WODesc.MoveCost) + 1;
                
                wocac.CatchGood(game, good, travelTime);
                // A catcher with a lower ObjectID than the launcher gets one tick fewer.
                if (wocac.ObjectID < ObjectID)
                {
                    --anttwitchbeats;
                }
                wocac._catchingBeats = anttwitchbeats;
                LaunchAnim = true;

                // Blocks new drop-offs while the throw animates and delays the next launch check
                // by the same two ticks.
                _launchingBeats = 2;    // time to animate throw
            }
        }


        /// <summary>
        /// When the countdown hits zero, moves the caught good into the pickup slot, sets the
        /// countdown to 1 and turns CatchAnim on. The next tick brings it back to 0 with an empty
        /// catch slot, which turns CatchAnim off. Pickup therefore sees the good one tick after it
        /// lands in the pickup slot.
        /// </summary>
        private void ProcessCatch(Game game)
        {
            if (_catchingBeats == 0)
            {
                return;
            }

            --_catchingBeats;

            if (_catchingBeats == 0)
            {
                Good good = GetGood(_catchSlot);
                if (good != null)
                {
                    SetGood(null, _catchSlot);
                    SetGood(good, _pickupSlot);
                    _catchingBeats = 1;
                    CatchAnim = true;
                }
                else
                {
                    CatchAnim = false;
                }
            }
        }

        public void ProcessCraft(Game game)
        {
            // Frozen objects keep both countdowns paused.
            if (IsFrozen())
            {
                return;
            }

            ProcessLaunch(game);
            ProcessCatch(game);
        }

        /// <summary>
        /// Takes the ant's top good into the launch slot only when the slot is empty, no throw
        /// countdown is running, and the ant's connector is exactly one orthogonal step (|dx| +
        /// |dy| = 1) from the launch corner. Otherwise it returns NoDropoff and changes nothing.
        /// </summary>
        public DropoffResult Dropoff(Game game, WOAnt ant)
        {
            if (GetGood(_launchSlot) != null)
            {
                return DropoffResult.NoDropoff;
            }

            if (_launchingBeats > 0)
            {
                return DropoffResult.NoDropoff;
            }

            Assert.Test(ant.GetTopGood() != null);

            WorldLoc offset = GetOffset(_launchSlot);
            WorldLoc checkOffset = new WorldLoc(Loc.X + offset.X, Loc.Y + offset.Y);
            checkOffset.Normalize(game.World.XSize, game.World.YSize);
            WorldLoc testOffset = checkOffset.Diff(ant.CurrConnector.Loc, game.World);
            
            testOffset.X = System.Math.Abs(testOffset.X);
            testOffset.Y = System.Math.Abs(testOffset.Y);
            if (testOffset.X + testOffset.Y != 1)
            {
                return DropoffResult.NoDropoff;
            }

            Good good = ant.GetTopGood();
            ant.SetGood(null, 0);

            SetGood(good, _launchSlot);

            // Starts the two-tick wait traced in ProcessLaunch.
            _launchingBeats = 2;

            Player player = game.GetPlayerByIndex(PlayerIndex);
            // Tracking is recorded only when the owning player exists, the game is not a score
            // updater and the game is not over.
            if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
            {
                player.AddGoodTrackingEvent(GoodTrackingEvent.ToCatapult, good.GoodDesc, ant, this, game.CyclesToCredit);
            }
            
            return DropoffResult.Success;
        }

        /// <summary>
        /// Hands the pickup-slot good to the ant when no catch countdown is running and the ant's
        /// connector is one orthogonal step from the pickup corner. Otherwise it returns false and
        /// leaves the slots unchanged.
        /// </summary>
        public bool Pickup(Game game, WOAnt ant)
        {
            if (GetGood(_pickupSlot) == null)
            {
                return false;
            }

            if (_catchingBeats > 0)
            {
                return false;
            }

            WorldLoc offset = GetOffset(_pickupSlot);
            WorldLoc pickupLoc = new WorldLoc(Loc.X + offset.X, Loc.Y + offset.Y);
            pickupLoc.Normalize(game.World.XSize, game.World.YSize);
            WorldLoc diffLoc = pickupLoc.Diff(ant.CurrConnector.Loc, game.World);

            diffLoc.X = System.Math.Abs(diffLoc.X);
            diffLoc.Y = System.Math.Abs(diffLoc.Y);
            if (diffLoc.X + diffLoc.Y != 1)
            {
                return false;
            }

            Good good = GetGood(_pickupSlot);
            SetGood(null, _pickupSlot);
            ant.SetGood(good, 0);

            Player player = game.GetPlayerByIndex(PlayerIndex);
            if (player != null && !game.IsScoreUpdater && !game.GameIsOver)
            {
                player.AddGoodTrackingEvent(GoodTrackingEvent.FromCatapult, good.GoodDesc, this, ant, game.CyclesToCredit);
            }
            
            return true;
        }
        /// <summary>
        /// Both cycle boundaries empty the object, so no good carries over from one day cycle into
        /// the next.
        /// </summary>
        public void ProcessBeginCycle(Game game)
        {
            ClearGoods();
        }

        public void ProcessEndCycle(Game game)
        {
            ClearGoods();
        }
    }
}
