/*
 * Goal completed when the game is over and its description is marked as won.
 */
using LanleVo.Simulation;

public class HintGoalDefeatBoss : HintGoal
{
    public HintGoalDefeatBoss(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
    {
    }

    public sealed override string Key
    {
        get
        {
            return "DefeatBoss";
        }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        WODesc wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
        // With exactly three players a fixed English sentence replaces the description text;
        // otherwise the description text is formatted with the display name of the world-object
        // description named by the first parameter.
        if (gameInstance.Game.Players.Length == 3)
        {
            return string.Format("Watch your neighbor deliver to the other {0}.", wodesc.DisplayName);
        }
        else
        {
            return string.Format(HintGoalDesc.Text, wodesc.DisplayName);
        }
    }

    protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
    {
        return gameInstance.Game.GameIsOver && gameInstance.Game.GameDescription.Won;
    }
}
