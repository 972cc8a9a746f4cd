/*
 * Keeps a chat log as a list of entries, plus a map from player index to how many entries that
 * player has seen, so HasSeenLatest can compare that number with the current entry count. Posting
 * marks the author as up to date. Clearing drops all tracking and leaves a single notice entry.
 * Save and Load write both collections, and how Load reads the per-player counts depends on the
 * save version.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class WOChat : TerrainObject
    {
        private const int MAX_CHAT_ENTRIES = 200;
		public List<ChatEntry> ChatEntries { get; private set; }
		/// <summary>
		/// Values are entry counts, not indexes: a value equal to ChatEntries.Count means the
		/// player has seen every entry.
		/// </summary>
		public Dictionary<int, int> SeenUpdateIncrementByPlayerIndex = new Dictionary<int, int>();

		public WOChat() : base()
        {
			ChatEntries = new List<ChatEntry>();
		}

        /// <summary>
        /// A player with no record has seen the latest only while the chat is empty. Example: with
        /// 5 entries, a stored 4 gives false and a stored 5 gives true.
        /// </summary>
        public bool HasSeenLatest(Player player)
        {
            if (!SeenUpdateIncrementByPlayerIndex.ContainsKey(player.PlayerIndex))
                return ChatEntries.Count == 0;
            return SeenUpdateIncrementByPlayerIndex[player.PlayerIndex] >= ChatEntries.Count;
        }

        public void SetPlayerSeenUpdateIncrement(int playerIndex, int updateIncrement)
        {
            SeenUpdateIncrementByPlayerIndex[playerIndex] = updateIncrement;
        }

		public void ClearChat()
		{
			ChatEntries.Clear();
			SeenUpdateIncrementByPlayerIndex.Clear();
            // The notice is posted under this object's PlayerIndex, so after a clear only that
            // index is marked as seen and every other player reads as behind.
            AddChat(PlayerIndex, "[chat cleared]");
		}

		public void AddChat(int playerIndex, string chat)
		{
            Assert.Test(!String.IsNullOrEmpty(chat), "!string.IsNullOrEmpty(chat)");
			ChatEntries.Add(new ChatEntry(playerIndex, chat, DateTime.UtcNow));
            // The author is marked as having seen every entry, including the one just added.
            SetPlayerSeenUpdateIncrement(playerIndex, ChatEntries.Count);
        }

        public void ReplaceChat(
            Dictionary<int, int> seenUpdateIncrementByPlayerIndex,
            List<ChatEntry> newEntries
        )
        {
            // Both arguments are stored by reference, so changes the caller makes to them later
            // show up here.
            SeenUpdateIncrementByPlayerIndex = seenUpdateIncrementByPlayerIndex;
            ChatEntries = newEntries;
        }
        #region World Object Methods

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(ChatEntries.Count);
            foreach (ChatEntry chat in ChatEntries)
            {
                chat.Save(serializer);
            }
            serializer.Add(SeenUpdateIncrementByPlayerIndex.Count);
            foreach (var kv in SeenUpdateIncrementByPlayerIndex)
            {
                serializer.Add(kv.Key);
                serializer.Add(kv.Value);
            }
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            ChatEntries.Clear();
            int count = serializer.GetInt();
            for (int i = 0; i < count; i++)
            {
                ChatEntry entry = new ChatEntry();
                entry.Load(serializer);
                ChatEntries.Add(entry);
            }
            SeenUpdateIncrementByPlayerIndex.Clear();
            const int WithoutSeenUpdateIncrementByPlayerIndex = 54;
            const int WithFixedSeenUpdateIncrementByPlayerIndex = 75;
            // Saves older than WithoutSeenUpdateIncrementByPlayerIndex carry no seen data, so the
            // map stays empty and every player reads as behind unless the chat is empty. Saves
            // before WithFixedSeenUpdateIncrementByPlayerIndex hold nine values, for player
            // indexes 0 to 8. Later saves hold a count followed by index and value pairs, which is
            // the layout Save writes.
            if ((int)serializer.SaveVersion >= WithoutSeenUpdateIncrementByPlayerIndex)
            {
                if ((int)serializer.SaveVersion < WithFixedSeenUpdateIncrementByPlayerIndex)
                {
                    for (int player = 0; player < 9; player++)
                    {
                        SeenUpdateIncrementByPlayerIndex[player] = serializer.GetInt();
                    }
                }
                else
                {
                    int languagesCount = serializer.GetInt();
                    for (int i = 0; i < languagesCount; i++)
                    {
                        int player = serializer.GetInt();
                        int updateIncrement = serializer.GetInt();
                        SeenUpdateIncrementByPlayerIndex[player] = updateIncrement;
                    }
                }
            }
        }

        #endregion
    }
}
