/*
 * Drives the simulation for an observing client. Like the player client, it queues one cycle-sync
 * request and applies the reply through HandleCycleSync, which fast-forwards to the target
 * increment and marks managers ready. Each frame it also copies finished scores from the
 * ScoreUpdater and steps real time. Unlike the player client it pays no gold and tracks no group
 * income. Real-time stepping begins as soon as the request is queued rather than waiting for the
 * sync, and the replay members do nothing.
 */
using System;

namespace LanleVo.Simulation
{
    public class GameProcessingObserver : GameProcessingClientBase
    {
        /// <summary>
        /// Only read together with _hasRequestedInitialCycleSync in Process, so on its own it does
        /// not block stepping.
        /// </summary>
        bool _waitingOnSync = true;
        bool _hasRequestedInitialCycleSync;

        readonly GameInstance _gameInstance;

        Player _localPlayer;
        /// <summary>
        /// Empty when the game instance has no prince description; it is used to find this
        /// observer's player in Game.
        /// </summary>
        readonly string _princeID;

        public GameProcessingObserver(GameInstance gameInstance) : base(gameInstance.Game)
        {
            _gameInstance = gameInstance;

            PlayerActionQueueMgr = new PlayerActionQueueMgrClient(gameInstance);

            if(gameInstance.PrinceDescription != null)
            {
                _princeID = gameInstance.PrinceDescription.PrinceID;
                Assert.Test(_princeID != null, "_princeID != null");
            }
            else
            {
                _princeID = string.Empty;
            }

            gameInstance.Game.AddCycleSyncHandler(HandleCycleSync);
        }

        public override PlayerActionQueueMgr PlayerActionQueueMgr { get; protected set; }
        public override float CurrCycleIncrementAcrossPhasesAsFloat { get; protected set; }
        public override ScoreUpdater ScoreUpdater { get; protected set; }

        void SetCycleTicksAccumAsFloat()
        {
            // Integer ticks plus the capped fraction of the current move, e.g. 4 + 1 +
            // min(250/100, 1) gives 6.0.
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

            ScoreUpdater = new ScoreUpdater(Game);

            IsReady = true;
        }

        /// <summary>
        /// Requests from other players' indices are ignored; a negative index is applied without
        /// the local-player check.
        /// </summary>
        void HandleCycleSync(int cycleIncrement, int requestByPlayerIndex)
        {
            // Only accept cycle sync requests from the local player
            if(requestByPlayerIndex >= 0)
            {
                if(_gameInstance.LocalPlayer == null) return;                       // This can happen on the School Results screen. It shouldn't do anything special.
                if(requestByPlayerIndex != _gameInstance.LocalPlayer.PlayerIndex) return;
            }

            // Steps one phase at a time with a no-op callback until the across-phase counter
            // equals the target, wrapping through Start when the target is lower.
            while(Game.CurrCycleIncrementAcrossPhases != cycleIncrement)
            {
                ProcessInternal(phase => { });
            }

            Game.UpdateCycleAccums(false);
            // Drops ticks accumulated before the sync so they are not processed as real-time steps
            // afterwards.
            Game.CycleTicksAccum = 0;

            Game.WorldObjectsMgr.SetIsReady();
            Game.GoodsMgr.SetIsReady();

            _waitingOnSync = false;
            _gameInstance.SetHasBeenSynced();
        }

        /// <summary>
        /// Stays retriable: if the player is not found, the flag stays false and the next Process
        /// call tries again.
        /// </summary>
        void HandleInitialCycleSyncRequest()
        {
            if (_hasRequestedInitialCycleSync) return;

            _localPlayer = Game.GetPlayerByPrinceID(_princeID);
            if (_localPlayer == null) return;

            PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionCycleSyncRequest(_localPlayer));
            _hasRequestedInitialCycleSync = true;
        }

        public override void Process()
        {
            HandleInitialCycleSyncRequest();

            // Runs before the pause and readiness checks, so the queued sync request is sent even
            // while paused.
            PlayerActionQueueMgr.Process(false);

            if (Game.Paused) return;
            if (ScoreUpdater == null) return;

            // True only when a time-sliced score pass completes; scores are then copied per
            // matching PlayerIndex for active humans.
            if(ScoreUpdater.Process(true))
            {
                foreach (var player in Game.Players)
                {
                    if(!player.IsActiveHuman) continue;

                    Player scorePlayer = ScoreUpdater.Game.Players[player.PlayerIndex];

                    player.UpdateCycleScore(scorePlayer);
                }
            }

            Game.CheckEndOfGame();

            SetCycleTicksAccumAsFloat();

            // Skips stepping only while the sync request has not yet been queued; once queued,
            // stepping runs each frame even before HandleCycleSync clears _waitingOnSync.
            if(_waitingOnSync && !_hasRequestedInitialCycleSync) return;
            ProcessRealTime(true, phase => { }, () => { });
        }

        /// <summary>
        /// Observers have no replay, so this ignores the callback and IsReplay always reports
        /// false.
        /// </summary>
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
