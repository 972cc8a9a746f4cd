/*
 * A unit of goods in production chains: a harvested good has no inputs, while a crafted good keeps
 * a copy of its input goods, forming a tree. Its gold value and each player's share are computed
 * recursively over that tree. A player-index history records the original maker and later carrying
 * ants of other players. Deliver scores a sale for the last holder, pays other human contributors
 * a trade value and bonus, and on the server records crafted keys with GoldenDropMgr. Instances
 * are pooled and reused, so InitAsHarvested or InitAsCrafted must reset state before use.
 */
using UnityEngine;

namespace LanleVo.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class Good
    {
        private int _cycleIncrementAtCreation;
        /// <summary>
        /// A copy of the creator's location taken at init, passed to the percent multiplier so the
        /// value does not follow later moves of the creator.
        /// </summary>
        private WorldLoc _locAtCreation;
        /// <summary>
        /// Null until the instance is first crafted; a harvested reuse clears it to an empty list
        /// instead.
        /// </summary>
        private List<Good> _goodInputs;

        /// <summary>
        /// Index 0 is the original owner set at init; later entries are appended only when an ant
        /// of a different player takes the good. It must be non-empty before any scoring call, or
        /// indexing throws.
        /// </summary>
        private readonly List<int> _playerIndexHistory = new List<int>();

        public Good(GoodDesc goodDesc)
        {
            this.GoodDesc = goodDesc;
        }

        /// <summary>
        /// The resource sector which created this good.
        /// </summary>
        public TerrainObject Creator { get; private set; }

        /// <summary>
        /// The object the good is attached to.
        /// </summary>
        public WorldObject Owner { get; private set; }

        /// <summary>
        /// Fundamental description of the good, including the key and the base gold value.
        /// </summary>
        public GoodDesc GoodDesc { get; private set; }

        /// <summary>
        /// Crafted goods can have a level attribute to communicate a skill.
        /// </summary>
        public int GoodDescLevel { get; private set; }

        /// <summary>
        /// Slot the good is occupying with regards to its owner.
        /// </summary>
        public int Slot { get; private set; }

        /// <summary>
        /// Indicates the good is being used as an input to another good.
        /// Some input goods don't get removed from the world graph, but their
        /// parent might.
        /// </summary>
        public bool IsInputGood { get; private set; }

        /// <summary>
        /// The internal value is already rounded up by Math.Ceiling, so the int cast does not drop
        /// a fraction.
        /// </summary>
        public int GetGoodValue(World world, bool startOfCycle = false)
        {
            return (int)this.GetGoodValueInternal(world, startOfCycle);
        }

        /// <summary>
        /// Each input is valued recursively with its own rounding, then the sum is scaled, the base
        /// added, the percentage applied and the result rounded up. E.g. inputs 10 and 6 give 16; a
        /// recipe multiplier of 1.5 gives 24; base 5 gives 29; 110 percent gives 31.9, rounded up
        /// to 32.
        /// </summary>
        private float GetGoodValueInternal(World world, bool startOfCycle = false)
        {
            // visit inputs
            float v = 0;
            if (_goodInputs != null)
            {
                foreach (Good input in _goodInputs)
                {
                    v += input.GetGoodValueInternal(world, startOfCycle);
                }
            }

            v *= this.GoodDesc.RecipeValueMultiplier(this.GoodDescLevel);

            // Calculate the good's value using the formula in the simulation document V = (I + B)P. 
            v += this.GoodDesc.BaseValue;

            // apply our effects for the good value multipliers
            int percentMultVal;
            // The same multiplier is queried with 0 or Int32.MaxValue as its last argument, giving
            // the two values recorded side by side in sale tracking.
            if (startOfCycle)
            {
                percentMultVal = this.GoodDesc.PercentMultiplier.GetCurrValue(world, this.GetOriginalOwner(), _locAtCreation, 0);
            }
            else
            {
                percentMultVal = this.GoodDesc.PercentMultiplier.GetCurrValue(world, this.GetOriginalOwner(), _locAtCreation, Int32.MaxValue);
            }
            v *= percentMultVal / 100f;

            // round up
            v = (float)Math.Ceiling(v);
            return v;
        }

        // Get the good value based on a specific player, traversing the whole production chain if necessary
        private float GetPlayerContribution(World world, int playerIndex, bool startOfCycle = false)
        {
            // A good whose original owner is the player counts in full, including inputs made by
            // others, and the search stops there. Otherwise only matching inputs add up, so a good
            // with no inputs yields 0. E.g. player 1 crafts C from A (player 2, value 8) and B
            // (player 1, value 5): for player 2 this returns 8.
            float v = 0;

            // we found a piece contributed by the player index, so we can finish our calculation
            if (this.GetOriginalOwner() == playerIndex)
            {
                v += this.GetGoodValueInternal(world, startOfCycle);
                return v;
            }

            if (_goodInputs != null)
            {
                foreach (Good input in _goodInputs)
                {
                    v += input.GetPlayerContribution(world, playerIndex, startOfCycle);
                }
            }

            // round up
            v = (float)Math.Ceiling(v);

            return v;
        }

        /// <summary>
        /// Collects the original owner of every good in the tree; the HashSet removes duplicates,
        /// so a chain made only by one player yields one entry.
        /// </summary>
        public void FillBuilders(HashSet<int> builders)
        {
            builders.Add(this.GetOriginalOwner());
            if (_goodInputs != null)
            {
                foreach (Good goodInput in _goodInputs)
                {
                    goodInput.FillBuilders(builders);
                }
            }
        }

        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Attach and detach must alternate; the asserts catch a second attach or a detach without
        /// an attach.
        /// </summary>
        public void SetGameObject(GameObject go)
        {
            Assert.Test(this.GameObject == null);
            this.GameObject = go;
        }

        public void ClearGameObject()
        {
            Assert.Test(this.GameObject != null);
            this.GameObject = null;
        }

        /// <summary>
        /// Used when a pooled instance is handed out again; the new description must have the same
        /// key, since pools are kept per key.
        /// </summary>
        public void ResetGoodDesc(GoodDesc goodDesc)
        {
            Assert.Test(this.GoodDesc.Key == goodDesc.Key);
            this.GoodDesc = goodDesc;
        }

        #region Scoring

        private int GetOriginalOwner()
        {
            return _playerIndexHistory[0];
        }

        private int GetCurrentOwner()
        {
            return _playerIndexHistory[_playerIndexHistory.Count - 1];
        }

        #endregion

        #region Initialise and Reset

        /// <summary>
        /// Recursively drops the input mark on this good and its whole input tree, so
        /// GoodsMgr.Clean, which skips input goods, can later recycle those inputs once they have
        /// no owner.
        /// </summary>
        public void ClearInputsForCleanup()
        {
            this.IsInputGood = false;
            if (_goodInputs == null)
            {
                return;
            }

            foreach (Good input in _goodInputs)
            {
                input.ClearInputsForCleanup();
            }
        }

        /// <summary>
        /// Resets a pooled instance as freshly harvested: level 0, no inputs, history holding only
        /// the harvesting player.
        /// </summary>
        public void InitAsHarvested(int playerIndex, TerrainObject creator, int currCycleIncrement)
        {
            // no inputs or owner for sectors
            this.GoodDescLevel = 0;
            this.IsInputGood = false;
            if (_goodInputs != null)
            {
                _goodInputs.Clear();
            }

            this.Creator = creator;
            _playerIndexHistory.Clear();
            _playerIndexHistory.Add(playerIndex);
            _cycleIncrementAtCreation = currCycleIncrement;
            // Needs a creator with a location; the copy freezes it for value calculation.
            _locAtCreation = this.Creator.Loc.Clone();
        }

        /// <summary>
        /// A new list is made from the inputs, so later changes to the caller's list do not alter
        /// this good's tree.
        /// </summary>
        public void InitAsCrafted(int level, List<Good> inputs, int playerIndex, TerrainObject creator, int currCycleIncrement)
        {
            this.GoodDescLevel = level;

            // keep a copy of our inputs
            _goodInputs = new List<Good>(inputs);

            // set each input to be an input for some other good
            this.IsInputGood = false;
            // Marking inputs keeps GoodsMgr.Clean from recycling them while this good still needs
            // them for value and builder lookups.
            foreach (Good input in _goodInputs)
            {
                input.IsInputGood = true;
            }

            this.Creator = creator;

            // init the player index history and chaining information
            _playerIndexHistory.Clear();
            _playerIndexHistory.Add(playerIndex);
            _cycleIncrementAtCreation = currCycleIncrement;
            _locAtCreation = this.Creator.Loc.Clone();
        }

        /// <summary>
        /// Returns on the first match, searching the input tree depth-first; a good with no input
        /// list is decided by its own original owner alone.
        /// </summary>
        public bool DidPlayerContribute(int playerIndex)
        {
            if (this.GetOriginalOwner() == playerIndex)
            {
                return true;
            }

            if (_goodInputs == null)
            {
                return false;
            }

            foreach (Good input in _goodInputs)
            {
                if (input.DidPlayerContribute(playerIndex))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Movement

        /// <summary>
        /// ClearOwner must be called before a new owner is set. Only ants add to the history, and
        /// only when their player differs from the last entry: harvested by 0, carried by an ant of
        /// 2 gives [0, 2]; another ant of 2 adds nothing. The visual move starts at Time.time plus
        /// startTimeDelta.
        /// </summary>
        public void SetOwner(WorldObject owner, int slot, MoveType moveType = MoveType.Linear, float moveTiming = 0.2f, float startTimeDelta = 0)
        {
            Assert.Test(this.Owner == null);

            // remember a carrying ant's player as part of the chain if it is different then the current one
            if (owner is WOAnt && this.GetCurrentOwner() != owner.PlayerIndex)
            {
                _playerIndexHistory.Add(owner.PlayerIndex);
            }

            this.Owner = owner;
            this.Slot = slot;

            if (this.GameObject != null)
            {
                GoodMoveDesc moveDesc = new GoodMoveDesc(owner, slot, moveType, moveTiming, Time.time + startTimeDelta);

                Assert.Test(this.GameObject != null, "GameObject != null");
                // Unity's SendMessage calls AddMoveDesc by name on the components of the attached
                // object; the move only plays when a GameObject is attached.
                this.GameObject.SendMessage("AddMoveDesc", moveDesc);
            }
        }

        /// <summary>
        /// Queues a shake in place using the current owner and slot; with no GameObject nothing
        /// happens.
        /// </summary>
        public void ShakeGood(float moveTiming = 0.5f, float startTimeDelta = 0)
        {
            if (this.GameObject != null)
            {
                GoodMoveDesc moveDesc = new GoodMoveDesc(this.Owner, this.Slot, MoveType.Shake, moveTiming, Time.time + startTimeDelta);

                Assert.Test(this.GameObject != null, "GameObject != null");
                this.GameObject.SendMessage("AddMoveDesc", moveDesc);
            }
        }

        public void ClearOwner()
        {
            Assert.Test(this.Owner != null);
            this.Owner = null;
        }

        #endregion

        #region Delivery

        /// <summary>
        /// Skipped on the server and when there is no local game instance, so only clients show the
        /// text; e.g. a value of 32 shows the good's display name, then "+32 Gold".
        /// </summary>
        private static void DoBubbleTextForSelling(Game game, GoodDesc goodDesc, int value, WorldLoc loc)
        {
            if (game.WorldObjectsMgr.IsServer || Globals.GameInstance == null)
            {
                return;
            }

            string bubbleText = goodDesc.DisplayName + " +";
            bubbleText += value.ToString(CultureInfo.InvariantCulture);
            bubbleText += " Gold";

            // Editor overrides can hide gold text; with no overrides it is always shown.
            if (Globals.GameInstance.Game.EditorGameOverrides == null || Globals.GameInstance.Game.EditorGameOverrides.ShowGold)
            {
                Globals.GameInstance.BubbleTextMgr.Add(loc, bubbleText, new Color(1f, 1f, 0f));
            }
        }

        private static void DoBubbleTextForTradeValue(Game game, Player tradePlayer, int tradeValue)
        {
            if (game.WorldObjectsMgr.IsServer)
            {
                return;
            }

            if (Globals.GameInstance == null)
            {
                return;
            }

            // No bubble is shown when the trade player has no base location.
            WorldLoc tradeLoc = tradePlayer.GetBaseLoc(game);
            if (tradeLoc == null)
            {
                return;
            }

            string bubbleText = "Trade +";
            bubbleText += tradeValue.ToString(CultureInfo.InvariantCulture);
            bubbleText += " Gold";

            if (Globals.GameInstance.Game.EditorGameOverrides == null || Globals.GameInstance.Game.EditorGameOverrides.ShowGold)
            {
                Globals.GameInstance.BubbleTextMgr.Add(tradeLoc, bubbleText, new Color(0.03515625f, 0.71875f, 0.1484375f));
            }
        }

        /// <summary>
        /// Only crafted goods record anything. Every builder in this good's tree gets this good's
        /// key added, then each input repeats the step with its own tree. The one set is cleared
        /// and refilled at each level instead of being reallocated.
        /// </summary>
        private void MarkGoldenDrop(Game game, HashSet<int> builders = null)
        {
            if (this.GoodDesc.GoodType != GoodType.Crafted)
            {
                return;
            }

            if (builders == null)
            {
                builders = new HashSet<int>();
            }
            else
            {
                builders.Clear();
            }
            this.FillBuilders(builders);
            foreach (int builderPlayerIndex in builders)
            {
                game.GoldenDropMgr.AddCraft(builderPlayerIndex, this.GoodDesc.Key);
            }

            if (_goodInputs == null)
            {
                return;
            }

            foreach (Good input in _goodInputs)
            {
                input.MarkGoldenDrop(game, builders);
            }
        }

        /// <summary>
        /// Tutorial sell targets give no score, tracking or bubbles.
        /// </summary>
        public void Deliver(Game game, WOAnt srcAnt, TerrainObject sellObj)
        {
            if (sellObj.IsTutorialObject)
            {
                return;
            }

            // Golden drop records are kept only on the server and only while the game runs.
            if (game.IsServer && !game.GameIsOver)
            {
                this.MarkGoldenDrop(game);
            }

            // The seller is the last holder in the history, which can be a carrying ant's player
            // rather than the maker.
            int playerIndex = this.GetCurrentOwner();
            Player player = game.GetPlayerByIndex(playerIndex);
            if (player != null)
            {
                bool isSellObjectABoss = false;
                if (sellObj is WOIceTower)
                {
                    isSellObjectABoss = (sellObj as WOIceTower).IsBossTower(game);
                }

                int sellPrice = this.GetGoodValue(game.World);
                // Stays 0 unless this game updates scores, so the start-of-cycle trade bonus below
                // is also 0 elsewhere.
                int sellPriceAtStartOfCycle = 0;
                if (game.IsScoreUpdater)
                {
                    sellPriceAtStartOfCycle = this.GetGoodValue(game.World, true);
                    player.PlayerIncomingTracking.AddGoodSold(this.GoodDesc.Key, sellPrice, sellPriceAtStartOfCycle);
                }

                // Score updaters and the server change scores directly; other running games only
                // add local gold and event tracking for later credit.
                if (game.IsScoreUpdater || game.IsServer)
                {
                    player.CycleScore += sellPrice;
                    if (isSellObjectABoss)
                    {
                        player.BossContributionScore += sellPrice;
                    }
                }
                else if (!game.GameIsOver)
                {
                    player.AddGoldTracking(sellPrice, game.CyclesToCredit);
                    player.AddGoodTrackingEvent(GoodTrackingEvent.Sold, this.GoodDesc, srcAnt, sellObj, game.CyclesToCredit);
                }
                player.ChangeCounter++;

                DoBubbleTextForSelling(game, this.GoodDesc, sellPrice, srcAnt.Loc);

                // Builders are gathered once per sale and reused for every player's bonus check.
                HashSet<int> builders = new HashSet<int>();
                this.FillBuilders(builders);
                foreach (var tradePlayer in game.Players)
                {
                    if (!tradePlayer.IsHuman)
                    {
                        continue;
                    }

                    // The seller gets no contribution share and starts at 0, so at most it earns
                    // the trade bonus.
                    int tradeValue = 0;
                    int tradeValueAtStartOfCycle = 0;
                    if (tradePlayer.PlayerIndex != playerIndex)
                    {
                        tradeValue = (int)this.GetPlayerContribution(game.World, tradePlayer.PlayerIndex);
                        if (game.IsScoreUpdater)
                        {
                            tradeValueAtStartOfCycle = (int)this.GetPlayerContribution(game.World, tradePlayer.PlayerIndex, true);
                        }
                    }

                    // The bonus needs at least two distinct builders and this player among them.
                    // E.g. price 32 and a GoodTradeBonus of 0.1 give 3.2, rounded up to 4, added
                    // for each such human.
                    if (builders.Count > 1 && builders.Contains(tradePlayer.PlayerIndex))
                    {
                        // trade bonus - it's earned by everyone when they own the sold good AND other inputs were built by other players
                        tradeValue += (int)Math.Ceiling(game.Config.GoodTradeBonus * sellPrice);
                        if (game.IsScoreUpdater)
                        {
                            tradeValueAtStartOfCycle += (int)Math.Ceiling(game.Config.GoodTradeBonus * sellPriceAtStartOfCycle);
                        }
                    }

                    // Players with no share and no bonus get no score, tracking or bubble.
                    if (tradeValue <= 0)
                    {
                        continue;
                    }

                    if (game.IsScoreUpdater)
                    {
                        tradePlayer.PlayerIncomingTracking.AddTradeValue(this.GoodDesc.Key, tradeValue, tradeValueAtStartOfCycle);
                    }

                    if (game.IsScoreUpdater || game.IsServer)
                    {
                        tradePlayer.CycleScore += tradeValue;
                        tradePlayer.TradeScore += tradeValue;
                        if (isSellObjectABoss)
                        {
                            tradePlayer.BossContributionScore += tradeValue;
                        }
                    }
                    else if (!game.GameIsOver)
                    {
                        tradePlayer.AddGoldTracking(tradeValue, game.CyclesToCredit);
                        tradePlayer.AddGoodTrackingEvent(GoodTrackingEvent.TradeBonus, this.GoodDesc, srcAnt, sellObj, game.CyclesToCredit);
                    }

                    DoBubbleTextForTradeValue(game, tradePlayer, tradeValue);
                }
            }
        }

        #endregion
    }
}
