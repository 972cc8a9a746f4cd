/*
 * Simulates an ant that walks from connector to connector, carrying a stack of goods.
 * BeginProcessing registers handlers under separate processing types. PreMove picks the next
 * connector and rotation. MoveCycles moves a closed loop of mutually blocking ants together. Move
 * performs a scheduled step, first asking any blocking ants to move. Action drops goods at, then
 * picks goods up from, neighbouring cells. These handlers share _nextMoveTime, _nextRotation,
 * PendingMove and _retryAction, so a change to one handler affects the others. At the end of the
 * day the ant turns around and empties its stack, and at the end of the night it dies.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class WOAnt : DynamicObject, GoodContainer, Carrier
    {
        private List<Good> _goods;
        private WOAntNode _node;
        /// <summary>
        /// A value of -1 means no move is scheduled yet; ProcessPreMove then aligns the first move
        /// to a multiple of the next connector's MovementCost.
        /// </summary>
        private int _nextMoveTime = -1;
        private int _nextRotation = -1;
        /// <summary>
        /// Records the tick of the last non-forced move, so that recursive calls to
        /// ProcessMoveInternal move an ant at most once per tick.
        /// </summary>
        private int _lastProcessedMoveGameTick = -1;
        private int _numGoodsAllowed = 1;

        public AntPauseType AntPauseType
        {
            get;
            private set;
        }

        private int _pauseTicks;
        private bool _hasMoved;
        /// <summary>
        /// Set by a StopMovement dropoff. While set, ProcessMoveCycles skips this ant, and
        /// ProcessMoveInternal only reschedules the ant instead of moving it. ProcessAction resets
        /// it at the start of each action.
        /// </summary>
        private bool _retryAction;

        /// <summary>
        /// When set, CheckForDeath calls this handler instead of dying at once; the ant dies only
        /// if the handler returns true.
        /// </summary>
        public Func<WOAnt, bool> DeathHandler;

        private float _animTime = 0.3f;

        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            // At least one slot, even when the description allows zero resources.
            _numGoodsAllowed = Math.Max(WODesc.MaxResources, 1);
            AntPauseType = AntPauseType.None;
            _goods = new List<Good>(_numGoodsAllowed);

            if (!WODesc.CanJump)
            {
                // Non-jumping ants scale the animation length with move speed; for example, a
                // timing of 500 with MoveCost 2 gives 500*2/1000 = 1.0.
                _animTime = world.Game.GetMoveTiming()*WODesc.MoveCost/1000.0f;
            }
        }

        public override void BeginProcessing(Game game)
        {
            // Older rules use ProcessCagedAction, which clamps _nextMoveTime to the current tick
            // before running the same action.
            if (game.GameDescription.Version < RulesVersion.ItemSwap)
            {
                game.WorldObjectsMgr.AddToProcessingList(this, ProcessCagedAction, ProcessingType.Action, WODesc.MoveCost);
            }
            else
            {
                game.WorldObjectsMgr.AddToProcessingList(this, ProcessAction, ProcessingType.Action, WODesc.MoveCost);
            }

            // Animation runs only on clients that are not score updaters.
            if ((!game.WorldObjectsMgr.IsServer) && (!game.IsScoreUpdater))  
            {
                game.WorldObjectsMgr.AddToProcessingList(this, ProcessAnimation, ProcessingType.Animation, WODesc.MoveCost);
            }
            
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessPreMove, ProcessingType.PreMove, WODesc.MoveCost);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessMoveCycles, ProcessingType.MoveCycles, WODesc.MoveCost);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessMove, ProcessingType.Move, WODesc.MoveCost);

            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginNightCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndNightCycle, 1);
        }

        private void SetTutorialPause(AntPauseType type)
        {
        }

        public int NumGoodSlots
        {
            get { return _numGoodsAllowed; }
        }

        public void ClearGoods()
        {
            Assert.Test(_goods != null, "_goods != null");
            foreach (Good good in _goods)
            {
                Assert.Test(good != null, "good != null");
                good.ClearOwner();
            }
            _goods.Clear();
        }

        public Good GetGood(int slot)
        {
            if (slot < _goods.Count)
            {
                return _goods[slot];
            }

            return null;
        }

        public Good GetTopGood()
        {
            if (_goods.Count > 0)
            {
                return _goods[_goods.Count - 1];
            }

            return null;
        }

        /// <summary>
        /// Treats the goods as a stack and only slot 0 may be passed. A null good pops the top good
        /// and clears its owner. A non-null good must have no owner and a free slot, and is pushed
        /// with its stack index as the owner slot.
        /// </summary>
        public void SetGood(Good good, int slot = 0)
        {
            Assert.Test(slot == 0);

            if (good == null)
            {
                // last taken off the stack
                int actualSlot = _goods.Count - 1;
                Assert.Test(actualSlot >= 0, "actualSlot >= 0");

                Good disownedGood = _goods[actualSlot];
                Assert.Test(disownedGood != null, "disownedGood != null");
                Assert.Test(disownedGood.Owner == this, "disownedGood.Owner == this");
                disownedGood.ClearOwner();
                _goods.RemoveAt(actualSlot);
            }
            else
            {
                // push into first available slot
                Assert.Test(_goods.Count < _numGoodsAllowed, "_goods.Count < _numGoodsAllowed");
                Assert.Test(good.Owner == null, "good.Owner == null");

                good.SetOwner(this, _goods.Count, MoveType.Linear, 0.2f);
                _goods.Add(good);
            }
        }

        public override bool HasProcessedMove(int currGameTick)
        {
            return currGameTick == _lastProcessedMoveGameTick;
        }

        public override void Die(Game game)
        {
            base.Die(game);
            ClearGoods();
        }

        public WOAntNode Node
        {
            get { return _node; }
            set { _node = value; }
        }


        private void ProcessBeginNightCycle(Game game)
        {
            if (CheckForDeath(game))
            {
                return;
            }

            // Adding 2 modulo 4 reverses the facing, for example 3 becomes 1, so the ant heads
            // back.
            SetRotation(game.World, (Rotation + 2) % 4);
            ClearGoods();
        }

        private void ProcessEndCycle(Game game)
        {
            Die(game);
        }

        private bool ProcessDrop(Game game)
        {
            // Acts only on the tick the ant is scheduled to move, so a drop cannot happen between
            // steps.
            if (game.GameTicks != _nextMoveTime) return false;
            if (_goods.Count == 0) return false;
            if (CurrConnector == null) return false;
            if (CurrConnector.Loc == null) return false;
            
            // Cells come in the order given by GetCardinalCellsByAntPriority for the current
            // rotation, so the first dropoff that succeeds wins.
            TerrainObjectGridCell[] cardinalCells = game.World.GetCardinalCellsByAntPriority(CurrConnector.Loc, Rotation);
            for (int i = 0; i < Constants.NUM_CARDINALS; ++i)
            {
                TerrainObjectGridCell cell = cardinalCells[i];
                GoodDropoff dropoff = cell.TerrainObject as GoodDropoff;
                if (dropoff == null)
                {
                    continue;
                }

                DropoffResult result = dropoff.Dropoff(game, this);
                if (result == DropoffResult.Success)
                {
                    ClearTempDialog();

                    // show pause after dropoff of the last good, but not after dropoff of the first good of a double
                    if (_goods.Count == 0 && IsTutorialObject)
                    {
                        SetTutorialPause(AntPauseType.Dropoff);
                    }
                    break;  //Only one dropoff per move
                }
                else if (result == DropoffResult.StopMovement)
                {
                    SetTempDialog(new List<string>{
                                      "I'm lost! The layout changed during the day so I ended up here by " +
                                                   "accident. Rework your roads so that I can deliver with no intervention, day after day."},
                                  DialogInfoType.ShowAlways);
                    // Marks the ant so that its move is postponed and the dropoff is tried again
                    // on a later action.
                    _retryAction = true;
                    break;
                }
            }
            // Returns false on every path, so ProcessAction always goes on to ProcessPickup.
            return false;
        }

        private void ProcessPickup(Game game)
        {
            if (game.GameTicks != _nextMoveTime) return;

            if (_goods.Count >= _numGoodsAllowed) return;
            if (CurrConnector.Loc == null) return;
            
            TerrainObjectGridCell[] cardinalCells = game.World.GetCardinalCellsByAntPriority(CurrConnector.Loc, Rotation);

            // Under older rules, a failed pickup that leaves the ant still empty moves on to the
            // next cell. Once the ant holds anything, it stops after the first pickup it finds,
            // whether or not that pickup succeeded. Newer rules stop only on a success.
            bool pickupTotallyFoxConfusing = game.GameDescription.Version < RulesVersion.SkippedCherryTrees;

            for (int i = 0; i < Constants.NUM_CARDINALS; ++i)
            {
                TerrainObjectGridCell cell = cardinalCells[i];

                GoodPickup pickup = cell.TerrainObject as GoodPickup;
                if (pickup == null)
                {
                    continue;
                }

                bool success = pickup.Pickup(game, this);
                if (_goods.Count == 0 && pickupTotallyFoxConfusing)
                {
                    continue;
                }

                if (success || pickupTotallyFoxConfusing)
                {
                    if (IsTutorialObject)
                    {
                        SetTutorialPause(AntPauseType.Pickup);
                    }
                    break;  //Only one pickup per move
                }
            }
        }

        /// <summary>
        /// Score updaters never die here. The ant dies when it has no node, when its node is
        /// frozen, or when its current connector has no location or a frozen terrain object.
        /// Returns true whenever a death condition holds, even when DeathHandler declines, so that
        /// callers skip the rest of their step.
        /// </summary>
        private bool CheckForDeath(Game game)
        {
            if (game.IsScoreUpdater)
            {
                return false;
            }
            if (_node == null || _node.IsFrozen() ||
                (CurrConnector != null && (CurrConnector.Loc == null || CurrConnector.TerrainObject.IsFrozen())))
            {
                if (DeathHandler != null)
                {
                    if (DeathHandler(this))
                    {
                        Die(game);
                    }
                    return true;
                }
                else
                {
                    Die(game);
                    return true;
                }
            }

            return false;
        }

        private void ProcessPreMove(Game game)
        {
            if (CheckForDeath(game))
            {
                return;
            }

            // While paused, each pre-move only counts the pause down and resets the pause type at
            // zero.
            if (_pauseTicks > 0)
            {
                --_pauseTicks;
                if (_pauseTicks == 0)
                {
                    AntPauseType = AntPauseType.None;
                }
                return;
            }

            // Does nothing before the scheduled move; -1 means no move is scheduled yet, so the
            // ant continues.
            if (game.GameTicks < _nextMoveTime && _nextMoveTime != -1) return;

            NextNextConnector = null;
            PendingMove = true;
            // PendingMove stays true even when no next connector is found; StuckAtDeadEnd then
            // stops ProcessMoveInternal.
            NextConnector = CurrConnector.GetNextConnectorForAnt(Rotation, out _nextRotation, PlayerIndex);

            if (NextConnector == null) return;

            if (_nextMoveTime == -1)
            {
                // Rounds the current tick up to the connector's cost; for example, tick 7 with
                // cost 3 gives 3*ceil(7/3) = 9.
                _nextMoveTime = (NextConnector.MovementCost * DivideRoundUp(game.GameTicks, NextConnector.MovementCost));
            }

            int followingNextRotation;
            NextNextConnector = NextConnector.GetNextConnectorForAnt(_nextRotation, out followingNextRotation, PlayerIndex);

            if ((NextNextConnector != null) && (IsTutorialObject))
            {
                // For example, a next rotation of 0 and a following rotation of 3 give (4+0-3)%4 =
                // 1, which counts as an intersection.
                bool nextIsIntersection = ((4 + _nextRotation - followingNextRotation) % 4) == 1;
                if (nextIsIntersection)
                {
                    int distance;
                    MovementConnector curbConnector = NextConnector.GetConnector(Rotation, 2, out distance);
                    if (curbConnector != null)  //we are waiting at the curb for a shot at this intersection
                    {
                        SetTutorialPause(AntPauseType.Intersection);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the chain of ants, each blocking the previous one's next connector. If the chain
        /// leads back to this ant, every ant in the loop is moved at once.
        /// </summary>
        private void ProcessMoveCycles(Game game)
        {
            if (!PendingMove || _retryAction)
            {
                return;
            }

            WOAnt current = this;
            int n = 0;

            // Reuses the shared game.LoopList: it overwrites the existing entries, appends beyond
            // them, and ignores stale entries past pathN.
            List<WOAnt> path = game.LoopList;
            int pathN = 0;
            int traverseN = path.Count;
            while (current != null && current.NextConnector != null)
            {
                n++;
                if (n > 2000)
                {
                    Assert.Test(false, "flan loop of > 2000 found?", delegate(Dictionary<string, string> details, List<string> dumpList)
                    {
                        details["GameID"] = game.GameDescription.GameID;
                    });
                    break;
                }

                WOAnt next = current.NextConnector.GetNextObjectInCycle(current) as WOAnt;
                if (next == null)
                {
                    break;
                }

                if (next._retryAction)
                {
                    break;
                }

                // CycleMarker equal to this means the ant was already visited on this walk, which
                // ends a loop that does not come back to the start.
                if (next.CycleMarker == this)
                {
                    break;
                }

                next.CycleMarker = this;
                if (pathN < traverseN)
                {
                    path[pathN] = current;
                }
                else
                {
                    path.Add(current);
                }

                pathN++;

                if (next != this)
                {
                    current = next;
                }
                else
                {
                    // clear curr connectors first since incrementing positions when there was a cycle introduced
                    //  multi-update anomalies
                    for (int i=0; i<pathN; i++)
                    {
                        WOAnt pathAnt = path[i];
                        pathAnt.SavedCurrConnector = pathAnt.CurrConnector;
                        pathAnt.ClearLocation();
                    }

                    for (int i=0; i<pathN; i++)
                    {
                        WOAnt pathAnt = path[i];
                        // force=true skips the space check, and PendingMove is cleared, so the
                        // later ProcessMove does nothing for these ants.
                        pathAnt.ProcessMoveInternal(game, true);
                        pathAnt.PrevConnector = pathAnt.SavedCurrConnector;
                        Assert.Test(pathAnt.CurrConnector != null, "ant.CurrConnector != null", false);
                    }

                    break;
                }
            }
        }

        private void ProcessMove(Game game)
        {
            if (!PendingMove)
            {
                return;
            }

            ProcessMoveInternal(game, false);
        }

        /// <summary>
        /// Ceiling division for positive values, for example (7+3-1)/3 = 3.
        /// </summary>
        private static int DivideRoundUp(int dividend, int divisor)
        {
            return (dividend + divisor - 1)/divisor;
        }

        private void ProcessMoveInternal(Game game, bool force)
        {
            if (CheckForDeath(game))
            {
                return;
            }

            Assert.Test(force || CurrConnector != null);

            if (game.GameTicks < _nextMoveTime)
            {
                Assert.Test(!force, "!force on gameticks", false);
                return;
            }

            if (_retryAction)
            {
                if (NextConnector != null)
                {
                    // Pushes the retry past the current tick; for example, connector cost 1,
                    // MoveCost 4 and tick 10 give 4*(1+3) = 16.
                    int movementCost = NextConnector.MovementCost*WODesc.MoveCost;
                    _nextMoveTime = movementCost*(1 + DivideRoundUp(game.GameTicks, movementCost));
                }
                else
                {
                    _nextMoveTime = _nextMoveTime + WODesc.MoveCost;
                }
                Assert.Test(!force, "!force on _retryAction", false);
                return;  // Infiltrator ant incorrectly dropped something, it will want to move on its next action.
            }

            if (StuckAtDeadEnd())
            {
                Assert.Test(!force, "!force on stuckatdeadend", false);
                return;
            }

            // Non-forced moves mark the tick before recursing, so a chain of blockers that leads
            // back to this ant returns here instead of looping.
            if (!force)
            {
                if (HasProcessedMove(game.GameTicks))
                {
                    return;
                }

                _lastProcessedMoveGameTick = game.GameTicks;

                // Asks each pending ant on the target connector to move first, then checks again.
                // If there is still no space, the ant stays put and keeps PendingMove for a later
                // attempt.
                if (!NextConnector.IsSpaceAvailable(this))
                {
                    foreach (DynamicObject dynaObj in NextConnector.CurrDynaObjects)
                    {
                        WOAnt antObj = dynaObj as WOAnt;
                        if (antObj == null)
                        {
                            continue;
                        }

                        if (antObj.PendingMove)
                        {
                            antObj.ProcessMoveInternal(game, false);
                        }
                        Assert.Test(PendingMove);
                        
                        if (NextConnector.IsSpaceAvailable(this))
                        {
                            break;
                        }
                    }

                    if (!NextConnector.IsSpaceAvailable(this))
                    {
                        return;
                    }
                }
            }

            // NextConnector becomes the current location here, so the scheduling below uses the
            // cost of the connector just entered.
            SetRotation(game.World, _nextRotation);
            SetLastMoveTick(game.GameTicks);
            SetLocation(NextConnector, game.GameTicks);

            Assert.Test(CurrConnector != null, "CurrConnector != null", false);

            if (IsTutorialObject && MoveCounter == 2)
            {
                SetTutorialPause(AntPauseType.Emerge);
            }

            int movemen = NextConnector.MovementCost*WODesc.MoveCost;
            // Schedules the next move past the current tick; for example, cost 1, MoveCost 4 and
            // tick 10 give 16. With a following connector of total cost 6, the time is rounded up
            // to 18.
            _nextMoveTime = movemen*(1 + DivideRoundUp(game.GameTicks, movemen));
            if (NextNextConnector != null)
            {
                int followingMovement = NextNextConnector.MovementCost*WODesc.MoveCost;
                _nextMoveTime = followingMovement*DivideRoundUp(_nextMoveTime, followingMovement);
            }
            
            PendingMove = false;
            _nextRotation = -1;
            _hasMoved = true;
        }

        public bool HasMoved
        {
            get { return _hasMoved; }
        }


        public bool StuckAtDeadEnd()
        {
            return NextConnector == null;
        }

        private void ProcessAnimation(Game game)
        {
            if (CurrConnector == null)
            {
                return;
            }

            // Refreshes stacking on both the current and previous connectors on every call, even
            // when no new animation is needed.
            CurrConnector.UpdateStacking(game.GameTicks);
            if (PrevConnector != null)
            {
                PrevConnector.UpdateStacking(game.GameTicks);
            }


            if (!NeedsAnimationProcess)
            {
                return;
            }

            if (GameObject == null)
            {
                return;
            }

            AntMoveDesc moveDesc = AntMoveDescFactory.GetMoveDesc(StackLevel, Rotation, CurrConnector.Loc.X, CurrConnector.Loc.Y,
                                                                  _animTime, game.GameAnimationTimer, ShouldDoJumpSwap(), MoveCounter == 2, true);
            // Passes the move description to the Unity object by message, then clears the flag so
            // each move is animated once.
            GameObject.SendMessage("AddMoveDesc", moveDesc);

            NeedsAnimationProcess = false;
        }

        private void ProcessCagedAction(Game game)
        {
            // Initially -1, so the first caged action raises it to the current tick, and the drop
            // and pickup tick checks pass at once.
            _nextMoveTime = Math.Max(_nextMoveTime, game.GameTicks);
            ProcessAction(game);
        }

        private void ProcessAction(Game game)
        {
            // Skips actions until the ant has a previous connector, and resets _retryAction so
            // that a StopMovement dropoff blocks movement only until the next action.
            if (PrevConnector == null) return;
            _retryAction = false;
            if (ProcessDrop(game))
            {
                return;
            }
            ProcessPickup(game);
        }
    }
}
