/*
 * Sets the recipe of a recipe altar owned by the acting player, with undo. CanDoAction rejects
 * empty keys, a missing or non-altar object, another player's object, a recipe the player cannot
 * access, a recipe with no ingredients for the game's version, a recipe identical to the current
 * output, and a locked recipe outside edit mode. DoAction stores the altar's current output good
 * and level before setting the new recipe. UndoAction restores them, or clears the recipe if none
 * was stored. Access goes through a virtual method that subclasses can replace.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	class PlayerActionSetAltarRecipe : PlayerAction
	{
		public PlayerActionSetAltarRecipe(Player player, WorldLoc loc, string recipeKey, string recipeSubKey, int recipeLevel)
			: base(player)
		{
			Loc = loc.Clone();
			RecipeKey = recipeKey;
			RecipeSubKey = recipeSubKey;
			RecipeLevel = recipeLevel;
		}

		public PlayerActionSetAltarRecipe()
		{
		}

		WorldLoc Loc { get; set; }
		string RecipeKey { get; set; }
		string RecipeSubKey { get; set; }
		int RecipeLevel { get; set; }
		/// <summary>
		/// Save does not write SavedRecipe or SavedLevel. They hold values only on the instance
		/// whose DoAction set them.
		/// </summary>
		GoodDesc SavedRecipe { get; set; }
		int SavedLevel { get; set; }

		public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
		{
			base.BuildDebugDictionary(dictionary);
			dictionary["Loc"] = String.Format("({0},{1})", Loc.X, Loc.Y);
			dictionary["RecipeKey"] = RecipeKey;
			dictionary["RecipeSubKey"] = RecipeSubKey;
			dictionary["RecipeLevel"] = RecipeLevel.ToString();
			// When there is no saved recipe, for example because the altar had none, the keys show
			// as empty strings.
			dictionary["SavedRecipeKey"] = SavedRecipe != null ? SavedRecipe.Key : string.Empty;
			dictionary["SavedRecipeSubKey"] = SavedRecipe != null ? SavedRecipe.SubKey : string.Empty;
			dictionary["SavedLevel"] = SavedLevel.ToString();
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);

			serializer.Add(Loc.X);
			serializer.Add(Loc.Y);
			serializer.Add(RecipeKey);
			serializer.Add(RecipeSubKey);
			serializer.Add(RecipeLevel);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);

			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
			Loc = new WorldLoc(x, y);
			RecipeKey = serializer.GetString();
			RecipeSubKey = serializer.GetString();
			RecipeLevel = serializer.GetInt();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.SetAltarRecipe; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

		public override void UndoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo.PlayerIndex == player.PlayerIndex, "wo.PlayerIndex == player.PlayerIndex");
			Assert.Test(wo is WORecipeAltar, "wo is WORecipeAltar");
			var altarWO = wo as WORecipeAltar;
			// If no recipe was stored, the altar is reset to empty keys and level 0.
			if (SavedRecipe == null)
			{
				altarWO.SetRecipe(game.Config, string.Empty, string.Empty, 0);
			}
			else
			{
				altarWO.SetRecipe(game.Config, SavedRecipe.Key, SavedRecipe.SubKey, SavedLevel);
			}
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);

			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo.PlayerIndex == player.PlayerIndex, "wo.PlayerIndex == player.PlayerIndex");

			var altarWO = wo as WORecipeAltar;
			Assert.Test(altarWO != null);
			// Captured before SetRecipe so that UndoAction can restore it.
			SavedRecipe = altarWO.GetOutputGoodDesc();
			SavedLevel = altarWO.GetOutputGoodLevel();
			altarWO.SetRecipe(game.Config, RecipeKey, RecipeSubKey, RecipeLevel);
		}

		protected virtual bool HasAccessToRecipe(Game game, Player player)
		{
			// Map edit mode skips the access lookup. PlayerActionSetAltarRecipeFromSnapshot
			// overrides this method to always grant access.
			return MapDescMode == MapDescMode.Edit || game.PlayerHasAccessToRecipe(player, RecipeKey, RecipeSubKey, RecipeLevel);
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);

			// Checked first so that the lookups below never receive a null or empty key.
			if (string.IsNullOrEmpty(RecipeKey) || string.IsNullOrEmpty(RecipeSubKey))
			{
				FailureReason = "Null or empty recipe.";
				return false;
			}

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			if (wo == null)
			{
				FailureReason = string.Format("No wo at location: ({0}, {1})", Loc.X, Loc.Y);
				return false;
			}

			var altarWO = wo as WORecipeAltar;
			if (altarWO == null)
			{
				var woName = wo.WODesc != null ? wo.WODesc.Key : string.Empty;
				FailureReason = "World Object is not a recipe altar: (name: " + woName + ")";
				return false;
			}
			if (wo.PlayerIndex != player.PlayerIndex)
			{
				FailureReason = string.Format("PlayerIndexes don't agree: {0}, {1}", wo.PlayerIndex, player.PlayerIndex);
				return false;
			}

			if (!HasAccessToRecipe(game, player))
			{
				FailureReason = string.Format("Recipe not allowed.");
				return false;
			}

			GoodDescPackage package = game.Config.GoodDescMgr.LookupGoodsDescPackage(RecipeKey);
			GoodDesc desc = package == null ? null : package.GetGoodDesc(RecipeSubKey);

			// A recipe is valid only if its description exists and has at least one ingredient for
			// this game's version. A missing package or an unknown subkey leaves desc null, so the
			// check fails.
			bool hasIngredients = desc != null && desc.Recipe.GetNumIngredients(game.GameDescription.Version) > 0;

			if (!hasIngredients)
			{
				FailureReason = "Invalid recipe: " + RecipeKey + " " + RecipeSubKey;
				return false;
			}

			// A change in key, subkey or level all count. For example, if the altar makes level 2
			// of a recipe, a request for level 3 passes and a request for level 2 fails.
			bool recipeIsDifferent = altarWO.GetOutputGoodKey() != RecipeKey || altarWO.GetOutputGoodSubKey() != RecipeSubKey || !(altarWO.GetOutputGoodLevel() == RecipeLevel);

			if (!recipeIsDifferent)
			{
				FailureReason = "New recipe matches old";
				return false;
			}

			// The lock is checked last, so any of the earlier failure reasons is reported first.
			if (altarWO.LockedRecipe && !game.IsEditMode)
			{
				FailureReason = "Recipe is locked";
				return false;
			}

			return true;
		}
	}
}
