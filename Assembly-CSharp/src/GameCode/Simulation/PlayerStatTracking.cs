/*
 * Counts live in string-keyed dictionaries: one for each GoodTrackingEvent value, plus one each
 * for resources placed and picked up, and a missing key reads as zero. AddToAchievementsTracking
 * hands on the gold total and the Crafted counts, and can then reset everything. Save and Load
 * write and read one fixed sequence of fields, so the two must stay in step.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Running totals of what a player did in a game: gold earned, goods events by good, and resources
    /// placed and picked up by key. Saved with the player; one copy is handed on to the achievements.
    /// </summary>
    public class PlayerStatTracking
    {
        private int _goldEarned;
        /// <summary>
        /// One dictionary per event type, indexed by the enum's int value; the constructor fills
        /// every slot.
        /// </summary>
        private readonly Dictionary<string, int>[] _goodsTrackingEvents = new Dictionary<string, int>[(int)GoodTrackingEvent.NumGoodTrackingEvents];
        private readonly Dictionary<string, int> _resourcesPlaced = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _resourcesPickedUp = new Dictionary<string, int>();

        public PlayerStatTracking()
        {
            for (int i = 0; i < _goodsTrackingEvents.Length; ++i)
            {
                _goodsTrackingEvents[i] = new Dictionary<string, int>();
            }
        }

        private static void AddCount(Dictionary<string, int> counts, string key, int amount)
        {
            int count;
            // TryGetValue leaves count at 0 for a new key, so adding 3 to a missing key stores 3.
            counts.TryGetValue(key, out count);
            counts[key] = count + amount;
        }

        private static int GetCount(Dictionary<string, int> counts, string key)
        {
            int count;
            counts.TryGetValue(key, out count);
            return count;
        }

        public void AddGoldEarned(int goldEarned, int numCyclesToCredit)
        {
            // Gold is credited once per cycle: 5 gold over 4 cycles adds 20.
            _goldEarned += goldEarned * numCyclesToCredit;
        }

        public void AddGoodsTrackingEvent(GoodTrackingEvent eventType, GoodDesc goodDesc, int numCyclesToCredit)
        {
            // Counted by the good's key, and by the number of cycles credited rather than by 1.
            AddCount(_goodsTrackingEvents[(int)eventType], goodDesc.Key, numCyclesToCredit);
        }

        public int GetNumGoodsTrackingEvent(GoodTrackingEvent eventType, GoodDesc goodDesc)
        {
            return GetCount(_goodsTrackingEvents[(int)eventType], goodDesc.Key);
        }

        public void AddResourcePlaced(string key)
        {
            AddCount(_resourcesPlaced, key, 1);
        }

        public int GetNumResourcePlaced(string key)
        {
            return GetCount(_resourcesPlaced, key);
        }

        public void AddResourcePickedUp(string key)
        {
            AddCount(_resourcesPickedUp, key, 1);
        }

        public int GetNumResourcePickedUp(string key)
        {
            return GetCount(_resourcesPickedUp, key);
        }

        public void AddToAchievementsTracking(AchievementsTracking achievementsTracking, bool clearAfterwards)
        {
            achievementsTracking.OnEarnedGold(_goldEarned);
            // Only the Crafted counts reach the achievements; other event types and the resource
            // counts are not passed on, though clearing resets them all.
            foreach (KeyValuePair<string, int> kvp in _goodsTrackingEvents[(int)GoodTrackingEvent.Crafted])
            {
                achievementsTracking.OnGoodCrafted(GoodTrackingEvent.Crafted, kvp.Key, kvp.Value);
            }

            if (clearAfterwards)
            {
                _goldEarned = 0;
                foreach (Dictionary<string, int> counts in _goodsTrackingEvents)
                {
                    counts.Clear();
                }
                _resourcesPlaced.Clear();
                _resourcesPickedUp.Clear();
            }
        }

        private static void SaveCounts(Serializer serializer, Dictionary<string, int> counts)
        {
            // The count goes first, then each key and value, so LoadCounts knows how many pairs to
            // read.
            serializer.Add(counts.Count);
            foreach (KeyValuePair<string, int> kvp in counts)
            {
                serializer.Add(kvp.Key);
                serializer.Add(kvp.Value);
            }
        }

        private static void LoadCounts(Serializer serializer, Dictionary<string, int> counts)
        {
            // Old entries are dropped, so loading replaces the counts rather than merging into
            // them.
            counts.Clear();
            int count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                string key = serializer.GetString();
                // Assigning through the indexer means a repeated key keeps its last value instead
                // of throwing.
                counts[key] = serializer.GetInt();
            }
        }

        /// <summary>
        /// The order is gold, each event dictionary in enum order, then placed, then picked up;
        /// Load reads the same order, so adding an event type changes what a save holds.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(_goldEarned);
            foreach (Dictionary<string, int> counts in _goodsTrackingEvents)
            {
                SaveCounts(serializer, counts);
            }
            SaveCounts(serializer, _resourcesPlaced);
            SaveCounts(serializer, _resourcesPickedUp);
        }

        public void Load(Serializer serializer)
        {
            _goldEarned = serializer.GetInt();
            foreach (Dictionary<string, int> counts in _goodsTrackingEvents)
            {
                LoadCounts(serializer, counts);
            }
            LoadCounts(serializer, _resourcesPlaced);
            LoadCounts(serializer, _resourcesPickedUp);
        }
    }
}
