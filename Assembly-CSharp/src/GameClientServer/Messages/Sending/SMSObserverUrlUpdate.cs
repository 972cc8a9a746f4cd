using PlayerIOClient;
using LanleVo.Simulation;

/// <summary>
/// Notifies clients about the observer url.
/// </summary>
internal class SMSObserverUrlUpdate : ServerMessageSend
{
	readonly string _url;

	public SMSObserverUrlUpdate(string url)
	{
		_url = url;
	}

	public string type { get { return "OBSERVERURLUPDATE"; } }

	public bool copyToMessage(Message message)
	{
		message.Add(_url);
		return true;
	}
}
