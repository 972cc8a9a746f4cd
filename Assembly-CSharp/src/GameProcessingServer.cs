/*
 * Runs the server-side simulation for a game. The constructor readies the managers, recomputes
 * accumulators, credits two cycles and picks a random second within every five. InitialProcessing
 * returns true at once when no cycles are credited, and otherwise runs a full cycle, optionally
 * time-sliced. FinalizeInitialProcessing clears the credits, pays each human a whole day of gold,
 * logs results and folds the current increment into CycleTicksAccum before calling Process.
 * Process runs a full cycle in its five-second slot, or when forced, and updates gold and group
 * income. On a detected end of game it applies and sends boss and XP events for each active human,
 * then ends the game.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class GameProcessingServer : GameProcessingBase
    {
        readonly ServerMessageDaemon _gameServer;
        /// <summary>
        /// Value 0–4 from Random.Next(5); e.g. 3 makes Process run at seconds 3, 8, 13 and so on.
        /// </summary>
        readonly int _processSeconds;
        /// <summary>
        /// Remembers the second of the last run so a slot second is processed only once, however
        /// often Process is called within it.
        /// </summary>
        int _lastSeconds;
        /// <summary>
        /// Starting at -1 makes the first Process call report a change unless the game's counter is
        /// also -1.
        /// </summary>
        int _lastPlayerActionChangeCounter = -1;

        public GameProcessingServer(ServerMessageDaemon gameServer, Game game) : base(game)
        {
            _gameServer = gameServer;

            ProcessAnims = false;

            game.LogGameEvent("GameProcessingServer Created");

            Game.WorldObjectsMgr.SetIsReady();
            Game.GoodsMgr.SetIsReady();

            Game.LogGameEvent("  LastTime: " + game.LastTime.ToString());
            Game.LogGameEvent("  CurrTime: " + DateTime.UtcNow.ToString());

            // The argument is true here, whereas the processing code elsewhere passes false.
            Game.UpdateCycleAccums(true);

            // Cleared after the accumulator update so no real-time ticks are pending when
            // processing starts.
            Game.CycleTicksAccum = 0;

            Game.SetCyclesToCredit(2);

            _processSeconds = new Random().Next(5);
        }

        public bool InitialProcessing(bool timeSliced)
        {
            // Nothing is credited, so there is no work to do and the result is reported as
            // complete.
            if (Game.CyclesToCredit == 0)
            {
                return true;
            }

            return ProcessFullCycle(timeSliced);
        }

        /// <summary>
        /// Replaces the base behaviour of running a full cycle: when map testing turns on, the
        /// server finalizes its initial processing instead.
        /// </summary>
        protected override void OnMapTestToggled(bool testing)
        {
            if(testing)
            {
                FinalizeInitialProcessing();
            }
        }

        public void FinalizeInitialProcessing()
        {
            // The count is captured before clearing and is used only in the log output below.
            int count = Game.CyclesToCredit;
            Game.ClearCyclesToCredit();

            var playerInfos = new List<PlayerCycleCompletedInfo>();

            DateTime now = DateTime.UtcNow;
            // Recording this second stops Process from running a slot pass within the same second.
            _lastSeconds = now.Second;

            Game.SimTrace("***SimTraceStart***");
            Console.WriteLine("***CYCLE***");
            Console.WriteLine("  {0} CycleTicksAccum", Game.CycleTicksAccum);
            Console.WriteLine("  {0} NumCyclesToCredit", count);
            Console.WriteLine("  {0} Players, {1} NumCredited", Game.GetNumActivePlayers(), count);
            foreach (var player in Game.Players)
            {
                if (!player.IsHuman)
                {
                    continue;
                }
                // Built with zero values and collected, but the list is not used further here.
                var info = new PlayerCycleCompletedInfo(player.PrinceID, 0, 0);
                Console.WriteLine("    {0}: {1}", player.DisplayName, player.CycleScore);
                // Every human player, not only active ones, is paid for the whole day
                // (int.MaxValue selects all ticks) from their stored CycleScore.
                player.UpdateGold(Game, Game.Config.NumTicksInAllPhases(int.MaxValue), now, player.CycleScore);
                playerInfos.Add(info);
            }

            Game.UpdateScoresToDescription();

            Game.LogGameEvent("  Final Gold and Score");
            foreach (var player in Game.Players)
            {
                if (!player.IsActiveHuman)
                {
                    continue;
                }
                Game.LogGameEvent(string.Format("    {0}: {1}, {2}", player.DisplayName, player.CurrencySetPlayer.GetGold(), player.CycleScore));
            }

            // The unfinished increment is moved into the tick accumulator, e.g. increment 7 and
            // accumulator 3 give accumulator 10 and increment 0.
            Game.CycleTicksAccum = Game.CurrCycleIncrement + Game.CycleTicksAccum;
            Game.CurrCycleIncrement = 0;

            // forceUpdate is false, so the full cycle only runs if the current second is this
            // server's slot and has not already been used.
            Process(false, true);
        }

        public bool Process(bool forceUpdate, bool allowDrops = true)
        {
            if (Game.Paused)
            {
                return false;
            }

            // Reports whether the game's player-action counter moved since the previous call,
            // whatever else Process does.
            bool playerActionsChanged = _lastPlayerActionChangeCounter != Game.PlayerActionChangeCounter;
            _lastPlayerActionChangeCounter = Game.PlayerActionChangeCounter;

            int currSeconds = DateTime.UtcNow.Second;
            // With _processSeconds 2, second 12 qualifies (12 % 5 == 2) on the first call in that
            // second; later calls in second 12 fail the _lastSeconds check.
            bool needsProcessed = currSeconds % 5 == _processSeconds && currSeconds != _lastSeconds;
            if (needsProcessed || forceUpdate)
            {
                _lastSeconds = currSeconds;

                ProcessFullCycle(false);

                DateTime now = DateTime.UtcNow;
                int groupScore = 0;
                foreach (var player in Game.Players)
                {
                    if (!player.IsActiveHuman)
                    {
                        continue;
                    }
                    // Gold covers the ticks of the current increment, and groupScore sums
                    // CycleScore across active humans for MaxGroupIncome.
                    player.UpdateGold(Game, Game.Config.NumTicksInAllPhases(Game.CurrCycleIncrement), now, player.CycleScore);
                    groupScore += player.CycleScore;
                }

                foreach (var player in Game.Players)
                {
                    if (!player.IsActiveHuman)
                    {
                        continue;
                    }

                    player.MaxGroupIncome = Math.Max(player.MaxGroupIncome, groupScore);
                }
            }

            // Forced calls and games already over skip the end check; edit mode also suppresses
            // the rewards and EndGame.
            if (!forceUpdate && !Game.GameIsOver)
            {
                if (Game.CheckEndOfGame() && !Game.IsEditMode)
                {
                    foreach (var player in Game.Players)
                    {
                        if (!player.IsActiveHuman)
                        {
                            continue;
                        }

                        // Each event is authorized for its player, applied to the server game,
                        // then sent, so the server state already includes it before clients
                        // receive it.
                        var bossAction = new PlayerActionAddPlayerEvent(player, new PlayerEventBossTimeExpired(Game.GetPrimaryBoss().Key));
                        bossAction.MarkAsAuthorized(player);
                        bossAction.DoAction(Game, false);

                        _gameServer.SendPlayerAction(bossAction);

                        var eventReward = Game.GameDescription.SaveRewardsForPrince(Game, Game, player, false, null, _gameServer.Random, false);

                        var xpAction = new PlayerActionAddPlayerEvent(player, new PlayerEventXpReward(eventReward));
                        xpAction.MarkAsAuthorized(player);
                        xpAction.DoAction(Game, false);

                        _gameServer.SendPlayerAction(xpAction);
                    }

                    // Called once after every active human has received both events.
                    Game.EndGame(false);
                }
            }

            return playerActionsChanged;
        }
    }
}
