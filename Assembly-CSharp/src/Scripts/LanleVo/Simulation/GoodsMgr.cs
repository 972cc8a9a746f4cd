namespace LanleVo.Simulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Goods never move from the list, probably won't even be in a specified order. This also makes it much easier
    /// to determine when a good goes away completely versus moves (in case it has to be deleted from 3d space but
    /// transfers to another.)
    /// </summary>
    public class GoodsMgr
    {
        private readonly Dictionary<string, Stack<Good>> _goodsRecycler = new Dictionary<string, Stack<Good>>();
        private readonly List<Good> _goods = new List<Good>();

        private bool _isReady;
        private event OnGoodAdded OnGoodAdded;
        private event OnGoodRemoved OnGoodRemoved;

        public GoodsMgr(bool isServer)
        {
            if (isServer)
            {
                _isReady = true;
            }
        }

        public void SetIsReady()
        {
            if (_isReady)
            {
                return;
            }

            if (this.OnGoodAdded != null)
            {
                foreach (Good good in _goods)
                {
                    if (good.Owner == null)
                    {
                        continue;     // don't sync goods until they have a home
                    }

                    this.OnGoodAdded(good);
                }
            }

            _isReady = true;
        }

        public void AddGoodAddedHandler(OnGoodAdded onGoodAdded)
        {
            this.OnGoodAdded += onGoodAdded;
        }

        public void AddGoodRemovedHandler(OnGoodRemoved onGoodRemoved)
        {
            this.OnGoodRemoved += onGoodRemoved;
        }

        private Good GetGood(GoodDesc goodDesc)
        {
            Stack<Good> stack;
            string key = goodDesc.Key;

            if (!_goodsRecycler.ContainsKey(key))
            {
                stack = new Stack<Good>(10);
                _goodsRecycler[key] = stack;
            }
            else
            {
                stack = _goodsRecycler[key];
            }

            Good good = stack.Count > 0 ? stack.Pop() : new Good(goodDesc);
            good.ResetGoodDesc(goodDesc);
            _goods.Add(good);
            return good;
        }

        private void RecycleGood(Good good)
        {
            Assert.Test(_goodsRecycler.ContainsKey(good.GoodDesc.Key));
            _goodsRecycler[good.GoodDesc.Key].Push(good);
        }

        public Good CreateGoodHarvested(GoodDesc goodDesc, int playerIndex, TerrainObject creator, int currCycleIncrement)
        {
            Assert.Test(goodDesc.Key != "goodtype_crystal");      // shouldn't be trying to create crystals
            Good good = this.GetGood(goodDesc);
            good.InitAsHarvested(playerIndex, creator, currCycleIncrement);
            if (_isReady && this.OnGoodAdded != null)
            {
                this.OnGoodAdded(good);
            }
            return good;
        }

        public Good CreateGoodCrafted(GoodDesc goodDesc, int goodLevel, List<Good> inputs, int playerIndex, TerrainObject creator, int currCycleIncrement)
        {
            Assert.Test(goodDesc.Key != "goodtype_crystal");      // shouldn't be trying to create crystals
            Good good = this.GetGood(goodDesc);
            good.InitAsCrafted(goodLevel, inputs, playerIndex, creator, currCycleIncrement);
            if (_isReady && this.OnGoodAdded != null)
            {
                this.OnGoodAdded(good);
            }
            return good;
        }

        public void Clean(Game game)
        {
            // walk the list and remove dead ends from the graph
            for (int goodIndex = _goods.Count - 1; goodIndex >= 0; goodIndex--)
            {
                if (_goods[goodIndex].Owner != null)
                {
                    continue;       // still exists in the graph
                }

                if (_goods[goodIndex].IsInputGood)
                {
                    continue;       // part of some other chain
                }

                _goods[goodIndex].ClearInputsForCleanup();

                if (_isReady && this.OnGoodRemoved != null)
                {
                    // informs listeners GO is about to be destroyed..
                    this.OnGoodRemoved(_goods[goodIndex]);
                }

                this.RecycleGood(_goods[goodIndex]);
                _goods.RemoveAt(goodIndex);
            }
        }
    }
}
