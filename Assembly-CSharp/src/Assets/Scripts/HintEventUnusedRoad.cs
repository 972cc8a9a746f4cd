/*
 * Per-road condition for the unused-road hint: a road qualifies when it is not frozen and its
 * movement connection reports no use by ants.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventUnusedRoad : HintEventBasicWO<WORoad>
{
    public HintEventUnusedRoad(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "UnusedRoad";
        }
    }

    public override bool IsValid(WORoad road, GameInstance gameInstance, GameUI gameUI)
    {
        if (road.IsFrozen())
        {
            return false;
        }

        // A road with no MovementConnect does not qualify.
        return (road.MovementConnect != null && !road.MovementConnect.UsedByAnts());
    }
}
