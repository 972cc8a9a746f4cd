/*
 * Runs scoring on a binary copy of the game. Authorized actions are applied to the copy and mark
 * it changed. Process skips the work when nothing changed and no pass is running. A change during
 * a running pass bumps the reset counter and finishes the stale pass before a fresh one starts.
 */
namespace LanleVo.Simulation
{
    public class GameProcessingScoreUpdater : GameProcessingBase
    {
        public bool IsProcessing { get; private set; }

        public GameProcessingScoreUpdater(Game game) : base(game.BinaryCopyForScoreUpdater())
        {
            Game.WorldObjectsMgr.SetIsReady();
            Game.GoodsMgr.SetIsReady();

            ProcessAnims = false;
        }

        /// <summary>
        /// Starting as true makes the first Process call run a pass.
        /// </summary>
        bool _hasChanged = true;

        public void AddPlayerAction(PlayerAction action)
        {
            Assert.Test(action.IsServerAuthorized);

            action.DoAction(Game, false);

            Game.ProcessPlayerActionCycleCompleted();

            _hasChanged = true;
        }

        public bool Process(bool timeslice)
        {
            if(!_hasChanged && !IsProcessing)
            {
                return false;
            }

            if(_hasChanged && IsProcessing)
            {
                Game.IncrementCycleResetCounter();
                ProcessFullCycle(false);
            }

            _hasChanged = false;

            // IsProcessing stays true while a time-sliced pass is unfinished, so later calls
            // resume it.
            bool finished = ProcessFullCycle(timeslice);

            IsProcessing = !finished;
            return finished;
        }
    }
}
