/*
 * Sets the contract for client-side processors: readiness, per-frame processing, scores and
 * end-state replay. ForceCycleReset and SetCycle default to doing nothing; the tutorial processor
 * overrides them.
 */
using System;

namespace LanleVo.Simulation
{
    public abstract class GameProcessingClientBase : GameProcessingBase
    {
        public abstract PlayerActionQueueMgr PlayerActionQueueMgr { get; protected set; }
        public abstract float CurrCycleIncrementAcrossPhasesAsFloat { get; protected set; }
        public abstract ScoreUpdater ScoreUpdater { get; protected set; }

        public abstract void SetReady();

        public abstract void Process();

        public abstract bool IsReady { get; protected set; }

        public abstract void BeginEndStateReplay(Action<Game> onReplayDone);

        public abstract bool IsReplay();
        public abstract void CancelReplay();

        protected GameProcessingClientBase(Game game) : base(game)
        { }

        public virtual void ForceCycleReset() { }

        public virtual void SetCycle(int cycle, bool infiniteDay) { }
    }
}
