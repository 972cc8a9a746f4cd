/*
 * Carries a map-editor command with up to two string arguments. Save writes the command as an int
 * and both arguments, with null written as empty. Load reads them back in the same order.
 * CanDoAction admits only editor players. After server authorization, DoAction dispatches on the
 * command: it can reassign an object's owner, force a full creep recalculation, toggle map
 * testing, remove all harvestable resources, or raise map-edit requests for regenerating,
 * promoting, saving or taking ownership.
 */
using System;


namespace LanleVo.Simulation
{
	class PlayerActionEdit : PlayerAction
	{
		public EditActionType EditAction;

		private string _param;

		/// <summary>
		/// Only ChangePlayerIndex reads the second argument, as the new player index.
		/// </summary>
		private string _param2;

		public PlayerActionEdit(Player player, EditActionType editAction) : base(player)
		{
			EditAction = editAction;
		}

		public PlayerActionEdit(Player player, EditActionType editAction, string param) : base(player)
		{
			EditAction = editAction;
			_param = param;
		}

		public PlayerActionEdit(Player player, EditActionType editAction, string param, string param2) : base(player)
		{
			EditAction = editAction;
			_param = param;
			_param2 = param2;
		}

		public PlayerActionEdit()
		{
		}

		
		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add((int)EditAction);
			serializer.Add(_param ?? string.Empty);
			serializer.Add(_param2 ?? string.Empty);
		}

		
		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			EditAction = (EditActionType)serializer.GetInt();
			_param = serializer.GetString();
			_param2 = serializer.GetString();
		}

		
		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.Edit; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients; }
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			Assert.Test(IsServerAuthorized);
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			Assert.Test(player.IsEditor, "player.IsEditor");

			switch (EditAction)
			{
				case EditActionType.ChangePlayerIndex:
					// Make sure both params can be parsed as numbers
					int objectID = -1;
					int playerIndex = -1;
					if (!int.TryParse(_param, out objectID) || !int.TryParse(_param2, out playerIndex))
						break;

					// Skip if objectID is invalid
					if (objectID < 0)
						break;

					// Searches every world object for the first one with this ID; an unknown ID
					// does nothing. For example, "42" and "3" move object 42 to player index 3.
					WorldObject wo = game.WorldObjectsMgr.AllWorldObjects.Find(w => w.ObjectID == objectID);
					if (wo != null)
						wo.ChangePlayerIndex(playerIndex);
					break;

				case EditActionType.ForceCreepRecalc:
					// The steps run in order: clear the manager's state, reset the grid, flag it
					// for update, then call Update so the recalculation happens now.
					game.WorldObjectsMgr.ClearForFullCreepRecalc();
					game.World.CreepGrid.ResetForFullRecalc();
					game.World.CreepGrid.NeedsUpdate = true;
					game.World.CreepGrid.Update(game);
					break;

				case EditActionType.ToggleMapTest:
					game.ToggleMapTesting();
					break;

				case EditActionType.RegenMap:
					game.TriggerOnMapEditRequested(player.DisplayNameWithoutTitle, "regen");
					break;

				case EditActionType.PromoteMapToTest:
					game.TriggerOnMapEditRequested(player.DisplayNameWithoutTitle, "promoteToTest");
					break;

				case EditActionType.PromoteMapToLive:
					game.TriggerOnMapEditRequested(player.DisplayNameWithoutTitle, "promoteToLive");
					break;

				case EditActionType.SaveMap:
					// Saving requires edit mode, no map test running and a non-empty argument.
					if (game.IsEditMode && !game.MapTesting && !string.IsNullOrEmpty(_param))
					{
						bool isAutoSave = false;
						// TryParse ignores case and leaves false on failure, so "true" or "True"
						// gives "save_auto" and any other text, such as "yes", gives "save".
						bool.TryParse(_param, out isAutoSave);
						// Object IDs are rebased before the save request is raised.
						game.WorldObjectsMgr.RebaseObjectIds(game);
						game.TriggerOnMapEditRequested(player.DisplayNameWithoutTitle, isAutoSave ? "save_auto" : "save");
					}
					break;

				case EditActionType.ToggleEditMode:
					if (game.GameDescription.PopulationSegment.StartsWith("Pub_"))
						break;
					break;

				case EditActionType.RemoveAllResources:
					foreach (WorldObject obj in game.WorldObjectsMgr.AllWorldObjects)
					{
						WOHarvestable resource = obj as WOHarvestable;
						if (resource != null)
							resource.Die(game);
					}
					break;

				case EditActionType.TakeOwnership:
					// The owner name is set on the game before the request is raised.
					game.EditOwner = player.DisplayNameWithoutTitle;
					game.TriggerOnMapEditRequested(player.DisplayNameWithoutTitle, "setowner");
					break;
			}
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");
			if (!player.IsEditor)
			{
				FailureReason = "Not Editor";
				return false;
			}
			return true;
		}
	}
}
