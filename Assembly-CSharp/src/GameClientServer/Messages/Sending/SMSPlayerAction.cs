/*
 * Packs one or more player actions into a single byte array for the ACTION message. The layout is
 * the message id, the action count, then for each action its type as an int followed by its own
 * saved data. SMRPlayerAction reads this layout back, and ActionStr keeps the type names as text.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSPlayerAction : ServerMessageSend
{
	ByteSerializer _serializer;
	public string ActionStr;

    public SMSPlayerAction( PlayerAction action, int actionMsgID )
    {
        _serializer = new ByteSerializer();
        _serializer.SaveVersion = SaveVersion.ReduceGameBinary;
        _serializer.Add( actionMsgID );
        // A count of one gives the single action the same layout as a list, so both are read the
        // same way.
        _serializer.Add( 1 );
        _serializer.Add( (int)action.ActionType );
        ActionStr = action.ActionType.ToString();
        action.Save( _serializer );
    }

    public SMSPlayerAction( List<PlayerAction> actions, int actionMsgID )
    {
        _serializer = new ByteSerializer();
        _serializer.SaveVersion = SaveVersion.ReduceGameBinary;
        _serializer.Add( actionMsgID);
		_serializer.Add( actions.Count );
        ActionStr = string.Empty;
		foreach ( var action in actions )
		{
            _serializer.Add( (int)action.ActionType );
            // Each name is followed by a space, so the text ends with one.
            ActionStr += action.ActionType.ToString() + " ";
            action.Save( _serializer );
		}
	}
    
    public string type { get { return "ACTION"; } }

    public bool copyToMessage(Message msg)
    {
        // Bytes are produced when the message is built, so later changes to an action do not
        // affect what was serialized.
        msg.Add(_serializer.GetBytes(false));
        return true;
    }
}
