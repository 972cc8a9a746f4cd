/*
 * Extends Random with GetShuffle, which returns a random ordering of 0 to num−1. Each index is
 * paired with a NextDouble key, the pairs are sorted by key, and the indices are read back in
 * sorted order.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    #region RandomShuffleEntry

    class RandomShuffleEntry
    {
        internal RandomShuffleEntry(int value, float shuffleValue)
        {
            this.value = value;
            this.shuffleValue = shuffleValue;
        }

        public float shuffleValue;
        public int value;
    }

    #endregion

    public class GameRandom : Random
    {
        public GameRandom()
        {
        }

        public void Save(Serializer serializer)
        {
        }

        public void Load(Serializer serializer)
        {
        }

        /// <summary>
        /// A num of 0 or less gives an empty list; e.g. keys 0.7, 0.2, 0.5 for indices 0, 1, 2 give
        /// [1, 2, 0]. Equal keys compare as 0, and List.Sort is not stable, so the order of tied
        /// indices is unspecified.
        /// </summary>
        public List<int> GetShuffle(int num)
        {
            var entries = new List<RandomShuffleEntry>();
            for(int i = 0; i < num; i++)
            {
                entries.Add(new RandomShuffleEntry(i, (float)NextDouble()));
            }
            entries.Sort(
                delegate(RandomShuffleEntry inst1, RandomShuffleEntry inst2)
                {
                    if(inst1.shuffleValue < inst2.shuffleValue)
                    {
                        return -1;
                    }
                    else if(inst1.shuffleValue > inst2.shuffleValue)
                    {
                        return 1;
                    }
                    return 0;
                });
            List<int> rv = new List<int>();
            for(int i = 0; i < num; i++)
            {
                rv.Add(entries[i].value);
            }
            return rv;
        }
    }
}
