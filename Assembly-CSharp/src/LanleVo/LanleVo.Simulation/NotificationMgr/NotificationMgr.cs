/*
 * Queue of notifications for all players. It hands out increasing IDs, returns each player's
 * oldest unshown entry, and prunes entries in Process. Save writes the ID counter and only entries
 * whose IncludeInSave is true, each preceded by its numeric type. Load reads that type, uses
 * CreateEntry to build a blank entry, then lets the entry load itself. Load appends to the
 * existing list instead of clearing it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace LanleVo.Simulation.NotificationMgr {
    public class NotificationMgr {
        /// <summary>
        /// Holds every player's entries in insertion order.
        /// </summary>
        private readonly List<NotificationEntry> _entries = new List<NotificationEntry>();
        /// <summary>
        /// Last ID handed out; 0 means none yet.
        /// </summary>
        private int _nextID;

        public NotificationMgr() {
        }

        [CanBeNull]
        public NotificationEntry GetEntryToProcess(int playerIndex) {
            // Find returns the first match in insertion order, so the oldest unshown entry comes
            // out first; null when there is none.
            return _entries.Find(e => e.PlayerIndex == playerIndex && !e.HasBeenShown);
        }

        /// <summary>
        /// Pre-incrementing makes the first ID 1. Any ID already on the entry is overwritten.
        /// </summary>
        public void AddNotification(NotificationEntry entry) {
            _nextID++;
            entry.ID = _nextID;
            _entries.Add(entry);
        }

        [CanBeNull]
        public NotificationEntry GetEntry(int id, int playerIndex) {
            // Both ID and player must match, so an ID belonging to another player's entry returns
            // null.
            NotificationEntry entry = _entries.Find(e => e.ID == id && e.PlayerIndex == playerIndex);
            return entry;
        }

        public void Process(Game game) {
            // Past 20 entries the whole list is dropped, including unshown ones, before shown
            // entries are pruned.
            if (_entries.Count > 20) {
                _entries.Clear();
            }

            // remove any that have been shown
            for (int i = _entries.Count - 1; i >= 0; --i) {
                // Walking backwards lets RemoveAt run without shifting entries that have not been
                // visited yet.
                if (!_entries[i].HasBeenShown) {
                    continue;
                }

                _entries.RemoveAt(i);
            }
        }

        [UsedImplicitly]
        public NotificationEntry CreateEntry(NotificationType type) {
            // Only GroupGoalRewarded can be built; any other type throws, which also aborts Load.
            switch (type) {
                    case NotificationType.GroupGoalRewarded:
                    return new NotificationEntryGroupGoalRewarded();
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        public void Save(Serializer serializer) {
            serializer.Add(_nextID);

            // The count has to be written before the entries, and must equal what the second loop
            // writes.
            int numToSave = 0;
            foreach (NotificationEntry entry in _entries) {
                if (!entry.IncludeInSave) {
                    continue;
                }

                ++numToSave;
            }

            serializer.Add(numToSave);
            foreach (NotificationEntry entry in _entries) {
                if (!entry.IncludeInSave) {
                    continue;
                }

                // The type code comes first so Load can pick the right class before reading the
                // entry's fields.
                serializer.Add((int)entry.NotificationType);
                entry.Save(serializer);
            }
        }

        public void Load(Serializer serializer, Config config) {
            // Restoring the counter makes new IDs continue past the saved ones.
            _nextID = serializer.GetInt();
            int numEntries = serializer.GetInt();
            for (int i = 0; i < numEntries; ++i) {
                var type = (NotificationType)serializer.GetInt();
                NotificationEntry entry = CreateEntry(type);
                Assert.Test(entry != null);
                entry.Load(serializer);
                _entries.Add(entry);
            }
        }
    }
}
