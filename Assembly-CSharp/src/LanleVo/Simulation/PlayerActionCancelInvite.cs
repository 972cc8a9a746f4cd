/*
 * Lets a client cancel an invitation it sent. On approval, the game raises its cancel-invite event
 * with the inviter's prince ID and the invited player's index.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionCancelInvite : PlayerAction
    {
        /// <summary>
        /// This index refers to the invited player, while the base PlayerIndex is the inviter.
        /// </summary>
        private int _invitedPlayerIndex;

        public PlayerActionCancelInvite()
        {
        }

        public PlayerActionCancelInvite( Player player, int invitedPlayerIndex ) : base( player )
        {
            _invitedPlayerIndex = invitedPlayerIndex;
        }

        public override void Save( Serializer serializer )
        {
            base.Save( serializer );
            serializer.Add( _invitedPlayerIndex );
        }

        public override void Load( Serializer serializer )
        {
            base.Load( serializer );
            _invitedPlayerIndex = serializer.GetInt();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.CancelInvite; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ClientToServer; }
        }

        public override void DoAction( Game game, bool isRollback )
        {
            base.DoAction( game, isRollback );

            Assert.Test( IsServerAuthorized, "IsServerAuthorized" );

            var player = game.GetPlayerByIndex( PlayerIndex );
            Assert.Test( player != null, "player != null" );

            // The inviter is identified by PrinceID rather than by slot index.
            game.TriggerOnCancelGameInvite( player.PrinceID, _invitedPlayerIndex );
        }
    }
}
