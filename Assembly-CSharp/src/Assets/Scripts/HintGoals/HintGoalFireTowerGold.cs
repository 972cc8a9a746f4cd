/*
 * The goal is complete when the local player owns at least two towers, or can afford the tower
 * named by the first goal parameter. The display text puts that tower's display name into the goal
 * text.
 */
using LanleVo.Simulation;

public class HintGoalFireTowerGold : HintGoal
{
	public sealed override string Key
	{
		get { return "FireTowerGold"; }
	}

	public HintGoalFireTowerGold(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
	{
		var woDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
		return string.Format(HintGoalDesc.Text, woDesc.DisplayName);
	}

	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
		var playerIndex = gameInstance.LocalPlayer.PlayerIndex;
		var towerCount = 0;

		foreach (var worldObject in gameInstance.Game.WorldObjectsMgr.AllWorldObjects)
		{
			if (worldObject.PlayerIndex != playerIndex)
			{
				continue;
			}

			if (worldObject is WOTower)
			{
				towerCount++;
			}
		}

		if (towerCount >= 2)
		{
			return true;
		}

		var woDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
		Assert.Test(woDesc != null, "woDesc != null");

		// Passes true and towerCount - 1 (−1 with no towers, 0 with one) to get the cost, then
		// checks that the player's currency set covers it.
		var cost = gameInstance.LocalPlayer.GetFutureResourceCost(woDesc, true, towerCount - 1);
		return gameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(cost, playerIndex);
	}
}
