/*
 * Holds the phase state machine shared by every processor. ProcessInternal performs one step for
 * the current ProcessingPhase and then advances to the next enum value. The night-run and day-run
 * phases repeat until their step reports it is done. Complete fires the callback and returns to
 * Start. ProcessRealTime spends CycleTicksAccum one step per tick, and ProcessFullCycle steps
 * until Complete or the end of a time slice. A change in the game's CycleResetCounter makes the
 * pending run step end its phase early.
 */
using System;

namespace LanleVo.Simulation
{
    public abstract class GameProcessingBase
    {
        public Game Game { get; private set; }
        public ProcessingPhase ProcessingPhase { get; protected set; }

        public delegate void OnBeginCycle(Game game);
        public delegate void OnEndCycle(Game game);

        public event OnBeginCycle OnBeginCycleEvent;
        public event OnEndCycle OnEndCycleEvent;

        /// <summary>
        /// Passed to ProcessCycleStep; the server and score-updater processors set it to false.
        /// </summary>
        protected bool ProcessAnims = true;
        protected int MillisecondsPerTimeSlice
        {
            get { return 10; }
        }

        /// <summary>
        /// True only inside ProcessFullCycle; it is passed to ProcessCycleStep and lets the counter
        /// advance during an infinite day.
        /// </summary>
        bool RunningFullCycle;
        /// <summary>
        /// -1 means the reset counter has not been captured yet.
        /// </summary>
        int _lastResetCounter = -1;

        protected GameProcessingBase(Game game)
        {
            Assert.Test(game != null);
            Assert.Test(game.WorldObjectsMgr != null);
            Assert.Test(game.GoodsMgr != null);
            Game = game;
            Game.AddMapTestToggled(OnMapTestToggled);
            Game.WorldObjectsMgr.GameProcessingBase = this;
        }

        private void RunCleanup()
        {
            Game.WorldObjectsMgr.Clean(Game);
            Game.GoodsMgr.Clean(Game);
        }

        private void RunBeginCycle()
        {
            Game.UpdateCycleAccums(false);

            // Scores are zeroed only on score-updater or server games, so a client keeps the
            // values copied in through UpdateCycleScore.
            if (Game.IsScoreUpdater || Game.IsServer)
            {
                foreach (Player player in Game.Players)
                {
                    player.CycleScore = 0;
                    player.TradeScore = 0;
                    player.BossContributionScore = 0;
                }
            }

            Game.BeginCycle();
        }

        protected virtual void OnMapTestToggled(bool testing)
        {
            if(testing)
            {
                ProcessFullCycle(false);
            }
        }

