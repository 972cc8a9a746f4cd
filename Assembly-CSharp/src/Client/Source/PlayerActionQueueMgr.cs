/*
 * Declares the client-side contract for queuing player actions, and an entry pairing an action
 * with its pending flag. Implementations accept local actions, actions from the server and
 * refusals. They can filter or override additions and hold a pending action that can be flushed or
 * cancelled. They also undo and redo local actions.
 */
using System;
using LanleVo.Simulation;

public class PlayerActionEntry
{
    public PlayerActionEntry(PlayerAction playerAction, bool pending)
    {
        PlayerAction = playerAction;
        Pending = pending;
    }

    public PlayerAction PlayerAction { get; private set; }
    public bool Pending { get; private set; }

    /// <summary>
    /// Marks an entry made invalid by an earlier refusal; it changes only through
    /// SetInvalidFromPreviousRefusal.
    /// </summary>
    public bool InvalidFromPreviousRefusal { get; private set; }

    public void SetInvalidFromPreviousRefusal(bool onoff)
    {
        InvalidFromPreviousRefusal = onoff;
    }
}

public abstract class PlayerActionQueueMgr
{
    public abstract void SetPlayerActionFilter(Func<GameInstance, PlayerAction, bool> filter);
    public abstract void ClearPlayerActionFilter();

    public abstract void SetAllowPlayerActions(bool onoff);

    public abstract void SetPlayerActionAddedOverride(Func<GameInstance, PlayerAction, bool> func);
    public abstract void ClearPlayerActionAddedOverride();

    public abstract void AddLocalPlayerAction(PlayerAction action);
    public abstract void AddPlayerActionFromServer(PlayerAction action);
    public abstract void AddPlayerActionRefused(int playerIndex, int actionID, string reason, int resetGold);

    public abstract PlayerAction PendingPlayerAction { get; protected set; }

    public abstract void Process(bool forceFlush);
    /// <summary>
    /// clearActions defaults to false when omitted.
    /// </summary>
    public abstract void UndoLocalActions(bool clearActions = false);
    public abstract void RedoLocalActions();
    public abstract void CancelPendingAction();
    public abstract void FlushPendingAction();

    public abstract string GetDebugString();
}
