/*
 * Carries a cheat command and an optional string argument, saved as the cheat's int code plus the
 * string. CanDoAction lets it through only in private games or tutorials, or for admin or test
 * players. On the server, DoServerAction handles ZeroOutPrinceLevel for admin or test players and
 * returns no follow-up actions. After server authorization, DoAction applies the cheat to the game
 * state. Unless the case clears the setCheater flag, it then marks the acting player as a cheater.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    class PlayerActionCheat : PlayerAction
    {
        /// <summary>
        /// Stored and sent as its int value; Load casts the int back without checking it.
        /// </summary>
        public CheatType    Cheat;

        /// <summary>
        /// Only BoostScore and AddHoursToStartTime read this; each parses it as an integer.
        /// </summary>
        private string      _param;

        public PlayerActionCheat(Player player, CheatType cheat) : base(player)
        {
            Cheat = cheat;
        }

        public PlayerActionCheat(Player player, CheatType cheat, string param) : base(player)
        {
            Cheat = cheat;
            _param = param;
        }

        public PlayerActionCheat()
        {
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add((int)Cheat);
            // A null argument is written as an empty string; the IsNullOrEmpty checks in DoAction
            // treat both the same.
            serializer.Add(_param ?? string.Empty);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            Cheat = (CheatType)serializer.GetInt();
            _param = serializer.GetString();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.Cheat; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
        }

        public override List<PlayerAction> DoServerAction(
            Game game,
            GameProcessingServer gameProcessing,
            ServerMessageDaemon server)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);
            // This server-side gate is stricter than CanDoAction, which also admits private games
            // and tutorials; other players get no server effect here.
            if (!player.IsTest && !player.IsAdmin)
                return null;
            // ZeroOutPrinceLevel is the only cheat with server-side work; every other cheat takes
            // effect in DoAction.
            switch (Cheat)
            {
            case CheatType.ZeroOutPrinceLevel:
                server.ZeroOutPrinceLevel(player);
                break;
            }
            return null;
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Assert.Test(IsServerAuthorized);
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);
            // Defaults to true; AddHoursToStartTime, ReviveBoss and RemoveCheatFlag clear it, so
            // using them does not mark the player.
            bool setCheater = true;
            switch (Cheat)
            {
            case CheatType.TutorialEdit:
                break;
            case CheatType.GiveGoldenGood:
                break;
            case CheatType.AddGold:
                // The gold goes to every human player, not only the caller, and each recipient's
                // ChangeCounter is bumped.
                foreach (Player otherPlayer in game.Players)
                {
                    if (!otherPlayer.IsHuman)
                        continue;
                    otherPlayer.CurrencySetPlayer.AddActualGold(100000);
                    otherPlayer.ChangeCounter++;
                }
                break;
            case CheatType.ClearAllGoals:
                break;
            case CheatType.MakeGamePrivate:
                game.GameDescription.MakePrivate();
                break;
            case CheatType.BoostScore:
                int boostCount;
                // For example, "25" adds 25 to ScoreBoostCheat and "-5" subtracts 5; empty or
                // non-numeric text leaves it unchanged.
                if (!string.IsNullOrEmpty(_param) && int.TryParse(_param, out boostCount))
                    player.ScoreBoostCheat += boostCount;
                break;
            case CheatType.SpeedDown:
                game.DecreaseSimSpeed();
                break;
            case CheatType.SpeedUp:
                game.IncreaseSimSpeed();
                break;
            case CheatType.DecrementWorldStart:
                // Each use moves the game start four days earlier.
                game.CheatAddToGameStart(new TimeSpan(-4, 0, 0, 0));
                break;
            case CheatType.GiveResource:
                break;
            case CheatType.AddHoursToStartTime:
                setCheater = false;
                if (!string.IsNullOrEmpty(_param))
                {
                    try
                    {
                        // For example, "6" moves the start six hours later and "-6" six hours
                        // earlier; non-numeric or out-of-range text throws, and the empty catch
                        // turns that into a no-op.
                        int hours = Convert.ToInt32(_param);
                        game.CheatAddToGameStart(new TimeSpan(0, hours, 0, 0));
                    }
                    catch
                    {
                    }
                }
                break;
            case CheatType.ReviveBoss:
                setCheater = false;
                // Acts only once the game is over; it then strips previously achieved goals and
                // events from every active human.
                if (game.GameIsOver)
                {
                    foreach (Player otherPlayer in game.Players)
                    {
                        if (!otherPlayer.IsActiveHuman)
                            continue;
                        otherPlayer.HackOutPreviouslyAchievedGoalsAndEvent();
                    }
                }
                break;
            case CheatType.RemoveCheatFlag:
                setCheater = false;
                // Clears the flag directly; setCheater is false so the final step does not set it
                // again.
                player.SetAsCheater(false);
                break;
            case CheatType.PickUpAll:
                player.PickupAllResources(game);
                break;
            case CheatType.ForceWin:
                game.ForceWin = true;
                break;
            case CheatType.ForceGameEnd:
                // A game length of one second; the game's own end check works from this value.
                game.GameDescription.GameLength = new TimeSpan(0, 0, 1);
                break;
            }
            // Cases with no effect (TutorialEdit, GiveGoldenGood, ClearAllGoals, GiveResource) and
            // unlisted enum values still mark the player as a cheater.
            if (setCheater)
                player.SetAsCheater(true);
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");
            // Any one condition is enough: a private game, a tutorial, an admin or a test player.
            // In a public, non-tutorial game only admin or test players pass.
            if (!game.GameDescription.IsPrivateGame && !game.IsTutorial && !player.IsAdmin && !player.IsTest)
            {
                FailureReason = "Not Admin";
                return false;
            }
            return true;
        }
    }
}
