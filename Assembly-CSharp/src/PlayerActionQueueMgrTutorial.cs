/*
 * Serverless action queue for tutorials. Accepted actions are marked authorized with no server
 * data, applied and passed to the score updater at once, so nothing is batched, confirmed, refused
 * or rolled back. Actions flagged SetToPending are held instead, with the camera locked on their
 * terrain, until FlushPendingAction applies them or CancelPendingAction drops them. A filter can
 * veto actions, and all actions except tutorial commands can be switched off.
 */
using System;
using System.Security.Policy;
using LanleVo.Simulation;
using UnityEngine;

/// <summary>
/// This class is a trimmed down version of the ActionQueue
/// shared with the Client.  This version is for tutorials and doesn't involve
/// a Server and has different requirements
/// </summary>
class PlayerActionQueueMgrTutorial : PlayerActionQueueMgr
{
    private GameInstance _gameInstance;

    private int _nextActionID;
    private Func<GameInstance, PlayerAction, bool> _playerActionFilter;
    private bool _allowPlayerActions = true;

    public PlayerActionQueueMgrTutorial(GameInstance gameInstance)
    {
        _gameInstance = gameInstance;
    }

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
        _allowPlayerActions = onoff;
    }

    /// <summary>
    /// Ignored: added actions are never offered to an override here.
    /// </summary>
    public override void SetPlayerActionAddedOverride(Func<GameInstance, PlayerAction, bool> func)
    {
    }

    public override void ClearPlayerActionAddedOverride()
    {
    }

    /// <summary>
    /// The filter is checked before CanDoAction. A pending action gets no ID, timestamp or
    /// authorization until it is flushed.
    /// </summary>
    public override void AddLocalPlayerAction(PlayerAction action)
    {
        if (!_allowPlayerActions && !(action is PlayerActionTutorialCommand))
        {
            return;
        }

        if (_playerActionFilter != null && !_playerActionFilter(_gameInstance, action))
        {
            return;
        }

        if (!action.CanDoAction(_gameInstance.Game))
        {
            return;
        }

        // figure out what changes this makes to the world

        if ((action.PlayerActionProcessingFlags & PlayerActionProcessingFlag.SetToPending) == PlayerActionProcessingFlag.SetToPending)
        {
            SetPendingAction(action);
            return;
        }

        action.SendAnalyticEvents(_gameInstance.Game);
        action.ActionID = _nextActionID++;
        action.TimeStamp = Time.time;
        action.MarkAsAuthorized(null);
        action.DoAction(_gameInstance.Game, false);

        _gameInstance.GameProcessing.ScoreUpdater.AddPlayerAction(action);
    }

    /// <summary>
    /// Does the work that AddLocalPlayerAction skipped for the pending action: unlocks the camera,
    /// assigns the next ID and timestamp, authorizes and applies the action, then reports it for
    /// scoring.
    /// </summary>
    public override void FlushPendingAction()
    {
        if (PendingPlayerAction == null)
        {
            return;
        }

        if (PendingPlayerAction.WorldObject != null)
        {
            _gameInstance.CameraController.UnlockCameraInput();
        }

        PendingPlayerAction.ActionID = _nextActionID++;
        PendingPlayerAction.TimeStamp = Time.time;
        PendingPlayerAction.MarkAsAuthorized(null);
        PendingPlayerAction.DoAction(_gameInstance.Game, false);

        _gameInstance.GameProcessing.ScoreUpdater.AddPlayerAction(PendingPlayerAction);
        PendingPlayerAction = null;
    }

    /// <summary>
    /// Unlocks the camera when the action has a world object, calls UndoAction and clears the
    /// pending slot.
    /// </summary>
    public override void CancelPendingAction()
    {
        Assert.Test(PendingPlayerAction != null);

        if (PendingPlayerAction.WorldObject != null)
        {
            _gameInstance.CameraController.UnlockCameraInput();
        }

        PendingPlayerAction.UndoAction(_gameInstance.Game);
        PendingPlayerAction = null;
    }

    private void SetPendingAction(PlayerAction action)
    {
        Assert.Test(PendingPlayerAction == null);
        PendingPlayerAction = action;

        // lock camera
        var terrain = action.WorldObject as TerrainObject;
        if (terrain != null && terrain.Loc != null)
        {
            _gameInstance.CameraController.FocusOnWorldLoc(terrain.Loc, true);
            _gameInstance.CameraController.LockCameraInput();
        }
    }

    // No server in a tutorial: actions are done as they are added, so nothing waits to be sent, refused or redone.
    public override void AddPlayerActionFromServer(PlayerAction action)
    {
    }

    public override void AddPlayerActionRefused(int playerIndex, int actionID, string reason, int resetGold)
    {
    }

    public override void Process(bool forceFlush)
    {
    }

    public override void UndoLocalActions(bool clearActions = false)
    {
    }

    public override void RedoLocalActions()
    {
    }

    public override PlayerAction PendingPlayerAction { get; protected set; }
    public override string GetDebugString()
    {
        return string.Empty;
    }
}
