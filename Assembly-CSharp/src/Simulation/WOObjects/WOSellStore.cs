/*
 * A sell point that takes a good from an ant, delivers it, and keeps owning it briefly before
 * letting go. Dropoff makes the store the good's owner, adds a two-step entry, calls Deliver and
 * notifies any dropoff handlers with the good. ProcessMove ticks each entry once per Move pass; on
 * its second tick an entry clears the good's owner and is removed from the list.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    class SellStoreGoodEntry
    {
        private int _moveCounter;

        public SellStoreGoodEntry(Good good)
        {
            Good = good;
            _moveCounter = 2;
        }

        public Good Good { get; private set; }

        public bool Process()
        {
            // E.g. the first call goes 2 to 1 and returns false; the second goes 1 to 0, clears
            // the owner and returns true.
            if (--_moveCounter > 0)
            {
                return false;
            }

            Good.ClearOwner();
            return true;
        }
    }

    class WOSellStore : TerrainObject, Carrier, GoodDropoff
    {
        private readonly List<SellStoreGoodEntry> _goodEntries = new List<SellStoreGoodEntry>();

        #region Events

        public void AddDropoffHandler(Action<Good> handler)
        {
            OnDropoff += handler;
        }

        public void RemoveDropoffHandler(Action<Good> handler)
        {
            OnDropoff -= handler;
        }

        private event Action<Good> OnDropoff;

        #endregion

        public override void BeginProcessing(Game game)
        {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessMove, ProcessingType.Move, 1);
        }

        public int DropoffPriority
        {
            get { return 1; }
        }

        public void ProcessMove(Game game)
        {
            // Walking backwards lets RemoveAt drop entries without skipping the next one.
            for (int i = _goodEntries.Count - 1; i >= 0; --i)
            {
                SellStoreGoodEntry entry = _goodEntries[i];
                if (!entry.Process())
                {
                    continue;
                }

                _goodEntries.RemoveAt(i);
            }
        }

        #region Interface GoodDropoff

        public DropoffResult Dropoff(Game game, WOAnt ant)
        {
            Assert.Test(ant.GetTopGood() != null);
            // Not sure this test is valid anymore, since we're allowing opponents to sell goods at player's sell store.
            Assert.Test(ant.PlayerIndex != -1);   // We only let ants directly from players drop off here

            var good = ant.GetTopGood();

            ant.SetGood(null);
            // The store owns the good at slot 0 until its entry expires.
            good.SetOwner(this, 0, MoveType.Linear, 0.2f, 0f);
            _goodEntries.Add(new SellStoreGoodEntry(good));

            good.Deliver(game, ant, this);

            // Trigger any event handlers.
            if (OnDropoff != null)
            {
                // Handlers get the good after Deliver has run.
                OnDropoff(good);
            }

            PlaySound();

            return DropoffResult.Success;
        }

        #endregion
    }
}
