/*
 * Holds one global chat line: who sent it, the text, an optional map location and the UTC time it
 * was made. Entries round-trip through a Serializer, and the load constructor must read fields in
 * the order that Save writes them. GetTimeDescription turns the stored time into a coarse "how
 * long ago" label.
 */
using System;

namespace LanleVo.Simulation
{
    public class GlobalChatEntry
    {
        public GlobalChatEntry(int playerIndex, string message, DateTime utcTimeStamp, WorldLoc loc)
        {
            // An entry needs text, a location, or both; a location-only entry with empty text
            // passes this check.
            Assert.Test(!string.IsNullOrEmpty(message) || loc != null, "!string.IsNullOrEmpty(message) || loc != null");

            this.PlayerIndex = playerIndex;
            this.Message = message;
            this.UtcTimeStamp = utcTimeStamp;
            this.Loc = loc;
        }

        public GlobalChatEntry(Serializer serializer)
        {
            this.PlayerIndex = serializer.GetInt();
            this.Message = serializer.GetString();
            // Ticks are read back with DateTimeKind.Utc, so ToLocalTime in GetTimeDescription
            // converts them rather than treating them as local time.
            this.UtcTimeStamp = new DateTime(serializer.GetLong(), DateTimeKind.Utc);

            // A flag written by Save tells whether the two location floats follow; without it the
            // reader could not tell a missing location from the next field.
            if (serializer.GetBoolean())
            {
                float x = serializer.GetFloat();
                float y = serializer.GetFloat();
                this.Loc = new WorldLoc(x, y);
            }
        }

        public int PlayerIndex { get; private set; }

        public string Message { get; private set; }

        public WorldLoc Loc { get; private set; }

        public DateTime UtcTimeStamp { get; private set; }

        public void Save(Serializer serializer)
        {
            serializer.Add(this.PlayerIndex);
            serializer.Add(this.Message);
            serializer.Add(this.UtcTimeStamp.Ticks);

            serializer.Add(this.Loc != null);
            if (this.Loc != null)
            {
                serializer.Add(this.Loc.X);
                serializer.Add(this.Loc.Y);
            }
        }

        public string GetTimeDescription()
        {
            bool isRecent;
            return GetTimeDescription(out isRecent);
        }

        /// <summary>
        /// TimeSpan.Hours and Minutes are components (0–23, 0–59), not totals, so whole days are
        /// tested first; e.g. 25 h gives "More than a day ago...", 3 h gives "More than 3 hours
        /// ago...", 45 min gives "More than 30 minutes ago...".
        /// </summary>
        public string GetTimeDescription(out bool isRecent)
        {
            // String description of relative time from now to when the chat comment was created.
            DateTime localStamp = this.UtcTimeStamp.ToLocalTime();
            TimeSpan deltaTime = DateTime.Now - localStamp;
            isRecent = false;

            if (deltaTime.Days > 0)
            {
                if (deltaTime.Days == 1)
                {
                    return string.Format("More than a day ago...");
                }
                return string.Format("More than {0} days ago...", deltaTime.Days);
            }
            else if (deltaTime.Hours > 0)
            {
                if (deltaTime.Hours == 1)
                {
                    return string.Format("More than an hour ago...");
                }
                return string.Format("More than {0} hours ago...", deltaTime.Hours);
            }
            else if (deltaTime.Minutes > 30)
            {
                return "More than 30 minutes ago...";
            }
            else if (deltaTime.Minutes > 10)
            {
                return "More than 10 minutes ago...";
            }
            else
            {
                // Reached for 10 minutes or less, and also when the stamp is in the future, since
                // a negative span has no positive components.
                isRecent = true;
                return "Recently...";
            }
        }
    }
}
