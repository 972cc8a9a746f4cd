using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class GlobalChatMgr
    {
        public readonly Dictionary<int, int> SeenUpdateIncrementByPlayerIndex;

        private readonly Game _game;

        private bool _firstReminder;

        private DateTime _nextReminder = DateTime.MinValue;

        public GlobalChatMgr(Game game)
        {
            _game = game;

            this.ChatEntries = new List<GlobalChatEntry>();
            this.SeenUpdateIncrementByPlayerIndex = new Dictionary<int, int>();
        }

        public GlobalChatMgr(Game game, Serializer serializer)
        {
            _game = game;

            int numChatEntries = serializer.GetInt();
            this.ChatEntries = new List<GlobalChatEntry>(numChatEntries);
            for (int chatEntryIndex = 0; chatEntryIndex < numChatEntries; ++chatEntryIndex)
            {
                GlobalChatEntry chatEntry = new GlobalChatEntry(serializer);
                this.ChatEntries.Add(chatEntry);
            }

            int numSeenEntries = serializer.GetInt();
            this.SeenUpdateIncrementByPlayerIndex = new Dictionary<int, int>(numSeenEntries);
            for (int seenEntryIndex = 0; seenEntryIndex < numSeenEntries; ++seenEntryIndex)
            {
                int playerIndex = serializer.GetInt();
                int updateIncrement = serializer.GetInt();
                this.SeenUpdateIncrementByPlayerIndex[playerIndex] = updateIncrement;
            }
        }

        public List<GlobalChatEntry> ChatEntries { get; private set; }

        public bool ForceShow { get; private set; }

        public void SetForceShow(bool onoff)
        {
            this.ForceShow = onoff;
        }

        public void AddChat(int playerIndex, string chat, WorldLoc loc = null)
        {
            Assert.Test(!string.IsNullOrEmpty(chat) || loc != null, "!string.IsNullOrEmpty(chat) || loc != null");

            this.ChatEntries.Add(new GlobalChatEntry(playerIndex, chat, DateTime.UtcNow, loc));

            this.SetPlayerSeenUpdateIncrement(playerIndex, this.ChatEntries.Count);

            // If there were to be more than one chat comment in a given cycle, this would need to
            // change to be aware of the seen chat entry index so we don't call SetHasUnseenChat.
            foreach (var player in _game.Players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    continue;
                }

                player.SetHasUnseenChat(true);
            }
        }

        public void SetPlayerSeenUpdateIncrement(int playerIndex, int updateIncrement)
        {
            this.SeenUpdateIncrementByPlayerIndex[playerIndex] = updateIncrement;
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(this.ChatEntries.Count);
            foreach (var chatEntry in this.ChatEntries)
            {
                chatEntry.Save(serializer);
            }

            serializer.Add(this.SeenUpdateIncrementByPlayerIndex.Count);
            foreach (var seenEntry in this.SeenUpdateIncrementByPlayerIndex)
            {
                serializer.Add(seenEntry.Key);
                serializer.Add(seenEntry.Value);
            }
        }

        public void UpdateLocalChatReminder(GameInstance gameInstance, GameUI gameUI)
        {
            if (DateTime.UtcNow < _nextReminder)
            {
                return;
            }

            Assert.Test(gameInstance != null, "gameInstance != null", false);

            if (!gameInstance.IntroCompleted)
            {
                // Don't start the timer until the player has gone through the intro cycles.
                // Note that this also handles the MP case where the catchup time may be very long.
                return;
            }

            if (gameInstance.IsObserver)
            {
                _nextReminder = DateTime.MaxValue;
                return; // Observers don't have an active chat window.
            }

            if (gameInstance.LocalPlayer == null)
            {
                // Don't start the timer until after the local player has joined.
                return;
            }

            if (gameInstance.LocalPlayer.HasUnseenChat)
            {
                // The player hasn't seen the chat icon flash yet. Don't overwhelm him with reminders.
                return;
            }

            if (gameUI.ChatGlobalWindow == null || gameUI.ChatGlobalWindow.gameObject.activeSelf)
            {
                // Don't annoy the player if he's actively chatting or about to chat.
                return;
            }

            foreach (var chatEntry in this.ChatEntries)
            {
                if (chatEntry.PlayerIndex > 0)
                {
                    // Some player has entered chat, so the player should know it's there.
                    _nextReminder = DateTime.MaxValue;
                    return;
                }
            }

            if (_nextReminder == DateTime.MinValue)
            {
                // First time through, so just record when the timer should start.
                _nextReminder = DateTime.UtcNow.AddMinutes(5);
                _firstReminder = true;
                return;
            }

            if (_firstReminder)
            {
                // Nobody has said anything yet, so hopefully this chat will get them interested.
                this.AddChat(-1, "Welcome to LanleVo! We're all in this together, so chat with your fellow nobles here.", null);

                // Prompt once more in a while in case the player missed it.
                _nextReminder = DateTime.UtcNow.AddMinutes(10);
                _firstReminder = false;
            }
            else
            {
                // Chat is up and running, but we're not hearing from the player!
                this.AddChat(-1, "Your fellow nobles haven't heard from you yet. Say 'hello' here in chat!", null);

                // Don't bother the player any more - they may not be interested. It would be odd to see the bot chat box pop up unexpectedly at this point.
                _nextReminder = DateTime.MaxValue;
            }
        }
    }
}
