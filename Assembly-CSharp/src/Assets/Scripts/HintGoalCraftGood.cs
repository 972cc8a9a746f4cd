/*
 * Goal to craft a number of goods at recipe altars. The description's first parameter is a
 * world-object description key whose display name fills the text, and the second is the target
 * count, parsed with int.Parse in both methods, which throws if it is not an integer.
 */
using LanleVo.Simulation;

public class HintGoalCraftGood : HintGoal
{
    public HintGoalCraftGood(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
    {
    }

    public sealed override string Key
    {
        get
        {
            return "CraftGood";
        }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        WODesc wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
        int num = int.Parse(HintGoalDesc.ParamList[1]);

        return string.Format(HintGoalDesc.Text, wodesc.DisplayName, num);
    }

    protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
    {
        int playerIndex = (int)gameInstance.LocalPlayer.PlayerIndex;
        int numCrafted = 0;
        foreach (WorldObject wo in gameInstance.Game.WorldObjectsMgr.AllWorldObjects)
        {
            if (wo.PlayerIndex != playerIndex)
            {
                continue;
            }
            WORecipeAltar altar = wo as WORecipeAltar;
            if (altar == null)
            {
                continue;
            }
            if (string.IsNullOrEmpty(altar.GetOutputGoodKey()))
            {
                continue;
            }

            // Sums crafted goods across the player's altars that have an output chosen, returning
            // as soon as the running total reaches the target; e.g. with a target of 3 and altars
            // holding 1 and 2, the goal completes at the second altar.
            numCrafted += altar.CraftedGoodsCount;

            if (numCrafted >= int.Parse(HintGoalDesc.ParamList[1]))
            {
                return true;
            }
        }

        return false;
    }
}
