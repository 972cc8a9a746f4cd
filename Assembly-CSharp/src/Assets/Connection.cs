/*
 * Presents one API over two transports, a PlayerIO client connection or a standalone local
 * connection, depending on which constructor was used. Each operation checks whether the PlayerIO
 * field is null and, if so, forwards to the local connection. Handlers registered with
 * addToRemovableList set are also recorded, so ClearOnMessageHandlers can later unsubscribe them
 * as a group. Saving either forwards to the local connection or serializes the running game's
 * config and state into a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static LanleVo.Simulation.Config;
using PlayerIOClient;

public class Connection
{
    /// <summary>
    /// Each constructor sets exactly one of these two fields, and the null check on this field
    /// picks the transport in every member below.
    /// </summary>
    private readonly PlayerIOClient.Connection _playerIOConnection;
    private readonly ConnectionStandalone _localConnection;

    /// <summary>
    /// Only handlers added with addToRemovableList true are recorded here; handlers added with
    /// false stay subscribed after ClearOnMessageHandlers.
    /// </summary>
    private readonly List<MessageReceivedEventHandler> _currOnMessageHandlers = new List<MessageReceivedEventHandler>();
    private readonly List<DisconnectEventHandler> _currOnDisconnectHandlers = new List<DisconnectEventHandler>();
    
    public Connection(PlayerIOClient.Connection playerIOConnection)
    {
        _playerIOConnection = playerIOConnection;
    }

    public Connection(ConnectionStandalone localConnection)
    {
        _localConnection = localConnection;
    }

    /// <summary>
    /// Reports the state of whichever transport is active.
    /// </summary>
    public bool Connected => _playerIOConnection == null ? _localConnection.Connected : _playerIOConnection.Connected;

    public void AddOnDisconnect(DisconnectEventHandler disconnectHandler, bool addToRemovableList)
    {
        if (_playerIOConnection == null)
        {
            _localConnection.AddOnDisconnect(disconnectHandler);
        }
        else
        {
            _playerIOConnection.AddOnDisconnect(disconnectHandler);
        }
        
        if (addToRemovableList)
        {
            _currOnDisconnectHandlers.Add(disconnectHandler);
        }
    }

    public void AddOnMessage(MessageReceivedEventHandler onMessageHandler, bool addToRemovableList)
    {
        if (_playerIOConnection == null)
        {
            _localConnection.AddOnMessage(onMessageHandler);
        }
        else
        {
            _playerIOConnection.AddOnMessage(onMessageHandler);
        }
        
        if (addToRemovableList)
        {
            _currOnMessageHandlers.Add(onMessageHandler);
        }
    }

    /// <summary>
    /// Unsubscribes both the recorded message handlers and the recorded disconnect handlers from
    /// the active transport, and does not empty the recorded lists.
    /// </summary>
    public void ClearOnMessageHandlers()
    {
        if (_playerIOConnection == null)
        {
            foreach (MessageReceivedEventHandler messageHandler in _currOnMessageHandlers)
            {
                _localConnection.OnMessage -= messageHandler;
            }

            foreach (DisconnectEventHandler disconnectHandler in _currOnDisconnectHandlers)
            {
                _localConnection.OnDisconnect -= disconnectHandler;
            }
        }
        else
        {
            foreach (MessageReceivedEventHandler messageHandler in _currOnMessageHandlers)
            {
                _playerIOConnection.OnMessage -= messageHandler;
            }

            foreach (DisconnectEventHandler disconnectHandler in _currOnDisconnectHandlers)
            {
                _playerIOConnection.OnDisconnect -= disconnectHandler;
            }
        }
    }
    
    public void Disconnect()
    {
        if (_playerIOConnection == null)
        {
            _localConnection.Disconnect();
        }
        else
        {
            _playerIOConnection.Disconnect();
        }
    }

    public void Send(Message message)
    {
        if (_playerIOConnection == null)
        {
            _localConnection.Send(message);
        }
        else
        {
            _playerIOConnection.Send(message);
        }
    }

    string FilePath(bool useTime)
    {
        // With useTime the file name is SaveGame_ followed by the local time as
        // year-month-day-hour-minute-second; without it the name is plain SaveGame.sav, both under
        // Saves.
        var timeString = useTime ? "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") : string.Empty;
        return Path.Combine("Saves", "SaveGame" + timeString + ".sav");
    }

    public void SaveForStandaloneNew()
    {
        var saveSerializer = new ByteSerializer();

        // The value 209 is written first, then config, then game state, so anything reading this
        // file has to consume them in that order.
        saveSerializer.Add(209);
        //conf first
        Globals.GameInstance.Game.Config.Save(saveSerializer, SaveType.Full);
        Globals.GameInstance.Game.Save(saveSerializer, SaveType.Full);
        
        // Creates Saves if it is missing so File.Open does not throw, and FileMode.Create
        // overwrites any earlier SaveGame.sav.
        Directory.CreateDirectory("Saves");
        using (FileStream stream = File.Open("Saves/SaveGame.sav", FileMode.Create)) {
            stream.Write(saveSerializer.GetBytes(false), 0, saveSerializer.GetBytes(false).Length);
        }
    }
    
    /// <summary>
    /// On the PlayerIO path the name argument is not used, and the fixed path Saves/SaveGame.sav is
    /// written instead.
    /// </summary>
    public void SaveForStandalone(string name)
    {
        if (_playerIOConnection == null)
        {
            _localConnection.SaveForStandalone(name);
        }
        else
        {
            SaveForStandaloneNew();
        }
    }
}
