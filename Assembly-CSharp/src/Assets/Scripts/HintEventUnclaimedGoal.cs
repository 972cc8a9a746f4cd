/*
 * Signals a hint, with no scene anchor, whenever the local player's next player event is a
 * goal-achieved event. The check reruns only when the local player's ChangeCounter differs from
 * the value cached with the last result.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventUnclaimedGoal : HintEvent
{
    private bool _lastValidResult;
    private int _lastPlayerChangeMarker = -1;

    public HintEventUnclaimedGoal(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "UnclaimedGoal";
        }
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        if (_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter)
        {
            return _lastValidResult;
        }
        _lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;

        _lastValidResult = false;

        // Only the event returned by GetNextPlayerEvent is tested; the result is true only when
        // that event is a PlayerEventGoalAchieved.
        PlayerEventGoalAchieved evt = gameInstance.LocalPlayer.GetNextPlayerEvent() as PlayerEventGoalAchieved;
        if (evt != null)
        {
            _lastValidResult = true;
        }

        return _lastValidResult;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return null;
    }
}
