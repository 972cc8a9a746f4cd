/*
 * Stores a map from player index to an integer and a list of chat entries, and writes and reads
 * both through a Serializer. Save writes the map count, then each key and value, then the entry
 * count, then each entry's own Save output. Load reads in exactly that order, so any change to one
 * method must be mirrored in the other.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation {
    public class ChatStackEntry {
        /// <summary>
        /// Leaves both properties null, so Load has to run before Save or any read of the
        /// collections.
        /// </summary>
        public ChatStackEntry() {
            // for Load
        }

        /// <summary>
        /// Both collections are copied, so later changes to the caller's map or list don't reach
        /// this entry. A null map becomes an empty one, but chatEntries must not be null because
        /// the List copy constructor throws on null.
        /// </summary>
        public ChatStackEntry(Dictionary<int, int> seenUpdateIncrementByPlayerIndex, List<ChatEntry> chatEntries) {
            SeenUpdateIncrementByPlayerIndex = seenUpdateIncrementByPlayerIndex != null
                ? new Dictionary<int, int>(seenUpdateIncrementByPlayerIndex)
                : new Dictionary<int, int>();
            ChatEntries = new List<ChatEntry>(chatEntries);
        }

        public Dictionary<int, int> SeenUpdateIncrementByPlayerIndex { get; private set; }
        public List<ChatEntry> ChatEntries { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(SeenUpdateIncrementByPlayerIndex.Count);
            foreach (var pair in SeenUpdateIncrementByPlayerIndex) {
                serializer.Add(pair.Key);
                serializer.Add(pair.Value);
            }

            serializer.Add(ChatEntries.Count);
            foreach (ChatEntry chatEntry in ChatEntries) {
                chatEntry.Save(serializer);
            }
        }

        public void Load(Serializer serializer) {
            // Load replaces both collections rather than appending to them, so one instance can be
            // reloaded.
            SeenUpdateIncrementByPlayerIndex = new Dictionary<int, int>();
            int numDict = serializer.GetInt();
            for (int i = 0; i < numDict; ++i) {
                int key = serializer.GetInt();
                int value = serializer.GetInt();
                // The indexer is used instead of Add, so a key that appears twice in the stream
                // keeps its last value instead of throwing.
                SeenUpdateIncrementByPlayerIndex[key] = value;
            }

            ChatEntries = new List<ChatEntry>();
            int numChatEntries = serializer.GetInt();
            for (int i = 0; i < numChatEntries; ++i) {
                var chatEntry = new ChatEntry();
                chatEntry.Load(serializer);
                ChatEntries.Add(chatEntry);
            }
        }
    }
}
