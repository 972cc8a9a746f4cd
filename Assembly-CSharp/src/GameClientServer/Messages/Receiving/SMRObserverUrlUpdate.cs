/*
 * Copies the observer URL from slot 0 into the current game's description.
 */
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRObserverUrlUpdate : ServerMessageReceive
{
	public SMRObserverUrlUpdate() { }
	private string _url;

	public void process(Message msg, GameInstance gameInstance)
	{
		_url = msg.GetString(0);
		gameInstance.Game.GameDescription.ObserverUrl = _url;
	}
}
