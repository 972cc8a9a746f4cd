
/*
 * Lets ants harvest goods from a terrain object a limited number of times. Each successful Pickup
 * creates a new good, gives it to the ant and raises a harvest counter. The Regrow processing step
 * sets that counter back to zero. Registered handlers are told whenever the counter's value
 * actually changes.
 */
namespace LanleVo.Simulation
{
    class WOHarvestable : TerrainObject, GoodPickup
    {
        private int _numTimesHarvested;

        public WOHarvestable()
        {
        }

        private event OnHarvestableChanged OnHarvestableChanged;

        public override void BeginProcessing(Game game)
        {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessRegrow, ProcessingType.Regrow, 1);
        }

        public void AddOnHarvestableChangedHandler(OnHarvestableChanged onHarvestableChanged)
        {
            OnHarvestableChanged += onHarvestableChanged;
        }

        #region GoodPickup methods
        /// <summary>
        /// Refuses when the ant cannot harvest, the object is not harvestable, no harvests remain,
        /// or the object is not unfrozen for the ant's player. Otherwise it creates a good from the
        /// default desc of the harvesting package.
        /// </summary>
        public bool Pickup(Game game, WOAnt ant)
        {
            if (ant.WODesc.CanHarvest == false)
            {
                return false;
            }

            if (WODesc.IsHarvestable == false)
            {
                return false;
            }

            if (GetRemainingHarvests(game) == 0)
            {
                return false;
            }

            if (UnfrozenBy(ant.PlayerIndex) == false)
            {
                return false;
            }

            Assert.Test (WODesc.HarvestingDesc.GivesKey != null, "WODesc.HarvestingDesc.GivesKey != null");
            GoodDescPackage goodPackage = WODesc.HarvestingDesc.GetGivesPackage (game.Config.GoodDescMgr);
			Assert.Test (goodPackage != null, "null package for " + WODesc.HarvestingDesc.GivesKey);
			GoodDesc goodDesc = goodPackage.GetDefaultGoodDesc ();
			Assert.Test (goodDesc != null, "null gooddesc for " + goodPackage.Key);

            Good good = game.GoodsMgr.CreateGoodHarvested(goodDesc, ant.PlayerIndex, this, game.CurrCycleIncrement);
            // The new good goes into the ant's slot 0.
            ant.SetGood(good, 0 /* slot */);

            // Tutorial objects never record tracking events; other objects also need an existing
            // owner, no score updater and a game still running.
            if (!IsTutorialObject)
            {
                var player = game.GetPlayerByIndex(PlayerIndex);
                if (player != null  && !game.IsScoreUpdater && !game.GameIsOver)
                {
                    player.AddGoodTrackingEvent(GoodTrackingEvent.Harvested, goodDesc, this, ant, game.CyclesToCredit);
                }
            }

            // Goes through the property setter so change handlers are notified.
            NumTimesHarvested += 1;

            PlaySound();

            return true;
        }

        /// <summary>
        /// Clamps at zero: a maximum of 3 with 5 recorded harvests gives 0, not -2.
        /// </summary>
        public int GetRemainingHarvests(Game game) {
            int maxHarvests = GetMaxHarvests (game);
            int harvestsLeft = maxHarvests - _numTimesHarvested;
            if (harvestsLeft < 0) {
                harvestsLeft = 0;
            }
            return harvestsLeft;
        }
        
        #endregion

        public int NumTimesHarvested {
            get {
                return _numTimesHarvested;
            }
            // Handlers fire only on a real change, so resetting an unharvested object notifies no
            // one.
            private set {
                if (_numTimesHarvested != value) {
                    _numTimesHarvested = value;
                    if (OnHarvestableChanged != null) {
	                    OnHarvestableChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Restores every harvest on each Regrow pass registered in BeginProcessing.
        /// </summary>
        private void ProcessRegrow(Game game)
        {
            NumTimesHarvested = 0;
        }
    }
}
