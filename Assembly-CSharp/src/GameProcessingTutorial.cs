/*
 * Runs the simulation for the tutorial, which has no sync handshake. SetReady resets the counters,
 * steps once in real time, readies the managers, creates the ScoreUpdater and marks the instance
 * synced. SetCycle forces a cycle reset and steps forward to a requested across-phase count with
 * infinite day switched off. It then applies the requested infinite-day setting. Process refreshes
 * the smoothed counter and then, when unpaused and ready, copies finished scores and steps real
 * time.
 */
using System;

namespace LanleVo.Simulation
{
    public class GameProcessingTutorial : GameProcessingClientBase
    {
        readonly GameInstance _gameInstance;

        public GameProcessingTutorial(GameInstance gameInstance) :
            base(gameInstance.Game)
        {
            _gameInstance = gameInstance;
            PlayerActionQueueMgr = new PlayerActionQueueMgrTutorial(gameInstance);
        }

        public override PlayerActionQueueMgr PlayerActionQueueMgr { get; protected set; }
        public override float CurrCycleIncrementAcrossPhasesAsFloat { get; protected set; }
        public override ScoreUpdater ScoreUpdater { get; protected set; }

        public override void ForceCycleReset()
        {
            // Putting the machine at EndCycle means the next steps run RunEndCycle, then Complete,
            // then Start, which restarts the counter.
            ProcessingPhase = ProcessingPhase.EndCycle;
            Game.CurrCycleIncrement = 0;
            Game.CurrCycleIncrementAcrossPhases = 0;
        }

        void SetCycleTicksAccumAsFloat()
        {
            CurrCycleIncrementAcrossPhasesAsFloat =
                Game.CurrCycleIncrementAcrossPhases +
                Game.CycleTicksAccum +
                Math.Min((float)Game.TimeAccum / (float)Game.GetMoveTiming(), 1.0f);
        }

        public override bool IsReady { get; protected set; }

        public override void SetReady()
        {
            Game.CycleTicksAccum = 0;
            Game.CurrCycleIncrement = 0;
            Game.LastTime = DateTime.UtcNow;
            // stopOnCycleEnd is false and the phase callback is null, so the steps can run past a
            // cycle's Complete phase.
            ProcessRealTime(false, null, () => { });

            Game.WorldObjectsMgr.SetIsReady();
            Game.GoodsMgr.SetIsReady();

            ScoreUpdater = new ScoreUpdater(Game);

            _gameInstance.SetHasBeenSynced();

            IsReady = true;
        }

        public override void SetCycle(int cycle, bool infiniteDay)
        {
            ForceCycleReset();

            // Negative targets become 1 while 0 is kept; e.g. SetCycle(-3, true) steps to 1.
            if(cycle < 0)
            {
                cycle = 1;
            }

            // The base only advances the across-phase counter in infinite day during a full cycle,
            // so the day must be finite while stepping toward the target.
            Game.SetInfiniteDay(false);

            while(Game.CurrCycleIncrementAcrossPhases != cycle)
            {
                ProcessInternal(phase => { });
            }

            Game.SetInfiniteDay(infiniteDay);
        }

        public override void Process()
        {
            // This runs before the pause check so the smoothed counter stays current while paused.
            SetCycleTicksAccumAsFloat();

            if(Game.Paused)
            {
                return;
            }

            if(ScoreUpdater == null)
            {
                return;
            }

            if(ScoreUpdater.Process(true))
            {
                foreach(var player in Game.Players)
                {
                    if(!player.IsActiveHuman)
                    {
                        continue;
                    }

                    Player scorePlayer = ScoreUpdater.Game.Players[player.PlayerIndex];

                    player.UpdateCycleScore(scorePlayer);
                }
            }

            // stopOnCycleEnd is true, so real-time stepping halts once a cycle reaches Complete.
            ProcessRealTime(
                true,
                phase => { },
                () => { });
        }

        public override void BeginEndStateReplay(Action<Game> onReplayDone)
        { }

        public override bool IsReplay()
        {
            return false;
        }

        public override void CancelReplay()
        { }
    }
}
