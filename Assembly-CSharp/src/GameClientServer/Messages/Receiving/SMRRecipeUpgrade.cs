/*
 * Applies a recipe upgrade from the server to the local player's recipe altars. It first checks
 * that the upgrade still matches the prince's current recipe info for that good. Each matching
 * altar, one making that good at a lower level with the same ingredients and junk flag, gets a
 * queued local PlayerActionSetAltarRecipe if the game allows it.
 */
using UnityEngine;
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMRRecipeUpgrade : ServerMessageReceive
{
	public SMRRecipeUpgrade() { }
	public void process(Message msg, GameInstance gameInstance)
	{
		// If the instance, game or prince description is missing, the message is ignored.
		if (gameInstance == null || gameInstance.Game == null || gameInstance.PrinceDescription == null)
		{
			return;
		}
		
		var goodKey = msg.GetString(0);
		var goodSubKey = msg.GetString(1);
		var goodLevel = msg.GetInt(2);

		var princeDesc = gameInstance.PrinceDescription;
		// Looks up the prince's current info for this good; if none exists, there is nothing to
		// upgrade.
		var priceRecipeInfo = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(gameInstance.Game.Config.GoodDescMgr,
																				   goodKey);
		if (priceRecipeInfo == null)
		{
			return;
		}

		// Is this update still relevant?
		if (priceRecipeInfo.Good != goodKey || priceRecipeInfo.GoodLevelSubKey != goodSubKey ||
			priceRecipeInfo.GoodLevel != goodLevel)
		{
			return;
		}
		
		// This description supplies the ingredients and junk flag that each altar is compared
		// against.
		var newGoodDesc = gameInstance.Game.Config.GoodDescMgr.GetGoodDesc(goodKey, goodSubKey);

		var playersWorldObjects = gameInstance.Game.WorldObjectsMgr.GetAllObjectsForPlayer(gameInstance.LocalPlayer.PlayerIndex);
		foreach (var worldObject in playersWorldObjects)
		{
			var recipeAltar = worldObject as WORecipeAltar;
			if (recipeAltar == null)
			{
				continue;
			}
			if (recipeAltar.GetOutputGoodKey() != goodKey)
			{
				continue;
			}
			
			// For an upgrade to level 3, altars at level 3 or higher are skipped and those at 1 or
			// 2 are considered.
			if (recipeAltar.GetOutputGoodLevel() >= goodLevel)
			{
				// Player has already achieved this bit of progress
				continue;
			}
			var altarGoodDesc = recipeAltar.GetOutputGoodDesc();
			if (!newGoodDesc.Recipe.HasSameIngredients(altarGoodDesc.Recipe))
			{
				// This altar has a different recipe than the new recipe
				continue;
			}
			
			if (newGoodDesc.AllowJunk != altarGoodDesc.AllowJunk)
			{
				// This altar doesn't have a matching junk flag
				continue;
			}
			
			// Actions the game would reject are not queued, and the loop goes on checking the
			// remaining altars.
			var action = new PlayerActionSetAltarRecipe(gameInstance.LocalPlayer, recipeAltar.Loc, goodKey, goodSubKey, goodLevel);
			if (action.CanDoAction(gameInstance.Game))
			{
				gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
			}
		}
	}
}
