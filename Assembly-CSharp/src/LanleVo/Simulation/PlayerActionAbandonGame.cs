/*
 * Lets a client ask to abandon the game. The request is refused once the game is over, and
 * applying it only asserts server authorization without changing any game state here.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionAbandonGame : PlayerAction
    {
        public PlayerActionAbandonGame( Player player ) : base( player )
        {
        }

        public PlayerActionAbandonGame()
        {
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ClientToServer; }
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.AbandonGame; }
        }

        /// <summary>
        /// A game that is already over cannot be abandoned again.
        /// </summary>
        public override bool CanDoAction( Game game )
        {
            if ( game.GameIsOver )
                return false;

            return true;
        }

        public override void DoAction( Game game, bool isRollback )
        {
            base.DoAction( game, isRollback );

            Assert.Test( IsServerAuthorized );
        }
    }
}
