/*
 * Holds a map description together with its last live and last test promotion times, and reads and
 * writes all three through a Serializer stream in one fixed order.
 */
using System;

namespace LanleVo.Simulation
{
    public class MapDescListingEntry
    {
        #region Properties

        public MapDesc MapDesc { get; private set; }
        public DateTime LastTestPromote { get; private set; }
        public DateTime LastLivePromote { get; private set; }
        #endregion

        #region Constructors

        public MapDescListingEntry(Serializer serializer)
        {
            MapDesc = new MapDesc(serializer);
            // The stream holds the live time before the test time, which is the reverse of the
            // property order. Save writes the same order, as DateTime tick counts.
            LastLivePromote = new DateTime(serializer.GetLong());
            LastTestPromote = new DateTime(serializer.GetLong());
        }

        #endregion

        public void Save(Serializer serializer)
        {
            MapDesc.Save(serializer, Config.SaveType.Full);
            serializer.Add(LastLivePromote.Ticks);
            serializer.Add(LastTestPromote.Ticks);
        }
    }
}
