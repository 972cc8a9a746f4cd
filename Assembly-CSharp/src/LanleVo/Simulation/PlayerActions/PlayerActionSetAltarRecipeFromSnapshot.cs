namespace LanleVo.Simulation
{
	class PlayerActionSetAltarRecipeFromSnapshot : PlayerActionSetAltarRecipe
	{
		public PlayerActionSetAltarRecipeFromSnapshot(Player player, WorldLoc loc, string recipeKey, string recipeSubKey, int recipeLevel)
			: base(player, loc, recipeKey, recipeSubKey, recipeLevel)
		{ }

		public PlayerActionSetAltarRecipeFromSnapshot()
		{
		}

		public override bool CanDoServerAction(Game game)
		{
			// We don't have some server values that get read in (HasRecipe, Key and SubKey to get recipe level)
			// from the submitted and processed local player action, so just let the server do it.
			return CanDoAction(game);
		}

		protected override bool HasAccessToRecipe(Game game, Player player)
		{
			// see above
			return true;
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.SetAltarRecipeFromSnapshot; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
		}
	}
}
