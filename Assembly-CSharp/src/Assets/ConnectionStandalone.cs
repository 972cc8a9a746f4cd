/*
 * Runs a LanleVoGameServer inside the client and bridges it to the client's message handlers. Init
 * loads the "SaveGame" save or creates a new game, builds the server with callbacks that queue
 * outgoing messages and record disconnects, and adds the local player. Update then pumps the
 * server every frame, reports Init's completion once the server is ready, delivers queued messages
 * to OnMessage and raises OnDisconnect last. Send reaches the server only between readiness and
 * disconnect, and SaveForStandalone writes the live server's save bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The game's own offline server (DebugMgr setting "Standalone"): runs the server side of the game in
/// this process and talks to the client as a room connection would (see Connection). What the server
/// sends reaches the client's handlers on the main thread, in Update.
/// </summary>
public class ConnectionStandalone : MonoBehaviour
{
    public enum StandaloneType
    {
        New,
        Save
    }

    public event MessageReceivedEventHandler OnMessage;
    public event DisconnectEventHandler OnDisconnect;

    private readonly Queue<Message> _toClient = new Queue<Message>();
    private LanleVoGameServer _server;
    private LanleVoPlayer _localPlayer;
    private Action<bool> _initCompleted;
    private string _disconnectReason;

    public bool Connected { get; private set; }

    /// <summary>
    /// The path is relative to the process's working directory, e.g. "SaveGame" becomes
    /// Saves/SaveGame.sav with the platform's separator.
    /// </summary>
    private static string SavePath(string name)
    {
        return Path.Combine("Saves", name + ".sav");
    }

    public void Init(PlayerDescription playerDesc, StandaloneType type, MapShortDesc mapShortDesc, int seed, Action<bool> completed)
    {
        Game game;
        if (type == StandaloneType.Save)
        {
            // A missing save reports failure at once, inside Init, and returns before any state is
            // touched, so an earlier server stays as it was.
            if (!File.Exists(SavePath("SaveGame")))
            {
                completed(false);
                return;
            }
            game = LanleVoGameServer.LoadGame(File.ReadAllBytes(SavePath("SaveGame")));
        }
        else
        {
            GameDescription gameDesc = new GameDescription(Guid.NewGuid().ToString(), playerDesc.PopulationSegment, mapShortDesc, seed);
            game = LanleVoGameServer.CreateGame(Globals.ConnectionMgr.LibraryConfig, gameDesc, null);
        }

        // Messages still queued from an earlier server are dropped here so they can't reach
        // handlers after the new game starts.
        _toClient.Clear();
        _localPlayer = new LanleVoPlayer { PlayerID = playerDesc.PlayerID };
        // The outgoing callback ignores the player ID and only queues the message, so handlers see
        // it in a later Update; a server-side disconnect goes through Disconnect(reason).
        _server = new LanleVoGameServer(game, MapDescMode.Live,
            (playerID, message) => _toClient.Enqueue(message),
            (playerID, reason) => Disconnect(reason));
        _server.AddPlayer(_localPlayer, playerDesc);
        // Success is never reported from Init itself: Update calls this with true once the server
        // reports IsReady.
        _initCompleted = completed;
    }

    [UsedImplicitly]
    private void Update()
    {
        if (_server != null)
        {
            _server.Process();

            if (_initCompleted != null && _server.IsReady)
            {
                // The callback is cleared before it runs so it fires only once, and Connected is
                // set first so the callback can already Send.
                Action<bool> completed = _initCompleted;
                _initCompleted = null;
                Connected = true;
                completed(true);
            }
        }

        // Drained after Process, so messages the server produced this frame are delivered in the
        // same Update, in the order they were queued.
        while (_toClient.Count > 0)
        {
            Message message = _toClient.Dequeue();
            if (OnMessage != null)
            {
                OnMessage(this, message);
            }
        }

        // Raised after the queue is drained, so handlers receive every message the server sent
        // before the disconnect event.
        if (_disconnectReason != null)
        {
            string reason = _disconnectReason;
            _disconnectReason = null;
            if (OnDisconnect != null)
            {
                OnDisconnect(this, reason);
            }
        }
    }

    public void AddOnMessage(MessageReceivedEventHandler onMessageHandler)
    {
        OnMessage += onMessageHandler;
    }

    public void AddOnDisconnect(DisconnectEventHandler disconnectHandler)
    {
        OnDisconnect += disconnectHandler;
    }

    public void Send(Message message)
    {
        // Messages sent before the server is ready or after a disconnect are dropped without
        // notice.
        if (Connected)
        {
            _server.Receive(_localPlayer, message);
        }
    }

    public void Disconnect()
    {
        Disconnect("Disconnected");
    }

    private void Disconnect(string reason)
    {
        // A second disconnect, or one before Init, does nothing, so each server raises
        // OnDisconnect at most once.
        if (_server == null)
        {
            return;
        }

        Connected = false;
        _server.Close();
        _server = null;
        _disconnectReason = reason;
    }

    public void SaveForStandalone(string name)
    {
        Directory.CreateDirectory("Saves");
        // Reads from _server directly, so a live server is needed: after Init and before
        // Disconnect.
        File.WriteAllBytes(SavePath(name), _server.Save());
    }
}
