/*
 * Lets the server fill in a player slot's display name, untitled name and prince ID, then relays
 * the change to clients. Because the action is built with a null base player, its own _playerIndex
 * picks the slot, not PlayerIndex.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionAddPlayer : PlayerAction
    {
        private int _playerIndex;
        private string _playerDisplayName;
        private string _princeID;

        public PlayerActionAddPlayer( int playerIndex, string playerDisplayName, string princeID ) : base( null )
        {
            _playerIndex = playerIndex;
            _playerDisplayName = playerDisplayName;
            _princeID = princeID;
        }

        public PlayerActionAddPlayer()
        {
        }

        public override bool CanDoAction( Game game )
        {
            return true;
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
        }

        public override void Save( Serializer serializer )
        {
            base.Save( serializer );
            serializer.Add( _playerIndex );
            serializer.Add( _playerDisplayName );
            // The prince ID must be non-null when saving; Load reads it back as the last field.
            Assert.Test( _princeID != null, "_princeID != null" );
            serializer.Add( _princeID );
        }

        public override void Load( Serializer serializer )
        {
            base.Load( serializer );
            _playerIndex = serializer.GetInt();
            _playerDisplayName = serializer.GetString();
            _princeID = serializer.GetString();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.AddPlayer; }
        }

        public override void DoAction( Game game, bool isRollback )
        {
            base.DoAction( game, isRollback );

            Assert.Test( IsServerAuthorized );

            // Nothing is applied until the world objects are ready, and the slot keeps its old
            // values.
            if ( !game.WorldObjectsMgr.IsReady )
                return;

            Assert.Test( _playerIndex >= 0 && _playerIndex < game.Players.Length );
            var player = game.Players[ _playerIndex ];
            player.DisplayName = _playerDisplayName;
            // Splitting on spaces takes the second word as the untitled name. For example, "Title
            // Name" gives "Name". A single-word name leaves DisplayNameWithoutTitle unchanged.
            var parts = player.DisplayName.Split( ' ' );
            if ( parts.Length > 1 )
                player.DisplayNameWithoutTitle = parts[ 1 ];
            player.PrinceID = _princeID;
            player.ChangeCounter++;

            // Marks the creep grid dirty and rebuilds it straight away for the updated player.
            game.World.CreepGrid.NeedsUpdate = true;
            game.World.CreepGrid.Update( game );
        }
    }
}
