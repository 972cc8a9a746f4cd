/*
 * Runs the client-side simulation each frame. It queues one cycle-sync request for the local
 * player. Until the game calls HandleCycleSync, it only drains the action queue and refreshes
 * scores; after that it steps the live game in real time and pays gold from the ScoreUpdater's
 * per-player scores. BeginEndStateReplay resets the cycle and walks through every ice-fortress
 * tower in dropoff order, adjusting sim speed and camera, until the list empties or CancelReplay
 * runs. At that point any callbacks registered with BeginEndStateReplay run once.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class GameProcessingClient : GameProcessingClientBase
    {
        /// <summary>
        /// Stays true until HandleCycleSync runs; while true, Process still updates scores but
        /// skips real-time stepping, gold, group income and replay.
        /// </summary>
        bool _waitingOnSync = true;
        /// <summary>
        /// Set only after the request is actually queued, so it is sent once even though Process
        /// calls MakeInitialCycleSyncRequest every frame.
        /// </summary>
        bool _hasRequestedInitialCycleSync;

        readonly GameInstance _gameInstance;

        Player _localPlayer;
        readonly string _princeID;

        /// <summary>
        /// Towers still to be shown, sorted by ascending DropoffTick; null means no replay is
        /// running, which is exactly what IsReplay reports.
        /// </summary>
        List<WOIceTower> _replayTowers;

        /// <summary>
        /// Tick count passed to UpdateGold; 0 means not yet computed, so Process fills it from the
        /// current increment, and each finished score pass replaces it with the whole-day count
        /// from NumTicksInAllPhases(int.MaxValue).
        /// </summary>
        int _lastTicksInDay;

        public GameProcessingClient(GameInstance gameInstance) : base(gameInstance.Game)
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

            // Lets the game call HandleCycleSync with a target cycle increment and the index of
            // the requesting player.
            gameInstance.Game.AddCycleSyncHandler(HandleCycleSync);
        }

        public override PlayerActionQueueMgr PlayerActionQueueMgr { get; protected set; }
        public override float CurrCycleIncrementAcrossPhasesAsFloat { get; protected set; }
        public override ScoreUpdater ScoreUpdater { get; protected set; }

        void SetCycleTicksAccumAsFloat()
        {
            // Whole ticks plus the fraction of the current move, e.g. 12 across phases + 2
            // accumulated + TimeAccum 30 of move timing 100 gives 14.3; the fraction is capped at
            // 1 so a long frame never adds more than one extra tick.
            CurrCycleIncrementAcrossPhasesAsFloat =
                Game.CurrCycleIncrementAcrossPhases +
                Game.CycleTicksAccum +
                Math.Min((float)Game.TimeAccum / (float)Game.GetMoveTiming(), 1.0f);
        }

        public override bool IsReady { get; protected set; }

        public override void SetReady()
        {
            // Process returns early while ScoreUpdater is null, so nothing beyond the action queue
            // runs until SetReady is called.
            Game.CycleTicksAccum = 0;
            Game.CurrCycleIncrement = 0;

            ScoreUpdater = new ScoreUpdater(Game);

            IsReady = true;
        }

        void HandleCycleSync(int cycleIncrement, int requestByPlayerIndex)
        {
            // Only accept cycle sync requests from the local player
            if(requestByPlayerIndex >= 0)
            {
                if(_gameInstance.LocalPlayer == null) return;                       // This can happen on the School Results screen. It shouldn't do anything special.
                if(requestByPlayerIndex != _gameInstance.LocalPlayer.PlayerIndex) return;
            }

            // Each step normally adds one to the counter. Complete wraps to Start, which resets
            // the counter to -1 before the increment, so a target below the current value is
            // reached on the following cycle. For example, from 2 to 5 takes three steps.
            while(Game.CurrCycleIncrementAcrossPhases != cycleIncrement)
            {
                ProcessInternal(phase => { });
            }

            Game.UpdateCycleAccums(false);
            // Zeroing after UpdateCycleAccums drops any ticks accumulated before the sync so they
            // are not replayed as extra real-time steps.
            Game.CycleTicksAccum = 0;

            Game.WorldObjectsMgr.SetIsReady();
            Game.GoodsMgr.SetIsReady();

            // From the next Process call onward, real-time stepping, gold and replay handling are
            // enabled.
            _waitingOnSync = false;
            _gameInstance.SetHasBeenSynced();
        }

        void MakeInitialCycleSyncRequest()
        {
            if(_hasRequestedInitialCycleSync) return;

            // If no player matches the prince ID yet, the method returns without setting the flag,
            // so the next frame tries again.
            _localPlayer = Game.GetPlayerByPrinceID(_princeID);
            if(_localPlayer == null) return;

            PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionCycleSyncRequest(_localPlayer));
            _hasRequestedInitialCycleSync = true;
        }

        public override void Process()
        {
            MakeInitialCycleSyncRequest();

            // The action queue is drained before the pause and readiness checks, so queued
            // actions, including the sync request, still go out while paused or before SetReady.
            PlayerActionQueueMgr.Process(false);

            if(Game.Paused) return;
            if(ScoreUpdater == null) return;

            if(_lastTicksInDay == 0)
            {
                _lastTicksInDay = Game.Config.NumTicksInAllPhases(Game.CurrCycleIncrement);
            }

            // A true result means a time-sliced score pass finished; each active human then copies
            // the score of the player with the same PlayerIndex in the updater's game.
            if(ScoreUpdater.Process(true))
            {
                foreach(var player in Game.Players)
                {
                    if(!player.IsActiveHuman) continue;

                    Player scorePlayer = ScoreUpdater.Game.Players[player.PlayerIndex];

                    player.UpdateCycleScore(scorePlayer);
                }

                _lastTicksInDay = ScoreUpdater.Game.Config.NumTicksInAllPhases(int.MaxValue);
            }

            // Runs every unpaused frame after scoring, even while still waiting on sync.
            Game.CheckEndOfGame();

            SetCycleTicksAccumAsFloat();

            // SetCycleTicksAccumAsFloat has already run, so the smoothed counter stays current
            // before sync even though the game itself does not advance.
            if(_waitingOnSync) return;
            ProcessRealTime(true, phase => { }, () => { });

            // One timestamp is shared by all players so each gold update in this frame uses the
            // same time.
            DateTime now = DateTime.UtcNow;

            // Sum of current scores of active humans, e.g. 30 and 50 give 80; each active human
            // then keeps the largest sum seen so far in MaxGroupIncome.
            int groupScore = 0;
            foreach(var player in Game.Players)
            {
                if(!player.IsActiveHuman)
                {
                    continue;
                }
                int score = ScoreUpdater.GetCurrentScore(player.PlayerIndex);
                groupScore += score;
                player.UpdateGold(Game, _lastTicksInDay, now, score);
            }

            foreach(var player in Game.Players)
            {
                if(!player.IsActiveHuman)
                {
                    continue;
                }

                player.MaxGroupIncome = Math.Max(player.MaxGroupIncome, groupScore);
            }

            ProcessReplay();
        }

        void ProcessReplay()
        {
            // Towers whose DropoffTick has been reached, or all of them while the counter is
            // negative at cycle start, are popped; the loop stops at the first tower still ahead.
            if(_replayTowers != null)
            {
                // Becomes true once any tower is popped this frame, so the camera only moves when
                // the head of the list changes.
                bool isFirst = false;
                while(_replayTowers.Count > 0)
                {
                    var tower = _replayTowers[0];
                    if(tower.DropoffTick <= Game.CurrCycleIncrementAcrossPhases || Game.CurrCycleIncrementAcrossPhases < 0)
                    {
                        _replayTowers.RemoveAt(0);
                        isFirst = true;
                    }
                    else
                    {
                        // Within 20 ticks of the next dropoff the speed returns to normal; a
                        // freshly exposed tower farther away gets one speed-up instead, e.g.
                        // counter 100 and next dropoff 150 speeds up, and at 130 the reset brings
                        // it back.
                        if(tower.DropoffTick <= Game.CurrCycleIncrementAcrossPhases + 20)
                        {
                            Game.ResetSimSpeed();
                        }

                        if(isFirst)
                        {
                            if(tower.DropoffTick > Game.CurrCycleIncrementAcrossPhases + 20)
                            {
                                Game.ResetSimSpeed();
                                Game.IncreaseSimSpeed();
                            }
                            Globals.GameInstance.CameraController.FocusOnWorldObject(tower, true);
                        }
                        break;
                    }
                }

                // Finishing clears the list, restores speed and fires then discards the callbacks,
                // so they run once per replay.
                if(_replayTowers.Count == 0)
                {
                    Game.ResetSimSpeed();
                    _replayTowers = null;

                    if(_onReplayDone != null)
                    {
                        _onReplayDone(Game);
                        _onReplayDone = null;
                    }
                }
            }
        }

        public override bool IsReplay()
        {
            return _replayTowers != null;
        }

        public override void CancelReplay()
        {
            // Returns early when no replay is running, so the callbacks are never fired by a
            // cancel alone.
            if(!IsReplay())
            {
                return;
            }

            Game.ResetSimSpeed();
            _replayTowers = null;

            if(_onReplayDone != null)
            {
                _onReplayDone(Game);
                _onReplayDone = null;
            }
        }

        /// <summary>
        /// Callbacks accumulate through += in BeginEndStateReplay and are dropped after the single
        /// call in ProcessReplay or CancelReplay.
        /// </summary>
        event Action<Game> _onReplayDone;

        public override void BeginEndStateReplay(Action<Game> onReplayDone)
        {
            if(onReplayDone != null)
            {
                _onReplayDone += onReplayDone;
            }

            // Forces a sync to increment 0 using the local player's own index, so it passes the
            // filter. This needs LocalPlayer to be set, and ScoreUpdater to exist from SetReady.
            HandleCycleSync(0, _gameInstance.LocalPlayer.PlayerIndex);

            // Any time-sliced pass still in progress is completed first, so the towers read below
            // come from a finished pass.
            if(ScoreUpdater.IsProcessing)
            {
                ScoreUpdater.Process(false);
            }

            var towers = new List<WOIceTower>();

            // Objects are selected by the key string, and the foreach casts each match to
            // WOIceFortress and each totem to WOIceTower.
            var allIceFortresses = ScoreUpdater.Game.WorldObjectsMgr.AllWorldObjects.FindAll(wo => wo.WODesc.Key == "wo_icefortress");
            foreach(WOIceFortress iceFortress in allIceFortresses)
            {
                foreach(WOIceTower iceTower in iceFortress.Totems)
                {
                    towers.Add(iceTower);
                }
            }

            ScoreUpdater.Process(false);

            // Ascending by DropoffTick; equal ticks compare as 0, and List.Sort is not stable, so
            // the order of towers sharing a tick is unspecified.
            towers.Sort((a, b) =>
                            {
                                if(a.DropoffTick == b.DropoffTick)
                                {
                                    return 0;
                                }
                                return a.DropoffTick < b.DropoffTick ? -1 : 1;
                            });

            // The first loop steps while the counter is positive, which ends once the cycle wraps
            // through Start. The second loop keeps stepping while it is still negative, so the
            // replay begins from counter 0 or above.
            while(Game.CurrCycleIncrementAcrossPhases > 0)
            {
                ProcessInternal(null);
            }

            while(Game.CurrCycleIncrementAcrossPhases < 0)
            {
                ProcessInternal(null);
            }

            _replayTowers = towers;

            if(_replayTowers.Count > 0)
            {
                // The camera shows the first tower immediately; ProcessReplay refocuses after each
                // later pop.
                Globals.GameInstance.CameraController.FocusOnWorldObject(_replayTowers[0], true);
            }
        }
    }
}
