/*
 * Action that removes the terrain object at a location for the issuing player and records enough
 * about it to put it back on undo. CanDoAction asks the player whether pickup is allowed and
 * copies any failure text. DoAction records the object's description key, owner index, object ID,
 * creation cycle and metadata, then calls PickupResource. UndoAction tries to re-place the object
 * from that record and clears the record afterwards, whether or not the placement succeeds. Only
 * the location is serialized; the recorded fields exist only in memory. Subclasses override
 * FromSnapshot, which is passed to the placement check on undo.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the picking up of an object.
    /// </summary>
    internal class PlayerActionPickupResource : PlayerAction
    {
        private string _savedResource;
        private int _savedPlayerIndex;
        private int _savedObjectID;
        private int _savedCycleID;
        private WorldObjectMetadata _savedMetadata;

        public PlayerActionPickupResource(Player player, WorldLoc loc)
            : base(player)
        {
            Loc = loc.Clone();
        }

        public PlayerActionPickupResource()
        {

        }

        public WorldLoc Loc { get; private set; }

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
            get { return PlayerActionType.Pickup; }
        }

        /// <summary>
        /// False here; the from-snapshot subclass returns true. The value is forwarded to
        /// CanPlaceResource during undo.
        /// </summary>
        protected virtual bool FromSnapshot
        {
            get { return false; }
        }

        public override void UndoAction(Game game)
        {
            Assert.Test(_savedResource != null, "_savedResource != null");
            // DoAction must have recorded a positive owner index. Undo resets it to -1, so a
            // second UndoAction without another DoAction fails these assertions.
            Assert.Test(_savedPlayerIndex > 0, "_savedPlayerIndex > 0");
            Player player = game.GetPlayerByIndex(_savedPlayerIndex);
            Assert.Test(player != null, "player != null");

            // Undoing is best effort. There are many reasons why things can't go back in place. 
            //     The most recent removed objects are really the only one that could be placed.
            bool ok = player.CanPlaceResource(game, Loc, _savedResource, false, FromSnapshot, delegate(string failReason) { /* It's ok */ });
            if (ok)
            {
                TerrainObject wo = player.PlaceResource(game, Loc, _savedResource, _savedMetadata, _savedObjectID, _savedCycleID);

                if (_savedObjectID >= 0)
                {
                    wo.OnPlacedByPlayer(game, player);
                }
            }

            // The record is cleared even when placement was refused, so the same object cannot be
            // restored twice.
            _savedResource = null;
            _savedPlayerIndex = -1;
            _savedCycleID = -1;
            _savedObjectID = -1;
            _savedMetadata = null;
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            var to = game.World.GetTerrainObject(Loc);
            var nothingToPickup = to == null;

            // An empty location is not an error: DoAction returns without recording anything.
            if (nothingToPickup)
            {
                return;
            }

            // Outside edit mode, the object must be destroyable or the player allowed to edit
            // tutorial-locked objects. The object must also belong to this player, either as its
            // owner or as the terrain owner.
            Assert.Test(game.IsEditMode || player.CanEditTutorialLocked || to.WODesc.CanDestroy, "game.IsEditMode || (player.CanEditTutorialLocked || wo.WODesc.CanDestroy)"); /* Game play data. */
            Assert.Test(game.IsEditMode || to.PlayerIndex == PlayerIndex || to.TerrainOwner == PlayerIndex, "game.IsEditMode || (wo.PlayerIndex == PlayerIndex || wo.TerrainOwner == PlayerIndex)"); /* Game play data. */

            // Loc is replaced with the object's own recorded location before pickup. Both
            // PickupResource and a later UndoAction use that value.
            Loc = to.Loc;
            _savedResource = to.WODesc.Key;
            _savedPlayerIndex = to.PlayerIndex;
            _savedObjectID = to.ObjectID;
            _savedCycleID = to.CycleCreated;
            _savedMetadata = to.GetMetadata();

            player.PickupResource(game, Loc);
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");
            // The callback copies the player's failure text into FailureReason, so a rejected
            // pickup carries its reason.
            return player.CanPickupResource(game, Loc, false, delegate(string reasonForFailure) { FailureReason = reasonForFailure; });
        }
    }
}
