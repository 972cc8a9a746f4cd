/*
 * Keeps per-player crafting records for golden drop evaluation: which good keys each player is
 * crafting now, when each key was first crafted, the production inherited from earlier games, and
 * a list of drop times. Good.MarkGoldenDrop feeds AddCraft, and UpdateProductionToDescription
 * copies the current crafting into the game description. All per-player arrays are indexed by
 * player index and sized from _game.Players.Length, so Save and the load constructor agree only
 * when the player count matches. The load path branches on save version and fills in defaults for
 * older layouts.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class GoldenDropMgr
    {
        private readonly Game _game;
        private List<DateTime> _dropTimes;

        public GoldenDropMgr(Game game)
        {
            _game = game;

            this.Random = new Random();

            int numPlayers = _game.Players.Length;
            this.InitStructures(numPlayers);

            this.LastGoldenDropEval = DateTime.UtcNow; // first few minutes are "free"
        }

        /// <summary>
        /// Starts from the same empty state as the new-game constructor, so saves older than v166
        /// load with empty records and the evaluation clock set to the load time.
        /// </summary>
        public GoldenDropMgr(Game game, Serializer serializer)
        {
            _game = game;

            this.Random = new Random();

            int numPlayers = _game.Players.Length;
            this.InitStructures(numPlayers);

            this.LastGoldenDropEval = DateTime.UtcNow; // first few minutes are "free"

            if (serializer.SaveVersion < SaveVersion.v166_GoldDropsWithJoins)
            {
                return;
            }

            // Per player the layout is: start-time map, drop list, then (from v198) the last-game
            // crafting keys; this matches the loop in Save.
            this.LastGoldenDropEval = serializer.GetDateTime();
            for (int playerIndex = 0; playerIndex < numPlayers; ++playerIndex)
            {
                int numStartEntries = serializer.GetInt();
                this.CraftingStartTimes[playerIndex] = new Dictionary<string, DateTime>(numStartEntries);
                for (int startEntryIndex = 0; startEntryIndex < numStartEntries; ++startEntryIndex)
                {
                    string goodKey = serializer.GetString();
                    DateTime dateTime = serializer.GetDateTime();
                    this.CraftingStartTimes[playerIndex].Add(goodKey, dateTime);
                }

                int numGoodDrops = serializer.GetInt();
                _gameDrops[playerIndex] = new List<GoodDrop>(numGoodDrops);
                for (int goodDropIndex = 0; goodDropIndex < numGoodDrops; ++goodDropIndex)
                {
                    GoodDrop drop = new GoodDrop();
                    drop.goodKey = serializer.GetString();
                    drop.dropTime = serializer.GetDateTime();
                    _gameDrops[playerIndex].Add(drop);
                }

                // Saves before v198 carry no last-game crafting data, so each player gets an empty
                // list.
                if (serializer.SaveVersion < SaveVersion.v198_OpticalDecryptor)
                {
                    this.LastGameCrafting[playerIndex] = new List<string>();
                }
                else
                {
                    int numLastGameCrafting = serializer.GetInt();
                    this.LastGameCrafting[playerIndex] = new List<string>(numLastGameCrafting);
                    for (int goodIndex = 0; goodIndex < numLastGameCrafting; ++goodIndex)
                    {
                        this.LastGameCrafting[playerIndex].Add(serializer.GetString());
                    }
                }
            }

            // From v197 the full drop-time list is stored; older saves get a single entry equal to
            // the loaded LastGoldenDropEval.
            if (serializer.SaveVersion >= SaveVersion.v197_AllowMultipleDrops)
            {
                int numDropTimes = serializer.GetInt();
                _dropTimes = new List<DateTime>(numDropTimes);
                for (int dropTimeIndex = 0; dropTimeIndex < numDropTimes; ++dropTimeIndex)
                {
                    _dropTimes.Add(serializer.GetDateTime());
                }
            }
            else
            {
                _dropTimes.Add(this.LastGoldenDropEval);
            }
        }

        public Dictionary<string, DateTime>[] CraftingStartTimes { get; private set; }

        public DateTime LastGoldenDropEval { get; private set; }

        /// <summary>
        /// Not written by Save, so after a load every player's current crafting list starts empty
        /// while CraftingStartTimes keeps its earlier entries.
        /// </summary>
        public List<string>[] CurrentCrafting { get; private set; }

        public List<string>[] LastGameCrafting { get; private set; }

        private List<GoodDrop>[] _gameDrops { get; set; }

        private Random Random { get; set; }

        /// <summary>
        /// Gives every player slot an empty collection so that indexing by player index never hits
        /// null.
        /// </summary>
        private void InitStructures(int numPlayers)
        {
            _dropTimes = new List<DateTime>();
            this.CraftingStartTimes = new Dictionary<string, DateTime>[numPlayers];
            this.CurrentCrafting = new List<string>[numPlayers];
            this.LastGameCrafting = new List<string>[numPlayers];
            _gameDrops = new List<GoodDrop>[numPlayers];

            for (int playerIndex = 0; playerIndex < numPlayers; ++playerIndex)
            {
                this.CraftingStartTimes[playerIndex] = new Dictionary<string, DateTime>();
                this.CurrentCrafting[playerIndex] = new List<string>();
                _gameDrops[playerIndex] = new List<GoodDrop>();
                this.LastGameCrafting[playerIndex] = new List<string>();
            }
        }

        /// <summary>
        /// Writes the evaluation time, then per player the start times, drops and last-game
        /// crafting, then the drop times; the load constructor reads back in this same order.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(this.LastGoldenDropEval);

            for (int playerIndex = 0; playerIndex < this.CraftingStartTimes.Length; ++playerIndex)
            {
                Dictionary<string, DateTime> dict = this.CraftingStartTimes[playerIndex];
                serializer.Add(dict.Count);
                foreach (KeyValuePair<string, DateTime> kvp in dict)
                {
                    serializer.Add(kvp.Key);
                    serializer.Add(kvp.Value);
                }

                List<GoodDrop> goodDrops = _gameDrops[playerIndex];
                serializer.Add(goodDrops.Count);
                foreach (var goodDrop in goodDrops)
                {
                    serializer.Add(goodDrop.goodKey);
                    serializer.Add(goodDrop.dropTime);
                }

                List<string> lastCrafting = this.LastGameCrafting[playerIndex];
                serializer.Add(lastCrafting.Count);
                foreach (string goodKey in lastCrafting)
                {
                    serializer.Add(goodKey);
                }
            }

            serializer.Add(_dropTimes.Count);
            foreach (DateTime dropTime in _dropTimes)
            {
                serializer.Add(dropTime);
            }
        }

        /// <summary>
        /// Walks backward from the most recent previous game to pick the production list this
        /// player inherits.
        /// </summary>
        public void SetPrevGameGoods(int playerIndex, List<PrinceDescription.GameDetails> prevGames)
        {
            if (prevGames == null || prevGames.Count == 0)
            {
                return; // nothing to inherit from
            }

            // Starting at the last game, the loop stops at the first game that had production or
            // that lasted over an hour; short empty games are skipped. E.g. with games [A(prod),
            // B(empty, 20 min)] index goes 1 to 0 and A's list is used.
            int index = prevGames.Count - 1;
            do
            {
                var prevGame = prevGames[index];
                if (prevGame.Production.Count > 0)
                {
                    break; // had production, so merge from here
                }
                // The stopping game here has no production, and it is still the one picked below,
                // so its empty list is assigned.
                if ((prevGame.DateLeft - prevGame.JoinTime).TotalHours > 1.0)
                {
                    break; // too long an absence, so don't merge any earlier games
                }
                --index;
            }
            while (index >= 0);

            // Index is -1 only when every earlier game was short and empty; the previous
            // LastGameCrafting is then kept. The assigned list is the same object as the game's
            // Production list.
            if (index >= 0)
            {
                this.LastGameCrafting[playerIndex] = prevGames[index].Production;
            }
        }

        /// <summary>
        /// Adds a key to the player's current crafting at most once, and records its start time
        /// only the first time the key is seen, so a repeat craft keeps the earlier time.
        /// </summary>
        public void AddCraft(int playerIndex, string goodKey)
        {
            Assert.Test(playerIndex >= 0, "Invalid player index");
            if (this.CurrentCrafting[playerIndex].Contains(goodKey))
            {
                return;
            }

            this.CurrentCrafting[playerIndex].Add(goodKey);
            if (this.CraftingStartTimes[playerIndex].ContainsKey(goodKey))
            {
                return;
            }

            this.CraftingStartTimes[playerIndex].Add(goodKey, DateTime.UtcNow);
        }

        /// <summary>
        /// Only active human players have their production written; others are skipped.
        /// </summary>
        public void UpdateProductionToDescription(Game game)
        {
            foreach (var player in game.Players)
            {
                if (!player.IsActiveHuman)
                {
                    continue;
                }

                game.GameDescription.SaveProductionForPrince(player.PrinceID, this.CurrentCrafting[player.PlayerIndex]);
            }
        }

        /// <summary>
        /// A dropped good key paired with its drop time; it is stored and reloaded per player.
        /// </summary>
        private class GoodDrop
        {
            public string goodKey;
            public DateTime dropTime;
        }
    }
}
