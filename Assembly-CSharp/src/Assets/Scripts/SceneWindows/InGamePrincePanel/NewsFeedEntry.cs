using System;

// One news item of the news feed: its (URI-escaped) text and when it was written.
public class NewsFeedEntry
{
    public NewsFeedEntry(string text, DateTime creationTime)
    {
        Text = text;
        CreationTime = creationTime;
    }

    public string Text { get; private set; }

    public DateTime CreationTime { get; private set; }
}
