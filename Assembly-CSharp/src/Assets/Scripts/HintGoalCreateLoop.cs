/*
 * Goal completed when the local player has at least one ant that is not stuck at a dead end,
 * reading the world objects of the score updater's game.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintGoalCreateLoop : HintGoal
{
    public HintGoalCreateLoop(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
    {
    }

    public sealed override string Key
    {
        get
        {
            return "CreateLoop";
        }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        return HintGoalDesc.Text;
    }

    protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
    {
        ScoreUpdater scoreUpdater = gameInstance.GameProcessing.ScoreUpdater;
        // While the score updater is processing, the goal is not reported complete, so ant states
        // are read only between its runs.
        if (scoreUpdater.IsProcessing)
        {
            return false;
        }
        int playerIndex = gameInstance.LocalPlayer.PlayerIndex;

        foreach (WorldObject wo in scoreUpdater.Game.WorldObjectsMgr.AllWorldObjects)
        {
            if (wo.PlayerIndex != playerIndex)
            {
                continue;
            }
            WOAnt ant = wo as WOAnt;
            if (ant == null)
            {
                continue;
            }
            // Stuck ants are skipped; the first own ant that is not stuck completes the goal.
            if (ant.StuckAtDeadEnd())
            {
                continue;
            }

            return true;
        }

        return false;
    }
}
