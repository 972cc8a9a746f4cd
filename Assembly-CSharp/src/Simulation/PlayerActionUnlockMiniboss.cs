/*
 * Lets a player unlock a miniboss at a map location using a chosen resource. CanDoAction delegates
 * the check to the player. DoAction performs the unlock and then raises the Unlocked miniboss
 * event with the player's prince ID and the resource. Save and Load keep the location and resource
 * in the same order.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionUnlockMiniboss : PlayerAction
    {
        public PlayerActionUnlockMiniboss()
        {

        }

        public PlayerActionUnlockMiniboss(Player player, WorldLoc loc, string selectedResource)
            : base(player)
        {
            Loc = loc;
            Resource = selectedResource;
        }

        public WorldLoc Loc { get; private set; }
        public string Resource { get; private set; }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(Loc.X);
            serializer.Add(Loc.Y);
            serializer.Add(Resource);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            // Coordinates are read back as floats, X then Y, in the order Save wrote them.
            var x = serializer.GetFloat();
            var y = serializer.GetFloat();
            Loc = new WorldLoc(x, y);
            Resource = serializer.GetString();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.UnlockMiniboss; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
        }

        public override bool CanDoAction(Game game)
        {
            var player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);
            return player.CanUnlockMiniboss(game, Loc, Resource);
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            var player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");
            // A terrain object is expected at Loc; the assertion fires when there is none.
            var to = game.World.GetTerrainObject(Loc);
            Assert.Test(to != null, "to != null");
            player.UnlockMiniboss(game, Loc, Resource);
            // Raised after UnlockMiniboss returns, so handlers run once the unlock has been
            // applied.
            game.TriggerOnMiniBossEvent(player.PrinceID, Resource, MiniBossEvent.Unlocked);
        }
    }
}
