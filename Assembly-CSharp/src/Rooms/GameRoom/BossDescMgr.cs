/*
 * Indexes boss descriptions by key and by difficulty and picks random ones. Both constructors pass
 * each loaded BossDesc through AddBossDescOnLoad, which also tracks the lowest and highest
 * difficulty seen. The XML path keeps only entries that pass the Active check and are not main
 * bosses, while the stream path keeps every entry. Save writes the key index, and loading that
 * stream rebuilds the difficulty lists and range. GetRandomMiniBossDesc draws from an inclusive
 * difficulty range; GetRandomBossDesc draws by one difficulty, with -1 meaning any.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class BossDescMgr
    {
        private Dictionary<string, BossDesc> _bossDescsLookup = new Dictionary<string, BossDesc>();
        private Dictionary<int, List<BossDesc>> _bossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
        private Dictionary<int, List<BossDesc>> _minibossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
        public int MaxDifficulty { get; private set; }
        public int MinDifficulty { get; private set; }

        public BossDescMgr(Serializer serializer)
        {
            // Start at opposite extremes so the first boss sets both; with no bosses they stay at
            // int.MinValue and int.MaxValue.
            MaxDifficulty = int.MinValue;
            MinDifficulty = int.MaxValue;

            _bossDescsLookup = new Dictionary<string, BossDesc>();
            _bossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
            _minibossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
            int count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                BossDesc bossDesc = new BossDesc(serializer);
                AddBossDescOnLoad(bossDesc);
            }
        }

        public BossDescMgr(XmlNode elem, int configSet)
        {
            MaxDifficulty = int.MinValue;
            MinDifficulty = int.MaxValue;

            _bossDescsLookup = new Dictionary<string, BossDesc>();
            _bossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
            _minibossDescsLookupByDifficulty = new Dictionary<int, List<BossDesc>>();
            if (elem == null)
            {
                return;
            }

            XmlNodeList list = elem.SelectNodes("BOSS");
            if (list != null)
            {
                foreach (object obj in list)
                {
                    XmlElement bossDescElement = obj as XmlElement;

                    if (!HelperFunctions.GetBoolValueInElement(bossDescElement, "Active", false, configSet))
                    {
                        continue;
                    }

                    BossDesc bossDesc = new BossDesc(bossDescElement, configSet);

                    // BossDesc passes true as the fallback for IsMainBoss, so an element has to
                    // set it false to be kept here.
                    if (bossDesc.IsMainBoss)
                    {
                        continue;
                    }
                    AddBossDescOnLoad(bossDesc);
                }
            }
        }

        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(_bossDescsLookup.Count);
            foreach (var kv in _bossDescsLookup)
            {
                kv.Value.Save(serializer, saveType);
            }
        }

        /// <summary>
        /// A repeated MiniBossKey replaces the earlier entry in the key lookup, but both stay in
        /// the difficulty list; Save writes only the key lookup.
        /// </summary>
        private void AddBossDescOnLoad(BossDesc bossDesc)
        {
            _bossDescsLookup[bossDesc.MiniBossKey] = bossDesc;

            MaxDifficulty = Math.Max(MaxDifficulty, bossDesc.Difficulty);
            MinDifficulty = Math.Min(MinDifficulty, bossDesc.Difficulty);

            List<BossDesc> bossDescs;
            if (!_minibossDescsLookupByDifficulty.TryGetValue(bossDesc.Difficulty, out bossDescs))
            {
                bossDescs = new List<BossDesc>();
                _minibossDescsLookupByDifficulty[bossDesc.Difficulty] = bossDescs;
            }
            bossDescs.Add(bossDesc);
        }

        public BossDesc LookupBossDesc(string key)
        {
            BossDesc bossDesc;
            return _bossDescsLookup.TryGetValue(key, out bossDesc) ? bossDesc : null;
        }

        /// <summary>
        /// Each difficulty present as a key in _bossDescsLookupByDifficulty is equally likely,
        /// however many bosses it holds; a boss is then picked within it.
        /// </summary>
        public BossDesc GetRandomBossDesc(System.Random random)
        {
            List<int> keys = new List<int>();
            foreach (var kv in _bossDescsLookupByDifficulty)
            {
                keys.Add(kv.Key);
            }
            int difficulty = keys[random.Next(0, keys.Count)];
            return GetRandomBossDesc(difficulty, random);
        }

        /// <summary>
        /// -1 asks for any difficulty, and a difficulty with no list returns null. With one boss,
        /// that entry is returned without drawing from random.
        /// </summary>
        public BossDesc GetRandomBossDesc(int difficulty, System.Random random)
        {
            if (difficulty == -1)
            {
                return GetRandomBossDesc(random);
            }

            if (_bossDescsLookupByDifficulty.ContainsKey(difficulty))
            {
                if (_bossDescsLookupByDifficulty[difficulty].Count > 1)
                {
                    return _bossDescsLookupByDifficulty[difficulty][random.Next(0, _bossDescsLookupByDifficulty[difficulty].Count)];
                }
                return _bossDescsLookupByDifficulty[difficulty][0];
            }

            return null;
        }

        /// <summary>
        /// Pools every miniboss with difficulty from minDifficulty to maxDifficulty inclusive and
        /// picks one uniformly, so difficulties with more bosses come up more often. Example: range
        /// 2 to 3 with one boss at 2 and three at 3 gives a pool of 4, so difficulty 3 is picked 3
        /// times in 4. An empty pool, including when min is greater than max, returns null.
        /// </summary>
        public BossDesc GetRandomMiniBossDesc(int minDifficulty, int maxDifficulty, System.Random random)
        {
            List<BossDesc> pool = new List<BossDesc>();
            for (int i = minDifficulty; i <= maxDifficulty; ++i)
            {
                if (!_minibossDescsLookupByDifficulty.ContainsKey(i))
                {
                    continue;
                }

                foreach (BossDesc bossDesc in _minibossDescsLookupByDifficulty[i])
                {
                    pool.Add(bossDesc);
                }
            }

            if (pool.Count > 0)
            {
                return pool[random.Next(0, pool.Count)];
            }

            return null;
        }
    }
}
