// Stands in for the Kontagent analytics SDK (KontagentApi): it logs what it is asked to track and sends nothing.
using UnityEngine;

public class KontagentApi
{
	public class CustomEventParams
	{
		public string subtype1;
		public string subtype2;
		public string subtype3;
		public int value;
	}

	public class InviteSentParams
	{
		public string subtype1;
		public string subtype2;
	}

	public class PageRequestParams
	{
		public string pageAddress;
	}

	private static readonly KontagentApi s_instance = new KontagentApi();

	private string _gameId;

	public static KontagentApi Instance
	{
		get { return s_instance; }
	}

	public void SetGameID(string gameId)
	{
		_gameId = gameId;
	}

	public void PulseKeepAlive()
	{
		Debug.Log("Kontagent: keep-alive pulse");
	}

	public void TrackCustomEvent(string eventName, CustomEventParams parms, string userId = null)
	{
		Debug.Log(string.Format("Kontagent: event {0} [{1}/{2}/{3}] value {4} user {5} game {6}", eventName,
			parms.subtype1, parms.subtype2, parms.subtype3, parms.value, userId, _gameId));
	}

	public void TrackInviteSent(string trackingTag, InviteSentParams parms)
	{
		Debug.Log(string.Format("Kontagent: invite sent {0} [{1}/{2}] game {3}", trackingTag, parms.subtype1, parms.subtype2, _gameId));
	}

	public void TrackPageRequest(PageRequestParams parms)
	{
		Debug.Log("Kontagent: page request " + parms.pageAddress);
	}
}