        /// <summary>
        /// The first call only captures the counter and returns false; after that it returns true
        /// once per change, e.g. captured 3, then 4 gives true and later calls give false.
        /// </summary>
        private bool CheckResetCounter()
        {
            if(_lastResetCounter == -1)
            {
                _lastResetCounter = Game.CycleResetCounter;
            }

            if(_lastResetCounter != Game.CycleResetCounter)
            {
                _lastResetCounter = Game.CycleResetCounter;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True means more steps remain in the phase; on a reset it returns false without stepping,
        /// so ProcessInternal moves to the next phase.
        /// </summary>
        private bool RunCycleStep()
        {
            if(CheckResetCounter())
            {
                return false;
            }

            RunCleanup();

            return Game.ProcessCycleStep(RunningFullCycle, ProcessAnims);
        }

        private void BeginNightCycle()
        {                       
            Game.BeginNightCycle();
            if (OnBeginCycleEvent != null)
            {
                OnBeginCycleEvent(Game);
            }
        }
        private void EndNightCycle()
        {
            Game.EndNightCycle();
            RunCleanup();
            if (OnEndCycleEvent != null)
            {
                OnEndCycleEvent(Game);
            }
        }

        private bool RunNightStep()
        {
            if (CheckResetCounter())
            {
                return false;
            }

            RunCleanup();
            return Game.ProcessNightStep();
        }

        private void RunEndCycle()
        {
            Game.EndCycle();
            RunCleanup();
        }

        /// <summary>
        /// Returns true if all processing has been completed this frame.
        /// </summary>
        protected bool ProcessRealTime(bool stopOnCycleEnd, Action<ProcessingPhase> phaseCompleted, Action tickComplete)
        {
            // With zero ticks per move cycle, nothing is stepped and accumulated ticks are kept.
            if (Game.Config.NumTicksInMoveCycle(Game.CurrCycleIncrement) == 0)
            {
                return false;
            }

            Game.UpdateCycleAccums(false);
            // One step per accumulated tick, e.g. 3 gives up to 3 steps; a pause or a forced break
            // stops early and leaves the remaining ticks for later.
            while (Game.CycleTicksAccum > 0)
            {
                ProcessInternal(phaseCompleted);

                if (Game.Paused)
                {
                    break;
                }

                if (Game.DoForceBreakFromProcessing)
                {
                    Game.ClearForceBreakFromProcessing();
                    break;
                }

                tickComplete();

                // Breaking before the decrement leaves the tick that reached Complete in the
                // accumulator.
                if (stopOnCycleEnd && ProcessingPhase == ProcessingPhase.Complete)
                {
                    break;
                }

                Game.CycleTicksAccum--;
            }

            return ProcessingPhase == ProcessingPhase.Complete;
        }

        /// <summary>
        /// Returns true if all processing has been completed this frame.
        /// </summary>
        protected bool ProcessFullCycle(bool timeSliced)
        {
            RunningFullCycle = true;

            long start = DateTime.UtcNow.Ticks;
            // At least one step always runs before the time-slice check.
            do
            {
                ProcessInternal(null);

                if (ProcessingPhase == ProcessingPhase.Complete)
                {
                    break;
                }

                if (timeSliced)
                {
                    var time = DateTime.UtcNow;
                    // The budget is 10 ms, which is 100,000 DateTime ticks at 10,000 per
                    // millisecond.
                    if (time.Ticks - start >= MillisecondsPerTimeSlice * TimeSpan.TicksPerMillisecond)
                        break;
                }
            } while (true);

            RunningFullCycle = false;

            return ProcessingPhase == ProcessingPhase.Complete;
        }

        protected void ProcessInternal(Action<ProcessingPhase> phaseCompleted)
        {
            bool incrementPhase = true;
            switch (ProcessingPhase)
            {
                case ProcessingPhase.Start:
                    // Start sets -1 so the increment below leaves the counter at 0 after the first
                    // step of a cycle.
                    Game.CurrCycleIncrementAcrossPhases = -1;
                    Game.CurrCycleIncrement = 0;
                    break;
                case ProcessingPhase.Cleanup:
                    RunCleanup();
                    break;
                case ProcessingPhase.BeginNightCycle:
                    BeginNightCycle();
                    break;
                case ProcessingPhase.RunNightCycle:
                    incrementPhase = !RunNightStep();
                    break;
                case ProcessingPhase.EndNightCycle:
                    EndNightCycle();
                    break;
                case ProcessingPhase.BeginCycle:
                    RunBeginCycle();
                    break;
                case ProcessingPhase.RunDayCycle:
                    incrementPhase = !RunCycleStep();
                    break;
                case ProcessingPhase.EndCycle:
                    RunEndCycle();
                    break;
                // Complete calls the callback and returns early, so no processed-cycle trigger
                // fires and the counter does not advance on this step.
                case ProcessingPhase.Complete:
                    if (null != phaseCompleted)
                    {
                        phaseCompleted(ProcessingPhase);
                    }
                    ProcessingPhase = ProcessingPhase.Start;

                    return;
            }

            Game.TriggerOnProcessedCycle();
                        
            // During an infinite day the counter is frozen except inside ProcessFullCycle.
            if (!Game.InfiniteDay || RunningFullCycle)
            {
                Game.CurrCycleIncrementAcrossPhases++;
            }

            if (incrementPhase)
            {
                // The callback receives the phase that just finished, before the phase moves on.
                if (null != phaseCompleted)
                {
                    phaseCompleted(ProcessingPhase);
                }
                ProcessingPhase = (ProcessingPhase)((int)ProcessingPhase + 1);
            }
        }
    }
}
