/*
 * Per-road condition for the unpaved-road hint: a WORoad qualifies exactly when it is not paved,
 * whatever its other state.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventUnpavedRoad : HintEventBasicWO<WORoad>
{
    public HintEventUnpavedRoad(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "UnpavedRoad";
        }
    }

    public override bool IsValid(WORoad road, GameInstance gameInstance, GameUI gameUI)
    {
        return !road.IsPaved;
    }
}
