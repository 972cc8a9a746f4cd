/*
 * Carries a chat message, an optional world location, or both, from a player to the server for
 * relay to clients. It is added to the game's global chat once authorized, and requests that only
 * clear chat are rejected.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionChat : PlayerAction
    {
        private string _message;
        private bool _clearChat;
        private WorldLoc _loc;

        public PlayerActionChat( Player player, string message, bool clearChat, WorldLoc loc ) : base( player )
        {
            if ( message != null )
            {
                // Leading and trailing whitespace is trimmed, so a message of only spaces becomes
                // empty and counts as no message.
                message = message.Trim();
            }
            _message = message;
            _loc = loc;
            _clearChat = clearChat;
        }

        public PlayerActionChat()
        {
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
        }

        public WorldLoc Loc
        {
            get { return _loc; }
        }

        public override void Save( Serializer serializer )
        {
            base.Save( serializer );
            serializer.Add( _message );
            // The location is written with a false flag, and Load reads it with GetWorldLoc(false)
            // to match.
            serializer.Add( _loc, false );
            // The timestamp is stored here because the base Save does not write it.
            serializer.Add( TimeStamp );
            serializer.Add( _clearChat );
        }

        public override void Load( Serializer serializer )
        {
            base.Load( serializer );
            _message = serializer.GetString();
            // Streams older than ChatTargeting store the location as two floats, which are turned
            // into a WorldLoc.
            if ( serializer.SaveVersion >= SaveVersion.ChatTargeting )
            {
                _loc = serializer.GetWorldLoc( false );
            }
            else
            {
                var parseTileX = serializer.GetFloat();
                var parseTileY = serializer.GetFloat();
                _loc = new WorldLoc( parseTileX, parseTileY );
            }
            TimeStamp = serializer.GetFloat();
            _clearChat = serializer.GetBoolean();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.Chat; }
        }

        public override bool CanDoAction( Game game )
        {
            // Clear-chat requests are never accepted through this check.
            if ( _clearChat )
                return false;

            // A chat needs a message or a location; a chat with neither is rejected.
            if ( string.IsNullOrEmpty( _message ) && _loc == null )
                return false;

            return true;
        }

        public override void DoAction( Game game, bool isRollback )
        {
            base.DoAction( game, isRollback );

            Assert.Test( IsServerAuthorized );

            // Repeats the same content check, so an empty chat with no location never reaches
            // GlobalChatMgr.
            if ( !string.IsNullOrEmpty( _message ) || _loc != null )
            {
                game.GlobalChatMgr.AddChat( PlayerIndex, _message, _loc );
            }
        }
    }
}
