/*
 * Holds one promotion record for a map description: its database key, when it was promoted, by
 * whom, in which mode and why, all set once by the constructor and read-only after that.
 */
using System;

namespace LanleVo.Simulation
{
    public class MapDescPromoteHistoryEntry
    {
        public MapDescPromoteHistoryEntry(string dbKey, DateTime promoteTime, string promotedBy, string promoteMode, string promoteReason)
        {
            DbKey = dbKey;
            PromoteTime = promoteTime;
            PromotedBy = promotedBy;
            PromoteMode = promoteMode;
            PromoteReason = promoteReason;
        }

        public string DbKey { get; private set; }
        public DateTime PromoteTime { get; private set; }
        public string PromotedBy { get; private set; }
        public string PromoteMode { get; private set; }
        public string PromoteReason { get; private set; }
    }
}
