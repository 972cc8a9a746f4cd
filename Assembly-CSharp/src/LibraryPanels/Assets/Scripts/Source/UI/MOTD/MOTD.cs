/*
 * Builds a message-of-the-day text at Start from an XML asset. Each ROOT/ENTRY that has both DATE
 * and DESC adds its DESC lines beginning "MOTD:", grouped under a short-date heading. FixedUpdate
 * waits until a body exists and the connection manager reports connected, then sets _popupCalled
 * once so later frames return early.
 */
using UnityEngine;
using System;
using System.Xml;
using JetBrains.Annotations;

public class MOTD : MonoBehaviour
{
    [UsedImplicitly]
    private void Start()
    {
        LoadFromXMLString(MOTDFile.text);
    }
	
	[UsedImplicitly]
	private void FixedUpdate()
	{
		if (_popupCalled)
		{
			return;
		}
		if (_body == null)
		{
			return;
		}
		if (!Globals.ConnectionMgr.IsConnected())
		{
			return;
		}

		_popupCalled = true;
	}
	
    /// <summary>
    /// Entries are read in document order, and a date heading is written only when the short date
    /// differs from the previous one. For example, two same-day entries with one MOTD line each
    /// give a blank line, the date, then two "* " bullets. DateTime.Parse throws on an unparsable
    /// DATE.
    /// </summary>
    private void LoadFromXMLString(string xmlString)
    {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(xmlString);
		XmlElement firstDate = doc.SelectSingleNode("ROOT/ENTRY/DATE") as XmlElement;
		
		if (firstDate != null)
		{
			XmlNodeList entries = doc.SelectNodes("ROOT/ENTRY");
			if (entries != null)
			{
                string lastTimestamp = null;
				foreach (XmlNode entry in entries)
				{
					XmlElement dateElement = entry.SelectSingleNode("DATE") as XmlElement;
					if (dateElement == null)
					{
						continue;
					}
					XmlElement descElement = entry.SelectSingleNode("DESC") as XmlElement;
					if (descElement == null)
					{
						continue;
					}

					
					string timestamp = dateElement.InnerText;
					string desc = descElement.InnerText;

                    DateTime fullTimestamp = DateTime.Parse(timestamp);
				    timestamp = fullTimestamp.ToShortDateString();

                    string[] lines = desc.Split(new []{'\n', '\r'});
					foreach (string line in lines)
					{
						if (line.StartsWith("MOTD:"))
						{
							string text = line.Substring(5);
							text = text.Trim(new []{'\n', '\r', ' '});
							if (lastTimestamp != timestamp)
							{
								// _body starts null; string concatenation treats null as empty, so
								// the text begins with this line break.
								_body += "\r\n";
								
                                timestamp = timestamp.Trim(new []{'\n', '\r', ' '});
								_body += timestamp + "\r\n";
								lastTimestamp = timestamp;
							}

							_body += "* " + text + "\r\n";
						}
					}
				}
			}
		}	
	}

	public TextAsset MOTDFile;
	private string _body = null;
	private bool _popupCalled = false;
}
