/*
 * Edit-mode action that removes the collectable object at a location. CanDoAction rejects it
 * outside edit mode or when there is no collectable at Loc, and writes a reason to FailureReason.
 * DoAction repeats those conditions as assertions and calls Die on the collectable. Only the
 * location is serialized, and UndoAction is empty, so an undo does not restore the removed
 * collectable.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the picking up of an object.
    /// </summary>
    internal class PlayerActionPickupCollectable : PlayerAction
    {
        public PlayerActionPickupCollectable(Player player, WorldLoc loc)
            : base(player)
        {
            Loc = loc.Clone();
        }

        public PlayerActionPickupCollectable()
        {

        }

        public WorldLoc Loc { get; private set; }

        /// <summary>
        /// Relayed to clients and processed on the client immediately. Unlike the collectable
        /// placement, it does not carry SendImmediateToServer.
        /// </summary>
        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess;
            }
        }

        public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
        {
            base.BuildDebugDictionary(dictionary);
            dictionary["Loc"] = string.Format("({0},{1})", Loc.X, Loc.Y);
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(Loc.X);
            serializer.Add(Loc.Y);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            float x = serializer.GetFloat();
            float y = serializer.GetFloat();
            Loc = new WorldLoc(x, y);
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.PickupCollectable; }
        }

        public override void UndoAction(Game game)
        {

        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);

            CollectableObject co = game.World.GetCollectableObject(Loc);
            // Both conditions from CanDoAction must hold here, asserted in the reverse order: the
            // collectable must exist and the game must be in edit mode.
            Assert.Test(co != null);

            Assert.Test(game.IsEditMode, "game.IsEditMode");

            co.Die(game);
        }

        public override bool CanDoAction(Game game)
        {
            if (!game.IsEditMode)
            {
                FailureReason = "Not editing";
                return false;
            }
            CollectableObject co = game.World.GetCollectableObject(Loc);
            if (co == null)
            {
                FailureReason = "No collectible found";
                return false;
            }
            return true;
        }
    }
}
