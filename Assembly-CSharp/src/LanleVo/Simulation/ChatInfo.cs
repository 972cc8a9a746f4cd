/*
 * Models one chat message with its sender index and UTC time. It turns that time into a coarse
 * "how long ago" label and writes itself to a Serializer. Save writes three values in order and
 * Load reads them back in the same order. The timestamp is read only for save versions that stored
 * it.
 */
using System;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class ChatEntry
    {
        public int PlayerIndex { get; private set; }
        public string Message { get; private set; }
        public DateTime UtcTimeStamp { get; private set; }
        
        /// <summary>
        /// Asserts that the message is non-empty; the player index and timestamp are stored without
        /// checks.
        /// </summary>
        public ChatEntry(int playerIndex, string message, DateTime utcTimeStamp)
        {
            Assert.Test(!string.IsNullOrEmpty(message), "!string.IsNullOrEmpty(message)");

            PlayerIndex = playerIndex;
            Message = message;
            UtcTimeStamp = utcTimeStamp;
        }

        /// <summary>
        /// Leaves every property at its default so that Load can fill them. With an old save, Load
        /// never sets UtcTimeStamp, so it stays at the default DateTime.
        /// </summary>
        public ChatEntry()
        {
        }
        
        public string GetTimeDescription()
        {
            bool isRecent;
            return GetTimeDescription(out isRecent);
        }

        /// <summary>
        /// Tests the whole days, hours and minutes parts of the elapsed span, largest first. For
        /// example, 2 days 3 hours gives "More than 2 days ago...", and 45 minutes gives the
        /// 30-minute label. Exactly 30 minutes falls through to the 10-minute label. Anything up to
        /// 10 minutes, or a time in the future, sets isRecent and returns "Recently...".
        /// </summary>
        public string GetTimeDescription(out bool isRecent)
        {
            DateTime localTime = UtcTimeStamp.ToLocalTime();
            TimeSpan span = DateTime.Now - localTime;
            isRecent = false;

            if (span.Days > 0)
            {
                if (span.Days == 1)
                {
                    return string.Format("More than a day ago...");
                }

                return string.Format("More than {0} days ago...", span.Days);
            }
            if (span.Hours > 0)
            {
                if (span.Hours == 1)
                {
                    return string.Format("More than an hour ago...");
                }

                return string.Format("More than {0} hours ago...", span.Hours);
            }
            if (span.Minutes > 30)
            {
                return string.Format("More than 30 minutes ago...");
            }
            if (span.Minutes > 10)
            {
                return string.Format("More than 10 minutes ago...");
            }

            isRecent = true;
            return "Recently...";
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(PlayerIndex);
            serializer.Add(Message);
            // Stores the raw tick count; Load rebuilds the value with DateTimeKind.Utc so
            // ToLocalTime converts it correctly.
            serializer.Add(UtcTimeStamp.Ticks);
        }

        public void Load(Serializer serializer)
        {
            PlayerIndex = serializer.GetInt();
            Message = serializer.GetString();
            // Only newer saves contain the tick count, so reading it from an older save would
            // shift every value read after it.
            if (serializer.SaveVersion >= SaveVersion.AddedTimeStampToChatEntry)
            {
                UtcTimeStamp = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
            }
        }
    }
}
