/*
 * Keeps one player's achievement progress: earned achievements by key, crafted counts per good,
 * defeat counts per boss, total earned gold, and completed games. The counters grow through the
 * On... methods, which are fed from a game's per-player stat tracking through UpdateFromGame. The
 * whole record is stored in the BigDB "Achievements" table under the player ID. SaveToDB writes
 * back into the DatabaseObject cached by a successful LoadFromDB, so a load must come first. The
 * record also goes to a Message and to a Serializer. Both use one order: achievements, good pairs,
 * boss pairs, gold, games.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class AchievementsTracking
    {
        public Dictionary<string, Achievement> Achieved { get; private set; }
        public Dictionary<string, int> GoodsCrafted { get; private set; }
        public Dictionary<string, int> BossesDefeated { get; private set; }

        public int EarnedGold { get; private set; }
        public int GamesCompleted { get; private set; }


        public AchievementsTracking()
        {
            Achieved = new Dictionary<string, Achievement>();
            GoodsCrafted = new Dictionary<string, int>();
            BossesDefeated = new Dictionary<string, int>();
        }

        /// <summary>
        /// The object LoadOrCreate returned; it stays null until a load succeeds, and while it is
        /// null SaveToDB reports false without writing anything.
        /// </summary>
        private DatabaseObject _achievementsTrackingDBObj;

        /// <summary>
        /// A key that has not been achieved is ignored.
        /// </summary>
        public void SetAccepted(string key)
        {
            if (Achieved.ContainsKey(key))
            {
                Achieved[key].SetAccepted();
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the game is null or no player matches princeID;
        /// otherwise it lets that player's stat tracking add its counts into this object.
        /// </summary>
        public bool UpdateFromGame(string princeID, Game game)
        {
            if (game == null) {
                return false;
            }

            Player windowPlayer = game.GetPlayerByPrinceID(princeID);
            if (windowPlayer == null) {
                return false;
            }

            windowPlayer.StatTrackingForAchievements.AddToAchievementsTracking(this, true);

            return true;
        }

        public void LoadFromDB(string playerID, BigDB bigDB, Action completed)
        {
            // LoadOrCreate creates the record when it is absent. Both the success and the error
            // callbacks call completed, so the caller continues either way. On error, the
            // in-memory state and the cache are left as they were.
            bigDB.LoadOrCreate("Achievements", playerID, delegate(DatabaseObject obj)
                {
                    if (obj != null)
                    {
                        _achievementsTrackingDBObj = obj;
                        CopyFromDatabaseObject(obj);
                    }

                    completed.Invoke();
                },
                delegate(PlayerIOError error)
                {
                    completed.Invoke();
                });
        }

        public void SaveToDB(string playerID, BigDB bigDB, Action<bool> completed)
        {
            if (_achievementsTrackingDBObj == null)
            {
                completed.Invoke(false);
                return;
            }

            // Writes the current state into the cached object first, replacing its "Achieved" and
            // "Tracking" fields, so the save stores what is in memory now.
            CopyToDatabaseObject(_achievementsTrackingDBObj);
            _achievementsTrackingDBObj.Save(true, true,
                delegate
                {
                    completed.Invoke(true);
                },
                delegate(PlayerIOError error)
                {
                    // StaleVersion means the stored record changed after it was loaded. The reload
                    // replaces all in-memory state and the cache with the stored data, so unsaved
                    // changes here are lost, and then false is reported.
                    if (error.ErrorCode == ErrorCode.StaleVersion)
                    {
                        LoadFromDB(playerID, bigDB, delegate
                        {
                            completed.Invoke(false);
                        });
                    }
                    else
                    {
                        completed.Invoke(false);
                    }
                });
        }

        /// <summary>
        /// amt is added as given; a negative amount lowers the total.
        /// </summary>
        public void OnEarnedGold(int amt)
        {
            EarnedGold += amt;
        }

        public void OnGameCompleted()
        {
            ++GamesCompleted;
        }

        /// <summary>
        /// Of all the parameters, only the good's key and the amount are used.
        /// </summary>
        public void OnGoodCrafted(Player player, GoodTrackingEvent trackingEvent, GoodDesc goodDesc,
            WorldObject woFrom, WorldObject woTo, int amt)
        {
            OnGoodCrafted(trackingEvent, goodDesc.Key, amt);
        }

        /// <summary>
        /// Only Crafted events change any count. The other listed events are ignored, and any value
        /// not listed throws.
        /// </summary>
        public void OnGoodCrafted(GoodTrackingEvent trackingEvent, string key, int amount)
        {
            switch (trackingEvent)
            {
            case GoodTrackingEvent.Crafted:
                // The first craft of a good stores the amount and later crafts add to it; for
                // example, crafting bread 3 and then 2 gives 5.
                if (GoodsCrafted.ContainsKey(key))
                {
                    GoodsCrafted[key] += amount;
                }
                else
                {
                    GoodsCrafted[key] = amount;
                }
                break;

            case GoodTrackingEvent.Harvested:
            case GoodTrackingEvent.Sold:
            case GoodTrackingEvent.ToCraftingStation:
            case GoodTrackingEvent.FromCraftingStation:
            case GoodTrackingEvent.ToTransferStation:
            case GoodTrackingEvent.FromTransferStation:
            case GoodTrackingEvent.TradeBonus:
            case GoodTrackingEvent.ToCatapult:
            case GoodTrackingEvent.FromCatapult:
            case GoodTrackingEvent.NumGoodTrackingEvents:
                break;

            default:
                throw new ArgumentOutOfRangeException("trackingEvent");
            }
        }

        /// <summary>
        /// A boss's first defeat stores 1 and each later defeat adds 1.
        /// </summary>
        public void OnBossDefeated(string boss)
        {
            if (BossesDefeated.ContainsKey(boss))
            {
                BossesDefeated[boss]++;
            }
            else
            {
                BossesDefeated[boss] = 1;
            }
        }

        /// <summary>
        /// Achievements go into an "Achieved" array of sub-objects. The counters are grouped under
        /// a "Tracking" object, with arrays of {Good, Num} and {Boss, Num} plus the gold and game
        /// totals.
        /// </summary>
        public void CopyToDatabaseObject(DatabaseObject obj)
        {
            DatabaseArray achievementsList = new DatabaseArray();
            foreach (KeyValuePair<string, Achievement> kvp in Achieved)
            {
                DatabaseObject achievementObj = new DatabaseObject();
                kvp.Value.CopyToDatabaseObject(achievementObj);
                achievementsList.Add(achievementObj);
            }
            obj.Set("Achieved", achievementsList);

            DatabaseObject trackingObj = new DatabaseObject();

            DatabaseArray goodsCraftedArray = new DatabaseArray();
            foreach (KeyValuePair<string, int> kvp in GoodsCrafted)
            {
                DatabaseObject goodObj = new DatabaseObject();
                goodObj.Set("Good", kvp.Key);
                goodObj.Set("Num", kvp.Value);
                goodsCraftedArray.Add(goodObj);
            }
            trackingObj.Set("GoodsCrafted", goodsCraftedArray);

            DatabaseArray bossesDefeatedArray = new DatabaseArray();
            foreach (KeyValuePair<string, int> kvp in BossesDefeated)
            {
                DatabaseObject bossObj = new DatabaseObject();
                bossObj.Set("Boss", kvp.Key);
                bossObj.Set("Num", kvp.Value);
                bossesDefeatedArray.Add(bossObj);
            }
            trackingObj.Set("BossesDefeated", bossesDefeatedArray);

            trackingObj.Set("EarnedGold", EarnedGold);
            trackingObj.Set("GamesCompleted", GamesCompleted);

            obj.Set("Tracking", trackingObj);
        }

        public void CopyFromDatabaseObject(DatabaseObject obj)
        {
            // Every field is reset before reading, so nothing from the previous state survives a
            // load.
            Achieved = new Dictionary<string, Achievement>();

            // Achieved
            var achievedArray = obj.GetArray("Achieved");
            if (achievedArray != null)
            {
                for (int i = 0; i < achievedArray.Count; i++)
                {
                    DatabaseObject databaseObject = achievedArray.GetObject(i);

                    Achievement achievement = new Achievement();
                    achievement.CopyFromDatabaseObject(databaseObject);

                    // Entries are keyed by Key. An entry with no "Key" field is stored under
                    // "Invalid", and when two entries share a key the later one wins.
                    Achieved[achievement.Key] = achievement;
                }
            }

            EarnedGold = 0;
            GamesCompleted = 0;
            GoodsCrafted = new Dictionary<string, int>();
            BossesDefeated = new Dictionary<string, int>();

            // When "Tracking" is missing, an empty object is added to obj itself, so the cached DB
            // object gains that field on the next save; the counters stay at zero.
            DatabaseObject trackingObj = null;
            if (obj.Contains("Tracking"))
            {
                trackingObj = obj.GetObject("Tracking");
            }
            else
            {
                trackingObj = new DatabaseObject();
                obj.Set("Tracking", trackingObj);
            }
            
            if (trackingObj.Contains("EarnedGold")) {
                EarnedGold = trackingObj.GetInt("EarnedGold");
            }

            if (trackingObj.Contains("GamesCompleted")) {
                GamesCompleted = trackingObj.GetInt("GamesCompleted");
            }

            // Goods Crafted
            var goodsCrafted = trackingObj.GetArray("GoodsCrafted");
            if (goodsCrafted != null)
            {
                for (int i = 0; i < goodsCrafted.Count; i++)
                {
                    DatabaseObject databaseObject = goodsCrafted.GetObject(i);

                    string good = databaseObject.GetString("Good");
                    int amt = databaseObject.GetInt("Num");
                    GoodsCrafted[good] = amt;
                }
            }

            // Bosses Defeated
            var bossesDefeated = trackingObj.GetArray("BossesDefeated");
            if (bossesDefeated != null)
            {
                for (int i = 0; i < bossesDefeated.Count; i++)
                {
                    DatabaseObject databaseObject = bossesDefeated.GetObject(i);
                    string boss = databaseObject.GetString("Boss");
                    int amt = databaseObject.GetInt("Num");
                    BossesDefeated[boss] = amt;
                }
            }
        }

        /// <summary>
        /// Entries are written in dictionary order; the readers rebuild dictionaries, so that order
        /// does not change the result.
        /// </summary>
        public void CopyToMessage(Message msg)
        {
            msg.Add(Achieved.Count);
            foreach (KeyValuePair<string, Achievement> kvp in Achieved)
            {
                kvp.Value.CopyToMessage(msg);
            }

            msg.Add(GoodsCrafted.Count);
            foreach (KeyValuePair<string, int> kvp in GoodsCrafted)
            {
                msg.Add(kvp.Key);
                msg.Add(kvp.Value);
            }

            msg.Add(BossesDefeated.Count);
            foreach (KeyValuePair<string, int> kvp in BossesDefeated)
            {
                msg.Add(kvp.Key);
                msg.Add(kvp.Value);
            }

            msg.Add(EarnedGold);
            msg.Add(GamesCompleted);
        }

        /// <summary>
        /// Reads from offset and returns the next unread offset. For example, with everything empty
        /// and a start at 0, it reads three zero counts at 0, 1 and 2, the gold at 3 and the games
        /// at 4, then returns 5.
        /// </summary>
        public UInt32 CopyFromMessage(Message msg, UInt32 offset)
        {
            Achieved = new Dictionary<string, Achievement>();
            int achievedCount = msg.GetInt(offset++);
            for (int i = 0; i < achievedCount; i++)
            {
                Achievement achievement = new Achievement();
                // Each achievement takes a variable number of slots, so the offset has to come
                // back from its reader.
                offset = achievement.CopyFromMessage(msg, offset);

                Achieved[achievement.Key] = achievement;
            }
            
            GoodsCrafted = new Dictionary<string, int>();
            int goodsCraftedCount = msg.GetInt(offset++);
            for (int i = 0; i < goodsCraftedCount; i++)
            {
                string good = msg.GetString(offset++);
                int amt = msg.GetInt(offset++);
                GoodsCrafted[good] = amt;
            }

            BossesDefeated = new Dictionary<string, int>();
            int bossesDefeatedCount = msg.GetInt(offset++);
            for (int i = 0; i < bossesDefeatedCount; i++)
            {
                string boss = msg.GetString(offset++);
                int amt = msg.GetInt(offset++);
                BossesDefeated[boss] = amt;
            }

            EarnedGold = msg.GetInt(offset++);
            GamesCompleted = msg.GetInt(offset++);

            return offset;
        }

        /// <summary>
        /// Same layout as CopyToMessage; Load must read the fields in exactly this order.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(Achieved.Count);
            foreach (KeyValuePair<string, Achievement> kvp in Achieved)
            {
                kvp.Value.Save(serializer);
            }
            
            serializer.Add(GoodsCrafted.Count);
            foreach (KeyValuePair<string, int> kvp in GoodsCrafted)
            {
                serializer.Add(kvp.Key);
                serializer.Add(kvp.Value);
            }

            serializer.Add(BossesDefeated.Count);
            foreach (KeyValuePair<string, int> kvp in BossesDefeated)
            {
                serializer.Add(kvp.Key);
                serializer.Add(kvp.Value);
            }

            serializer.Add(EarnedGold);
            serializer.Add(GamesCompleted);
        }

        public void Load(Serializer serializer)
        {
            // Like the other readers, it replaces all three dictionaries and both totals.
            Achieved = new Dictionary<string, Achievement>();
            int achievedCount = serializer.GetInt();
            for (int i = 0; i < achievedCount; i++)
            {
                Achievement achievement = new Achievement();
                achievement.Load(serializer);
                Achieved[achievement.Key] = achievement;
            }

            GoodsCrafted = new Dictionary<string, int>();
            int goodsCraftedCount = serializer.GetInt();
            for (int i = 0; i < goodsCraftedCount; i++)
            {
                string key = serializer.GetString();
                int amt = serializer.GetInt();
                GoodsCrafted[key] = amt;
            }

            BossesDefeated = new Dictionary<string, int>();
            int bossesDefeatedCount = serializer.GetInt();
            for (int i = 0; i < bossesDefeatedCount; i++)
            {
                string key = serializer.GetString();
                int amt = serializer.GetInt();
                BossesDefeated[key] = amt;
            }

            EarnedGold = serializer.GetInt();
            GamesCompleted = serializer.GetInt();
        }
    }
}
