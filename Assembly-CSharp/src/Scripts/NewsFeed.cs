using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The news shown on the main menu: the entries of the service's news file (ROOT/ENTRY with DATE and DESC,
/// as the message of the day is written). The menu waits until the feed is ready or has timed out.
/// </summary>
public class NewsFeed
{
    public const float TimeoutSeconds = 10f;

    public NewsFeed()
    {
        Entries = new List<NewsFeedEntry>();
    }

    public bool Ready { get; private set; }
    public bool TimedOut { get; private set; }
    public List<NewsFeedEntry> Entries { get; private set; }

    public void Load(string xmlString)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlString);

        List<NewsFeedEntry> entries = new List<NewsFeedEntry>();
        foreach (XmlNode entry in doc.SelectNodes("ROOT/ENTRY"))
        {
            XmlNode dateNode = entry.SelectSingleNode("DATE");
            XmlNode descNode = entry.SelectSingleNode("DESC");
            if (dateNode == null || descNode == null)
            {
                continue;
            }

            DateTime creationTime = DateTime.Parse(dateNode.InnerText, System.Globalization.CultureInfo.InvariantCulture,
                                                   System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
            entries.Add(new NewsFeedEntry(descNode.InnerText, creationTime));
        }

        // Newest first, as the news panel lists them.
        entries.Sort((a, b) => b.CreationTime.CompareTo(a.CreationTime));
        Entries = entries;
        Ready = true;
    }

    public void SetEmpty()
    {
        Entries = new List<NewsFeedEntry>();
        Ready = true;
    }

    public void SetTimedOut()
    {
        if (!Ready)
        {
            TimedOut = true;
        }
    }
}
