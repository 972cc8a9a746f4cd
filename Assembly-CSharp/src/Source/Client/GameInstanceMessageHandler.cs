/*
 * Server messages arrive on the connection callback and are queued under a lock.
 * ProcessServerMessages drains the queue, handling two message types inline and passing the rest
 * to factory-made processors, then notifies subscribers with each type. BeginConnectionHandshake
 * first sends each message to a caller callback and hooks disconnects. StartGameInstanceProcessing
 * then swaps all message handlers for the queuing one. PauseGameMessages stops draining and leaves
 * the rest queued.
 */
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// This class's main job is to process messages from the server in-sync with the rest of game processing. We require that all server messages get
/// processed on the same frame as game state processing between the two.
/// </summary>
public class GameInstanceMessageHandler
{
    public delegate void ServerMessageProcessedHandler(string type);

    /// <summary>
    /// Private event reached only through the Add and Remove delegate methods.
    /// </summary>
    private event ServerMessageProcessedHandler ServerMessageProcessed;

    private Connection _connection;
    private readonly Queue<Message> _serverMessages = new Queue<Message>();
    /// <summary>
    /// The queue is touched by both the connection callback and ProcessServerMessages, so every
    /// access takes this lock.
    /// </summary>
    private readonly object _messageLock = new object();

    private DisconnectEventHandler _disconnectEventHandler;

    public GameInstanceMessageHandler(Connection connection)
    {
        _connection = connection;
    }

    public bool PauseGameMessages { get; set; }

    /// <summary>
    /// Only drops the reference; both setup methods assert a connection afterward.
    /// </summary>
    public void KillConnection()
    {
        _connection = null;
    }

    public void SetDisconnectHandler(DisconnectEventHandler handler)
    {
        _disconnectEventHandler = handler;
    }

    private void OnDisconnect(object sender, string message)
    {
        // The handler is read at call time, so it can be set after the disconnect hook is
        // installed.
        if (_disconnectEventHandler != null)
        {
            _disconnectEventHandler.Invoke(sender, message);
        }
    }

    public void BeginConnectionHandshake(System.Action<Message> onMessage)
    {
        Assert.Test(_connection != null, "_connection != null");

        _connection.AddOnDisconnect(OnDisconnect, false);
        _connection.AddOnMessage((o, msg) => { onMessage(msg); }, true);
    }

    public void StartGameInstanceProcessing()
    {
        Assert.Test(_connection != null, "_connection != null");

        // Handshake handlers are cleared first, so later messages reach only the queue.
        _connection.ClearOnMessageHandlers();
        _connection.AddOnMessage(OnServerMessage, true);
    }

    public void AddServerMessageProcessedDelegate(ServerMessageProcessedHandler serverMessageProcessedDelegate)
    {
        ServerMessageProcessed += serverMessageProcessedDelegate;
    }

    public void RemoveServerMessageProcessedDelegate(ServerMessageProcessedHandler serverMessageProcessedDelegate)
    {
        ServerMessageProcessed -= serverMessageProcessedDelegate;
    }

    private void OnServerMessage(object sender, Message msg)
    {
        Log.LogInfo(LogCategory.ServerMessaging, "Server Message Received: {0}", msg.Type);
        lock (_messageLock)
        {
            _serverMessages.Enqueue(msg);
        }
    }

    public void ProcessServerMessages(GameInstance gameInstance)
    {
        if (PauseGameMessages)
        {
            return;
        }
        int serverMessageCount = 0;
        try
        {
            while (true)
            {
                Message msg;
                // The lock is held only to dequeue; processing runs outside it so the connection
                // callback is not blocked.
                lock (_messageLock)
                {
                    if (_serverMessages.Count == 0)
                    {
                        break;
                    }
                    msg = _serverMessages.Dequeue();
                }

                // A mentor ping is answered by sending this game's ID as join data to the
                // requesting peer.
                if (msg.Type == "MentorPingReq")
                {
                    serverMessageCount++;
                    // Do the handling here.
                    string peerPlayFabId = msg.GetString(0);

                    Dictionary<string, string> extraJoinData = new Dictionary<string, string>();
                    extraJoinData["MentorReq"] = gameInstance.Game.GameDescription.GameID;

                    Globals.ConnectionMgr.SendMessageToRoomViaJoinData(peerPlayFabId, extraJoinData);
                }
                else if (msg.Type == "GoldenGoodGiven")
                {
                    serverMessageCount++;
                    if (Globals.ConnectionMgr != null)
                        Globals.ConnectionMgr.RequestGoldenGoodTableUpdate();
                }
                else
                {
                    // Types without a processor are skipped without counting or notifying.
                    ServerMessageReceive processor = ServerMsgReceiveFactory.CreateServerMessage(msg);
                    if (processor == null) 
                        continue;

                    serverMessageCount++;
                    processor.process(msg, gameInstance);

                    if (ServerMessageProcessed != null)
                        ServerMessageProcessed(msg.Type);

                    // Checked after each message, so a processor that sets the pause stops the
                    // loop and leaves later messages queued.
                    if (PauseGameMessages)
                        break;
                }
            }
        }
        catch (System.Exception e)
        {
            // An exception ends this drain; the failing message is already dequeued, while later
            // ones stay queued. The failure is reported with its stack trace.
            Assert.Test(false, "SMR Exception: " + e.Message, false, (details, dumpList) =>
            {
                details["stack"] = e.StackTrace;
            });
        }
    }
}
