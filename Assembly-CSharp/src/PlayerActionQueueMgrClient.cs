/*
 * Client-side player action queue. Local actions pass several gates and may be applied at once.
 * They are then either batched for sending or held as a single pending action until flushed.
 * Actions that were applied locally and are relayed by the server stay in _playerActions, in
 * order, until the server echoes or refuses them. A refusal undoes every local action newest
 * first, drops the refused one, resyncs gold and redoes the rest. Process must be called regularly
 * to flush the batch and to run the inactivity checks, which raise an analytics event, then a
 * prompt, then a disconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using LanleVo.Simulation;
using UnityEngine;

// This is the known pending commands queue
// If server responds with a Deny then the command is removed from the queue

public class PlayerActionQueueMgrClient : PlayerActionQueueMgr
{
    private const float Playeractiontimeout = 20f; // if you don't hear back from the server after a certain amount of wear and tear, your action will fail.
    /// <summary>
    /// Example with the last local action at 100 s: the idle event can fire after 700 s, the prompt
    /// after 1000 s, and the disconnect after 1060 s if the prompt is still open.
    /// </summary>
    private const float WarnAfterInactive = 900f; // 15 minutes
    private const float BootAfterInactive = 960f; // inactivity warning for 1 minute, then disconnect

    private const float EventAfterInactive = 600f; // 10 minutes. Antalytics wants an event when they're idle for 10 minutes.

    /// <summary>
    /// Batching windows: a batch is sent once it has gone unchanged for 0.1 s, or 0.75 s after
    /// Process first saw it, whichever comes first.
    /// </summary>
    private const float PlayerActionSendDelayBetweenActions = .1f;
    private const float MaxPlayerActionMaxSendDelay = .75f;

    private readonly GameInstance _gameInstance;
    /// <summary>
    /// Actions applied locally that await the server's echo or refusal, oldest first; the head is
    /// the one the server is expected to answer next.
    /// </summary>
    private readonly Queue<PlayerActionEntry> _playerActions = new Queue<PlayerActionEntry>();
    /// <summary>
    /// Highest action ID confirmed by the server; it starts below any ID the counter hands out.
    /// </summary>
    private int _lastActionID = -1;

    private int _nextActionID;
    private readonly List<PlayerAction> _playerActionSendQueue = new List<PlayerAction>();
    /// <summary>
    /// Zero means no batch timing has started; Process arms it when it first sees a non-empty send
    /// queue.
    /// </summary>
    private float _playerActionFirstAddTime; // delay to grab bunch of action to send from multiple button pressers
    private float _playerActionLastAddTime; 
    private bool _allowLocalPlayerActions = true;
    /// <summary>
    /// Zero means no local action has been added yet, which keeps the inactivity checks off.
    /// </summary>
    private float _lastLocalPlayerActionAdded;
    private MessageBox _inactivityWarning;
    private bool _inactiveEventSent;

    private int _playerActionLastCount;
    /// <summary>
    /// True between UndoLocalActions(false) and RedoLocalActions, while the game state lacks the
    /// local actions.
    /// </summary>
    private bool _undoneLocalActions;

    private Func<GameInstance, PlayerAction, bool> _playerActionAddedOverride;

    private Func<GameInstance, PlayerAction, bool> _playerActionFilter;

    public PlayerActionQueueMgrClient(GameInstance gameInstance)
    {
        _gameInstance = gameInstance;
    }

    public override PlayerAction PendingPlayerAction { get; protected set; }

    public override void SetPlayerActionAddedOverride(Func<GameInstance, PlayerAction, bool> func)
    {
        _playerActionAddedOverride = func;
    }

    public override void ClearPlayerActionAddedOverride()
    {
        _playerActionAddedOverride = null;
    }

    /// <summary>
    /// The assertion means a filter must be cleared before another one is set.
    /// </summary>
    public override void SetPlayerActionFilter(Func<GameInstance, PlayerAction, bool> filter)
    {
        Assert.Test(_playerActionFilter == null);
        _playerActionFilter = filter;
    }

    public override void ClearPlayerActionFilter()
    {
        _playerActionFilter = null;
    }

    public override void SetAllowPlayerActions(bool onoff)
    {
        _allowLocalPlayerActions = onoff;
    }

    /// <summary>
    /// Example: Process first sees an action at 10.00 s and arms the timer. A second action seen at
    /// 10.05 s moves the last-change time. If nothing more arrives by 10.15 s, the two are sent
    /// together. Actions still arriving every 0.05 s would be sent at 10.75 s. Tutorials and
    /// forceFlush send at once.
    /// </summary>
    public override void Process(bool forceFlush)
    {
        CheckForInactivity();

        if (_playerActionSendQueue.Count > 0)
        {
            var shouldFlushCommands = false;
            if (_gameInstance.IsTutorial || forceFlush)
            {
                shouldFlushCommands = true;
            }
            else if (_playerActionFirstAddTime > 0f)
            {
                if (Time.time >= _playerActionFirstAddTime + MaxPlayerActionMaxSendDelay)
                {
                    shouldFlushCommands = true;
                }
                else if (_playerActionLastCount != _playerActionSendQueue.Count)
                {
                    _playerActionLastAddTime = Time.time;
                    _playerActionLastCount = _playerActionSendQueue.Count;
                }
                else if (Time.time >= _playerActionLastAddTime + PlayerActionSendDelayBetweenActions)
                {
                    shouldFlushCommands = true;
                }
            }
            else
            {
                _playerActionFirstAddTime = Time.time;
                _playerActionLastAddTime = _playerActionFirstAddTime;
                _playerActionLastCount = _playerActionSendQueue.Count;
            }

            // Timing state is reset so the next batch starts a fresh window.
            if (shouldFlushCommands)
            {
                _playerActionFirstAddTime = 0f;
                _playerActionLastAddTime = 0f;
                _playerActionLastCount = 0;
                _gameInstance.SendServerRequest(new SRSPlayerAction(_playerActionSendQueue));
                _playerActionSendQueue.Clear();
            }
        }
    }

    public override string GetDebugString()
    {
        var localStr = string.Empty;
        if (_playerActions.Count == 0)
        {
            localStr = "<empty>\n";
        }
        else
        {
            foreach (PlayerActionEntry t in _playerActions)
            {
                localStr += string.Format("{0} Pending: {1} Type: {2}\n", t.PlayerAction.ActionID, t.Pending, t.PlayerAction.ActionType);
            }
        }

        return localStr;
    }

    /// <summary>
    /// Gate order: blocked actions (tutorial commands excepted), any open pending action, actions
    /// the game rejects and actions the filter rejects are all dropped silently, before an ID is
    /// assigned.
    /// </summary>
    public override void AddLocalPlayerAction(PlayerAction action)
    {
        if (!_allowLocalPlayerActions && !(action is PlayerActionTutorialCommand))
        {
            return;
        }

        if (PendingPlayerAction != null)
        {
            return;
        }

        if (!action.CanDoAction(_gameInstance.Game))
        {
            return;
        }

        if (_playerActionFilter != null && !_playerActionFilter(_gameInstance, action))
        {
            return;
        }

        action.SendAnalyticEvents(_gameInstance.Game);
        // IDs come from one rising counter, so confirmations arrive with rising IDs;
        // AddPlayerActionFromServer asserts this.
        action.ActionID = _nextActionID++;
        action.TimeStamp = Time.time;
        _lastLocalPlayerActionAdded = action.TimeStamp;

        // tutorials do their own filtering
        if (_gameInstance.Game.IsTutorial)
        {
            // An override that returns true consumes the action after its ID and timestamp were
            // set, so it is neither applied nor sent.
            if (_playerActionAddedOverride != null)
            {
                if (_playerActionAddedOverride(_gameInstance, action))
                {
                    return;
                }
            }
        }


        // check flags to see if we should do action right now
        if ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ImmediateClientProcess) == PlayerActionProcessingFlag.ImmediateClientProcess)
        {
            // An action applied during a rollback would be undone and redone out of order, hence
            // the assertion.
            Assert.Test(!_undoneLocalActions, "Can't add action " + action.ActionType + " while rolling back other actions.", false);
            action.DoAction(_gameInstance.Game, false);

            // do we need to send it to the server
            if ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ServerRelayToClients) == PlayerActionProcessingFlag.ServerRelayToClients)
            {
                // A pending action is kept out of both the queue and the send batch until
                // FlushPendingAction or CancelPendingAction.
                if ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.SetToPending) == PlayerActionProcessingFlag.SetToPending)
                {
                    SetPendingAction(action);
                }
                else
                {
                    _playerActions.Enqueue(new PlayerActionEntry(action, true));
                }
            }
        }

        // Actions not applied here are still sent, and they are applied later when the server
        // relays them back through AddPlayerActionFromServer.
        if ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.SetToPending) != PlayerActionProcessingFlag.SetToPending)
        {
            _playerActionSendQueue.Add(action);
        }
    }

    /// <summary>
    /// Handles server-relayed actions: an immediate-process action from the local player confirms
    /// the head of _playerActions, and every other action is applied now.
    /// </summary>
    public override void AddPlayerActionFromServer(PlayerAction action)
    {
        Assert.Test(action != null, "action != null");
        Assert.Test(action.IsServerAuthorized, "action.IsServerAuthorized");
        Assert.Test(_gameInstance != null, "_gameInstance != null");
        Assert.Test(_gameInstance.Game != null, "_gameInstance.Game != null");
        Assert.Test(_gameInstance.GameProcessing != null, "_gameInstance.GameProcessing != null");

        if (_gameInstance.GameProcessing.ScoreUpdater != null) //score updater may be null if joining a dying game
        {
            _gameInstance.GameProcessing.ScoreUpdater.AddPlayerAction(action);
            // moving this so the collect action is processed after we encounter the POIs, otherwise achievements will be off
        }

        var doAction = ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ImmediateClientProcess) == PlayerActionProcessingFlag.ImmediateClientProcess);
        // With no local player, every action counts as remote.
        var isLocalPlayerAction = (_gameInstance.LocalPlayer != null && action.PlayerIndex == _gameInstance.LocalPlayer.PlayerIndex);

        if (doAction && isLocalPlayerAction)
        {
            //this is an action I already made locally and it's time to verify
            Assert.Test(_lastActionID < action.ActionID, "ActionID Failure", false, delegate(Dictionary<string, string> details, List<string> dumpList)
                                                                                    {
                                                                                        details["lastID"] = _lastActionID.ToString();
                                                                                        details["actionID"] = action.ActionID.ToString();
                                                                                    }
                );
            _lastActionID = action.ActionID;

            Assert.Test(_playerActions != null, "_playerActions != null");
            Assert.Test(_playerActions.Count > 0, "_playerActions.Count > 0 action " + action.ActionType);
            // The confirmed action must be the queue head; the assertions check its ID, its owner,
            // its pending state and that an earlier refusal did not invalidate it.
            var playerActionEntry = _playerActions.Dequeue();

            Assert.Test(playerActionEntry.PlayerAction != null, "playerActionEntry.PlayerAction != null");
            Assert.Test(playerActionEntry.Pending, "playerActionEntry.Pending");
            Assert.Test(playerActionEntry.PlayerAction.ActionID == action.ActionID, "playerActionEntry.PlayerAction.ActionID == action.ActionID");
            Assert.Test(playerActionEntry.PlayerAction.PlayerIndex == _gameInstance.LocalPlayer.PlayerIndex,
                        "playerActionEntry.PlayerAction.PlayerIndex == _gameInstance.LocalPlayer.PlayerIndex");
            Assert.Test(!playerActionEntry.InvalidFromPreviousRefusal, "!playerActionEntry.InvalidFromPreviousRefusal");

            // The server copy corrects the local one, and any currency set overwrites the player's
            // server gold.
            playerActionEntry.PlayerAction.FixupUsingServerAction(_gameInstance.Game, action);
            playerActionEntry.PlayerAction.ProcessApprovedByServer();

            if (playerActionEntry.PlayerAction.CurrencySet != null)
            {
                var player = _gameInstance.Game.GetPlayerByIndex(playerActionEntry.PlayerAction.PlayerIndex);
                player.GoldFromServer = playerActionEntry.PlayerAction.CurrencySet.GetGold();
            }


            // make sure players gold is setup correctly

            while (_playerActions.Count > 0) // remove all non-pending actions that succeed it
            {
                // Leading entries not marked pending need no confirmation of their own and leave
                // along with the confirmed one.
                var localTypePlayerActionEntry = _playerActions.Peek();
                if (localTypePlayerActionEntry.Pending)
                {
                    break;
                }
                _playerActions.Dequeue();
            }
        }
        else
        {
            //this is not a local player entering this action so always do it
            action.DoAction(_gameInstance.Game, false);
        }
    }

    /// <summary>
    /// Rolls back in reverse: the pending action first, then queued actions from newest to oldest.
    /// It skips those RedoLocalActions marked invalid, since they were never re-applied. With
    /// clearActions the queue is emptied and no redo is expected; otherwise RedoLocalActions must
    /// follow.
    /// </summary>
    public override void UndoLocalActions(bool clearActions = false)
    {
        Assert.Test(!_undoneLocalActions, "!_undoneLocalActions");
        if (PendingPlayerAction != null)
        {
            PendingPlayerAction.UndoAction(_gameInstance.Game);
        }

        foreach (PlayerActionEntry t in _playerActions.Reverse())
        {
            if (t.InvalidFromPreviousRefusal) //ignore actions that failed, keep the gold
            {
                continue;
            }

            t.PlayerAction.UndoAction(_gameInstance.Game);
        }

        if (clearActions)
        {
            _playerActions.Clear();
        }
        else
        {
            _undoneLocalActions = true;
        }
    }

    /// <summary>
    /// Re-applies actions from oldest to newest against the corrected state. An action that can no
    /// longer be done is flagged invalid so the next rollback skips it. A pending action that no
    /// longer fits is dropped.
    /// </summary>
    public override void RedoLocalActions()
    {
        Assert.Test(_undoneLocalActions, "_undoneLocalActions");
        foreach (var t in _playerActions)
        {
            if (t.PlayerAction.CanDoAction(_gameInstance.Game))
            {
                t.PlayerAction.DoAction(_gameInstance.Game, true);
                t.SetInvalidFromPreviousRefusal(false);
            }
            else
            {
                t.SetInvalidFromPreviousRefusal(true);
            }
        }

        if (PendingPlayerAction != null)
        {
            if (PendingPlayerAction.CanDoAction(_gameInstance.Game))
            {
                PendingPlayerAction.DoAction(_gameInstance.Game, true);
            }
            else
            {
                ClearPendingAction();
            }
        }

        _undoneLocalActions = false;
    }



    /// <summary>
    /// This information is received from the server
    /// </summary>
    public override void AddPlayerActionRefused(int playerIndex, int actionID, string reason, int resetGold)
    {
        // Example: the queue holds IDs 5 and 6 and the server refuses 5. Then 6 and 5 are undone,
        // 5 is dropped, gold is resynced when resetGold is 0 or more, and 6 is redone if it can
        // still be done. The refused action must be the queue head.
        Log.LogInfo(LogCategory.Game, "PlayerAction Refused: {0}", reason);
        Assert.Test(playerIndex == _gameInstance.LocalPlayer.PlayerIndex, "playerIndex == _gameInstance.LocalPlayer.PlayerIndex");
        Assert.Test(_playerActions.Count > 0, "_playerActions.Count > 0");
        var playerActionEntry = _playerActions.Peek();
        Assert.Test(playerActionEntry.Pending, "playerActionEntry.Pending");
        Assert.Test(playerActionEntry.PlayerAction.ActionID == actionID, "playerActionEntry.PlayerAction.ActionID == actionID");
        Assert.Test(playerActionEntry.PlayerAction.PlayerIndex == _gameInstance.LocalPlayer.PlayerIndex,
                    "playerActionEntry.PlayerAction.PlayerIndex == _gameInstance.LocalPlayer.PlayerIndex");

        UndoLocalActions(false);

        _playerActions.Dequeue();
        if (resetGold >= 0)
        {
            var player = _gameInstance.Game.GetPlayerByIndex(playerIndex);
            player.CurrencySetPlayer.Sync(resetGold);
        }

        RedoLocalActions();
    }

    /// <summary>
    /// The action gets a new ID from the counter here, replacing the one set in
    /// AddLocalPlayerAction, and it is sent alone at once rather than batched.
    /// </summary>
    public override void FlushPendingAction()
    {
        if (PendingPlayerAction == null)
        {
            return;
        }

        // figure out what changes this makes to the world
        PendingPlayerAction.ActionID = _nextActionID++;
        PendingPlayerAction.TimeStamp = Time.time;

        if ((PendingPlayerAction.PlayerActionProcessingFlags & PlayerActionProcessingFlag.ServerRelayToClients) == PlayerActionProcessingFlag.ServerRelayToClients)
        {
            _playerActions.Enqueue(new PlayerActionEntry(PendingPlayerAction, true));
        }

        _gameInstance.SendServerRequest(new SRSPlayerAction(new List<PlayerAction> {PendingPlayerAction}));
        ClearPendingAction();
    }

    /// <summary>
    /// Camera input is unlocked whenever the action has a world object.
    /// </summary>
    private void ClearPendingAction()
    {
        Assert.Test(PendingPlayerAction != null);

        if (PendingPlayerAction.WorldObject != null) {
            _gameInstance.CameraController.UnlockCameraInput();
        }
        PendingPlayerAction = null;
    }

    public override void CancelPendingAction()
    {
        Assert.Test(PendingPlayerAction != null);
        PendingPlayerAction.UndoAction(_gameInstance.Game);
        ClearPendingAction();
    }

    private void SetPendingAction(PlayerAction action)
    {
        Assert.Test(PendingPlayerAction == null);
        PendingPlayerAction = action;

        // lock camera
        var terrain = action.WorldObject as TerrainObject;
        // Only terrain with a location locks the camera.
        if (terrain != null && terrain.Loc != null)
        {
            _gameInstance.CameraController.FocusOnWorldLoc(terrain.Loc, true);
            _gameInstance.CameraController.LockCameraInput();
        }
    }

    /// <summary>
    /// Idle time is measured from the last accepted local action, and the checks are off while
    /// actions are disallowed.
    /// </summary>
    internal void CheckForInactivity()
    {
        if (!_allowLocalPlayerActions)
        {
            return;
        }

        if (_lastLocalPlayerActionAdded == 0)
        {
            return;
        }

        // The event fires once per idle stretch, and only while the hint manager shows a goal;
        // activity within 600 s re-arms it.
        if (!_inactiveEventSent && Time.time - _lastLocalPlayerActionAdded > EventAfterInactive)
        {
            // Send an analytics event after 10 minutes of inactivity.
            _inactiveEventSent = true;
            if (Globals.GameInstance != null && Globals.GameInstance.HintMgr != null && Globals.GameInstance.HintMgr.IsActive && Globals.GameInstance.HintMgr.CurrentGoal != null)
            {
                KontagentApi.Instance.TrackCustomEvent(Globals.GameInstance.HintMgr.CurrentGoal.Key, new KontagentApi.CustomEventParams
                {
                    subtype1 = "goal",
                    subtype2 = "idle",
                    subtype3 = Globals.GameInstance.Game.GameDescription.MapShortDesc.Key
                }, String.Empty);
            }
        }
        else if (Time.time - _lastLocalPlayerActionAdded < EventAfterInactive)
        {
            _inactiveEventSent = false;
        }

        // The prompt's button resets the idle timer, clears the prompt and reconnects if the
        // connection has dropped.
        if (_inactivityWarning == null && Time.time - _lastLocalPlayerActionAdded > WarnAfterInactive)
        {
            _inactivityWarning =
                PopupManager.ShowMessageBox("are you still playing?", "It has been a while since you interacted with the game. Would you like to keep playing?", () =>
                                                                                                                                                                     {
                                                                                                                                                                         _lastLocalPlayerActionAdded = Time.time;
                                                                                                                                                                         _inactivityWarning = null;
                                                                                                                                                                         if (!Globals.ConnectionMgr.IsStillConnected())
                                                                                                                                                                         {
                                                                                                                                                                             Globals.ConnectionMgr.Reconnect();
                                                                                                                                                                         }
                                                                                                                                                                     },
                                            PopupPriority.High, "yes").GetComponent<MessageBox>();
        }
        else if (_inactivityWarning != null && Time.time - _lastLocalPlayerActionAdded > BootAfterInactive)
        {
            // Disconnects only if the prompt is still open 960 s after the last action.
            if (Globals.ConnectionMgr.IsStillConnected())
            {
                Globals.ConnectionMgr.Disconnect();
                Globals.GameInstance.Disconnect();
                MonoBehaviour.print("disconnected...");
            }
        }
    }
}
