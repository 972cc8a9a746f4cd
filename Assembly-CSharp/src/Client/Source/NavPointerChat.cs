/*
 * Edge marker for a chat world object, using NavPointerIcon's placement. It stays visible only
 * while the local player has not seen the chat's latest entry. Its text names the chat's owner and
 * quotes the newest message from someone other than the local player, shortened by whole words.
 * Setup must run before the first Update, since CheckActive reads WOChat.
 */
using System;
using LanleVo.Simulation;

public class NavPointerChat : NavPointerIcon
{
    public NavPointerChat() : base()
    {
    }

    public WOChat WOChat { get; private set; }

    public void Setup(WOChat woChat)
    {
        WOChat = woChat;
        Loc = woChat.Loc;
    }

    /// <summary>
    /// Appends whole words joined by single spaces until the next word would push the length past
    /// maxLength, then adds "...". The check ignores the joining space: with "hello big world" and
    /// max 9, 5+3=8 passes, giving "hello big", and then "world" gives "hello big...".
    /// </summary>
    private string ShortenStringIfNeeded(string input, int maxLength)
    {
        string shortenedMessage = string.Empty;

        var words = input.Split(new char[] {' '});
        foreach (var word in words)
        {
            if (shortenedMessage.Length + word.Length > maxLength)
            {
                shortenedMessage += "...";
                return shortenedMessage;
            }
            if (!string.IsNullOrEmpty(shortenedMessage))
            {
                shortenedMessage += " ";
            }
            shortenedMessage += word;
        }
        return shortenedMessage;
    }

    public override string ParseText(string orig, string id, Game game, out string caption)
    {
        caption = null;

        if (WOChat == null)
        {
            return "Unknown";
        }

        Player player = game.GetPlayerByIndex(WOChat.PlayerIndex);
        if (player == null)
        {
            return "Unknown";
        }

        ChatEntry latestEntry = null;
        // Scans from newest to oldest for the first entry not written by the local player; if
        // every entry is local, latestEntry ends null.
        for (int i = WOChat.ChatEntries.Count - 1; i >= 0; i--)
        {
            latestEntry = WOChat.ChatEntries[i];
            if (latestEntry.PlayerIndex != GameInstance.LocalPlayer.PlayerIndex)
            {
                break;
            }
            latestEntry = null;
        }
        if (latestEntry == null)
        {
            return string.Format("Phone of {0}:\n No new messages.", player.DisplayName);
        }

        Player chatPlayer = game.GetPlayerByIndex(latestEntry.PlayerIndex);
        Assert.Test(chatPlayer != null, "chatPlayer != null");
        return string.Format("Phone of {0}:\n {1}\n\"{2}: {3}\"", player.DisplayName, latestEntry.GetTimeDescription(), chatPlayer.DisplayName, ShortenStringIfNeeded(latestEntry.Message, 32));
    }

    protected override bool CheckActive()
    {
        if (this.WOChat.Loc == null)
        {
            return false;
        }

        var player = Globals.GameInstance.LocalPlayer;
        if (player == null || !Globals.GameInstance.IntroCompleted)
        {
            return false;
        }

        if (this.WOChat.HasSeenLatest(player))
        {
            return false;
        }

        // Loc is refreshed from the chat each frame so the marker follows it.
        Loc = this.WOChat.Loc;
        return true;
    }
}
