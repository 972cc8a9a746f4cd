/*
 * Delivers a server-created PlayerEvent to the player at PlayerIndex and relays it to clients. The
 * event is serialized as its type name followed by its own payload, and Load uses that name to
 * recreate the right event class.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionAddPlayerEvent : PlayerAction
    {
        public PlayerActionAddPlayerEvent()
        {
        }

        public PlayerActionAddPlayerEvent( Player player, PlayerEvent playerEvent ) : base( player )
        {
            PlayerEvent = playerEvent;
        }

        public PlayerEvent PlayerEvent { get; private set; }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.AddPlayerEvent; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
        }

        public override void DoAction( Game game, bool isRollback )
        {
            base.DoAction( game, isRollback );

            Assert.Test( IsServerAuthorized, "IsServerAuthorized" );

            var player = game.GetPlayerByIndex( PlayerIndex );
            player.AddPlayerEvent( PlayerEvent );
        }

        public override void Save( Serializer serializer )
        {
            base.Save( serializer );
            // Writes the event type as its enum name, so Load can rebuild it with Enum.Parse
            // before the event reads its own fields.
            serializer.Add( PlayerEvent.Type.ToString() );
            PlayerEvent.Save( serializer );
        }

        public override void Load( Serializer serializer )
        {
            base.Load( serializer );
            // Enum.Parse throws when the stored name is not a member of PlayerEvent.EventType.
            var type = System.Enum.Parse( typeof (PlayerEvent.EventType), serializer.GetString() );
            PlayerEvent = PlayerEvent.Create( (PlayerEvent.EventType)type );
            // When Create yields null, no event payload is read.
            if ( PlayerEvent != null )
            {
                PlayerEvent.Load( serializer );
            }
        }
    }
}
