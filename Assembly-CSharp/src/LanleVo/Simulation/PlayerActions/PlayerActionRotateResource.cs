/*
 * Rotates a rotatable terrain object owned by the acting player, and can undo that rotation.
 * DoAction records the object's current rotation in SavedRotation before applying the new one, and
 * UndoAction sets that value back. Because of this, undo relies on DoAction having run first, or
 * on a SavedRotation read back by Load. CanDoAction always checks that the object exists, can
 * rotate and is owned by the player. It checks the lock and frozen state only outside edit mode.
 * The client processes the action immediately and the server relays it.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	class PlayerActionRotateResource : PlayerAction
	{
		public PlayerActionRotateResource(Player player, WorldLoc loc, int rotation)
			: base(player)
		{
			Loc = loc.Clone();
			Rotation = rotation;
		}

		public PlayerActionRotateResource()
		{
		}

		public WorldLoc Loc { get; private set; }
		public int Rotation { get; private set; }
        public int SavedRotation { get; private set; }

		public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
		{
			base.BuildDebugDictionary(dictionary);
			dictionary["Loc"] = String.Format("({0},{1})", Loc.X, Loc.Y);
			dictionary["Rotation"] = Rotation.ToString();
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);

			serializer.Add(Loc.X);
			serializer.Add(Loc.Y);
			serializer.Add(Rotation);

            // SavedRotation is written after Rotation, and Load must read the fields in this same
            // order.
            serializer.Add(SavedRotation);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);

			// Reads mirror Save: X, Y, Rotation, then SavedRotation.
			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
			Loc = new WorldLoc(x, y);
			Rotation = serializer.GetInt();

            SavedRotation = serializer.GetInt();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.Rotate; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess; }
		}

		public override void UndoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo.WODesc.CanRotate, "wo.WODesc.CanRotate");
			Assert.Test(wo.PlayerIndex == player.PlayerIndex, "wo.PlayerIndex == player.PlayerIndex");

            // Restores the rotation captured by DoAction, without rechecking the frozen state.
            wo.SetRotation(game.World, SavedRotation);
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);

			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null, "player != null");

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			Assert.Test(wo != null, "wo != null");
			Assert.Test(wo.WODesc.CanRotate, "wo.WODesc.CanRotate");
			Assert.Test(wo.PlayerIndex == player.PlayerIndex, "wo.PlayerIndex == player.PlayerIndex");
			// A frozen object may be rotated only in edit mode.
			Assert.Test(game.IsEditMode || !wo.IsFrozen(), "game.IsEditMode || !wo.IsFrozen()");

			// Captured before the change so that UndoAction can restore it.
			SavedRotation = wo.Rotation;
			wo.SetRotation(game.World, Rotation);
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);

			TerrainObject wo = game.World.GetTerrainObject(Loc);
			if (wo == null)
			{
				FailureReason = string.Format("No wo at location: ({0}, {1})", Loc.X, Loc.Y);
				return false;
			}

			if (!wo.WODesc.CanRotate)
			{
				FailureReason = string.Format("CanRotate == false: ({0},{1})", Loc.X, Loc.Y);
				return false;
			}

			if (wo.PlayerIndex != player.PlayerIndex)
			{
				FailureReason = string.Format("PlayerIndexes don't agree: {0}, {1}", wo.PlayerIndex, player.PlayerIndex);
				return false;
			}

			// Edit mode skips both the lock and frozen checks, so locked or frozen objects can
			// still be rotated there.
			if( !game.IsEditMode )
			{
				if (wo.LockedRotation)
				{
					FailureReason = string.Format("LockedRotation == true: ({0},{1})", Loc.X, Loc.Y);
					return false;
				}

				if (wo.IsFrozen())
				{
					FailureReason = string.Format("IsFrozen == true: ({0},{1})", Loc.X, Loc.Y);
					return false;
				}   
			}

			return true;
		}
	}
}
