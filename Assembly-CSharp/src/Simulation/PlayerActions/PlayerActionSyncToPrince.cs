
/*
 * A client-to-server action. Once authorized on the server, it fires the game's sync-to-prince
 * trigger with the acting player's PrinceID. It carries no payload and leaves CanDoAction to the
 * base class.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionSyncToPrince : PlayerAction
    {
        public PlayerActionSyncToPrince()
        {
        }

        public PlayerActionSyncToPrince(Player player)
            : base(player)
        {
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.SyncToPrince; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ClientToServer;
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            Assert.Test(IsServerAuthorized, "IsServerAuthorized");

            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            // The player's PrinceID is the only value passed to the trigger.
            game.TriggerOnSyncToPrince(player.PrinceID);
        }
    }
}
