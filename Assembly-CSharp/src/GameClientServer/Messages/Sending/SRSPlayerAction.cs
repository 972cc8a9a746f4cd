/*
 * Packs a list of player actions for the ACTION request in the same layout SMSPlayerAction uses,
 * but without a message id in front.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using LanleVo.Simulation;

internal class SRSPlayerAction : ServerRequestSend
{
    ByteSerializer _serializer;

	public SRSPlayerAction(List<PlayerAction> actions)
    {
        _serializer = new ByteSerializer();
        _serializer.SaveVersion = SaveVersion.ReduceGameBinary;
		// An empty list still sends a count of 0 and no action data.
		_serializer.Add(actions.Count);
		foreach (var action in actions)
		{
			_serializer.Add((int)action.ActionType);
			action.Save(_serializer);
		}
	}
    public string type { get { return "ACTION"; } }

    public bool copyToMessage(Message msg)
    {
        msg.Add(_serializer.GetBytes(false));
        return true;
    }
}
