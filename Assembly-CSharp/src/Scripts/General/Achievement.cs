/*
 * Holds one earned achievement: its key, the UTC time it was achieved, whether it was accepted,
 * whether its rewards were given, and its loot keys. It moves this record between three forms: a
 * PlayerIO BigDB DatabaseObject, a PlayerIO Message read by offset, and a Serializer stream. The
 * Message and Serializer forms share one field order: key, time ticks, accepted, rewards given,
 * loot count, then each loot string. Every reader must consume the fields in that same order.
 * AchievementsTracking calls these methods once per entry of its Achieved dictionary.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class Achievement
    {
        /// <summary>
        /// Key stays null and the time stays DateTime.MinValue until a Copy or Load method fills
        /// them in; Loots starts empty so its Count can be read right away.
        /// </summary>
        public Achievement()
        {
            Loots = new List<string>();
        }
        
        public Achievement(string key, DateTime utcTimeAchieved, List<string> loots)
        {
            Key = key;
            UtcTimeAchieved = utcTimeAchieved;
            // The list is copied, so later changes to the caller's list do not reach this
            // achievement; a null list makes the List constructor throw.
            Loots = new List<string>(loots);
        }

        public string Key { get; private set; }
        public DateTime UtcTimeAchieved { get; private set; }
        public bool RewardsGiven { get; private set; }
        public bool Accepted { get; private set; }
        public List<string> Loots { get; private set; }

        /// <summary>
        /// The two flags only move from false to true here; only the Copy and Load readers can set
        /// them back to false.
        /// </summary>
        public void SetAccepted()
        {
            Accepted = true;
        }

        public void SetRewardsGiven()
        {
            RewardsGiven = true;
        }

        public void CopyToDatabaseObject(DatabaseObject databaseObject)
        {
            databaseObject.Set("Key", Key);
            databaseObject.Set("UtcTimeAchieved", UtcTimeAchieved);
            databaseObject.Set("Accepted", Accepted);
            databaseObject.Set("RewardsGiven", RewardsGiven);

            // With no loot, no "Loots" field is written; CopyFromDatabaseObject treats a missing
            // field as an empty list, so an empty list survives the round trip.
            if (Loots.Count > 0)
            {
                DatabaseArray array = new DatabaseArray();
                foreach (string loot in Loots)
                {
                    DatabaseObject lootObj = new DatabaseObject();
                    lootObj.Set("Key", loot);
                    array.Add(lootObj);
                }
                databaseObject.Set("Loots", array);
            }
        }

        public void CopyFromDatabaseObject(DatabaseObject databaseObject)
        {
            // Each missing field falls back to a default: key "Invalid", time MinValue, both flags
            // false. A record that lacks some fields still loads.
            Key = databaseObject.Contains("Key")
                ? databaseObject.GetString("Key")
                : "Invalid";

            UtcTimeAchieved = databaseObject.Contains("UtcTimeAchieved")
                ? databaseObject.GetDateTime("UtcTimeAchieved")
                : DateTime.MinValue;

            Accepted = databaseObject.Contains("Accepted")
                ? databaseObject.GetBool("Accepted")
                : false;

            RewardsGiven = databaseObject.Contains("RewardsGiven")
                ? databaseObject.GetBool("RewardsGiven")
                : false;

            Loots = new List<string>();
            DatabaseArray array = databaseObject.Contains("Loots")
                ? databaseObject.GetArray("Loots")
                : null;
            
            if (array != null)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    DatabaseObject obj = array.GetObject(i);
                    // Each loot entry contributes only its "Key" string; CopyToDatabaseObject
                    // writes nothing else into it.
                    Loots.Add(obj.GetString("Key"));
                }
            }
        }

        public void CopyToMessage(Message msg)
        {
            msg.Add(Key);
            // The time is sent as raw Ticks and its Kind is not transmitted, so the readers mark
            // it as UTC again.
            msg.Add(UtcTimeAchieved.Ticks);
            msg.Add(Accepted);
            msg.Add(RewardsGiven);

            msg.Add(Loots.Count);
            foreach (string loot in Loots)
            {
                msg.Add(loot);
            }
        }

        /// <summary>
        /// Reads one field per offset and returns the offset just past this achievement, so the
        /// caller can read the next record. For example, starting at offset 10 with two loots, it
        /// reads 10 through 16 and returns 17.
        /// </summary>
        public UInt32 CopyFromMessage(Message msg, UInt32 offset)
        {
            Key = msg.GetString(offset++);
            // new DateTime(ticks) has Kind Unspecified; SpecifyKind labels it UTC without shifting
            // the value.
            UtcTimeAchieved = DateTime.SpecifyKind(new DateTime(msg.GetLong(offset++)), DateTimeKind.Utc);
            Accepted = msg.GetBoolean(offset++);
            RewardsGiven = msg.GetBoolean(offset++);

            Loots = new List<string>();
            int lootCount = msg.GetInt(offset++);
            for (int i = 0; i < lootCount; i++)
            {
                Loots.Add(msg.GetString(offset++));
            }

            return offset;
        }

        /// <summary>
        /// Writes the same layout as CopyToMessage; Load below must read it back in this order.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(Key);
            serializer.Add(UtcTimeAchieved.Ticks);
            serializer.Add(Accepted);
            serializer.Add(RewardsGiven);

            serializer.Add(Loots.Count);
            foreach (string loot in Loots)
            {
                serializer.Add(loot);
            }
        }

        public void Load(Serializer serializer)
        {
            Key = serializer.GetString();
            UtcTimeAchieved = DateTime.SpecifyKind(new DateTime(serializer.GetLong()), DateTimeKind.Utc);
            Accepted = serializer.GetBoolean();
            RewardsGiven = serializer.GetBoolean();

            Loots = new List<string>();
            int lootCount = serializer.GetInt();
            for (int i = 0; i < lootCount; i++)
            {
                Loots.Add(serializer.GetString());
            }
        }
    }
}
