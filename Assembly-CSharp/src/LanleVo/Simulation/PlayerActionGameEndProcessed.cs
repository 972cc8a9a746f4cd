/*
 * Tells the game that a player has finished processing the game end. The action has no data beyond
 * the base, so Save and Load only call the base class. The server relays it, and clients also
 * process it at once. DoAction looks up the acting player and raises the game-left trigger with
 * their prince ID.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionGameEndProcessed : PlayerAction
    {
        public PlayerActionGameEndProcessed ( Player player ) : base ( player )
        {
        }

        public PlayerActionGameEndProcessed ()
        {
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ImmediateClientProcess;
            }
        }

        public override void Save ( Serializer serializer )
        {
            base.Save ( serializer );
        }

        public override void Load ( Serializer serializer )
        {
            base.Load ( serializer );
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.GameEndProcessed; }
        }

        public override void DoAction ( Game game, bool isRollback )
        {
            base.DoAction ( game, isRollback );
            Player player = game.GetPlayerByIndex ( PlayerIndex );
            Assert.Test ( player != null );
            // The player is identified to the trigger by prince ID, not by index.
            game.TriggerOnGameLeft ( player.PrinceID );
        }
    }
}
