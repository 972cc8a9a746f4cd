/*
 * Names the string message types exchanged with the server and declares the contracts around them.
 * Outgoing messages give their type and copy their fields into a PlayerIO Message. Incoming ones
 * process a Message against a GameInstance. ServerMessageDaemon gathers sending, player-action
 * buffering, player lookup, disconnection and logging.
 */
using System;
using PlayerIOClient;
using LanleVo.Simulation;
using System.Collections.Generic;

public static class ServerMessageTypes
{
    public const string ADDPLAYER = "ADDPLAYER";
    public const string REQUESTGAMEINIT = "REQUESTGAMEINIT";
    public const string GAMEINIT = "GAMEINIT";
    public const string GAMEINITFAILED = "GAMEINITFAILED";
    public const string OBSERVERURLUPDATE = "OBSERVERURLUPDATE";
    /// <summary>
    /// The name and value differ here. Code sees the string ACTION, and ACTIONREFUSED for the next
    /// constant, so matching on the constant's name text would fail.
    /// </summary>
    public const string PLAYERACTION = "ACTION";
    public const string PLAYERACTIONREFUSED = "ACTIONREFUSED";
    public const string ADDPLAYERRESULT = "ADDPLAYERRESULT";
    public const string VERSIONMISMATCH = "VERSIONMISMATCH";
    public const string JOINFAILED = "JOINFAILED";
    public const string PLAYERLOADED = "PLAYERLOADED";
    public const string BOSSDEFEATED = "BOSSDEFEATED";
    public const string RECIPEUPGRADE = "RECIPEUPGRADE";
}

public interface ServerMessageSend
{
    string type { get; }

    bool copyToMessage(Message msg);
}


public interface ServerMessageReceive
{
    void process(Message msg, GameInstance gameInstance);
}


public interface ServerMessageDaemon
{
	void SendServerMessage(ServerMessageSend msg, string playerID);
	void SendServerMessageToAll(ServerMessageSend msg);
	void ReloadPlayerDescription(string playerId, Action completed);

	void SendPlayerAction(PlayerAction action);

    void StartPlayerActionBuffering();
    void StopPlayerActionBuffering();

	MapDescMode MapDescMode { get; }
	bool IsObserver { get; }
	bool GameHasClosed { get; }

    System.Random Random { get; }

    void UpdateOnlineStatusForPlayers();

    /// <summary>
    /// Answers through the callback, which receives a bool and an int, instead of through a return
    /// value.
    /// </summary>
    void CheckForInvite(string playerID, Action<bool, int> completed);

    bool IsPrinceOfPlayer(string princeID, string playerID);

    void DisconnectPlayer(string playerId, string reason);

    void ProcessGameMods();

    void LogMessageToServer(string error);
    void LogMessageToServer(string error, Exception exception);
    void LogMessageToServer(string error, Exception exception, Dictionary<string, string> extraData);

    void ZeroOutPrinceLevel(Player player);
}
