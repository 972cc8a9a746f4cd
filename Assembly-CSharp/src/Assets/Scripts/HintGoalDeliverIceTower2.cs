/*
 * The same ice-tower delivery goal as its parent under a different key, so it reads its own hint
 * goal description.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintGoalDeliverIceTower2 : HintGoalDeliverIceTower
{
    public HintGoalDeliverIceTower2(HintDescMgr hintDescMgr)
           : base(hintDescMgr)
    {
    }

    public override string Key
    {
        get
        {
            return "DeliverIceTower2";
        }
    }
}
