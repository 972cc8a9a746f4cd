/*
 * Wraps a player's record in the "PlayerDescriptions" BigDB table through
 * PlayerIOOptimisticWriteObject. A live instance comes from CreateLoad, which loads or creates the
 * record asynchronously and reports through a callback; standalone and deserialized instances have
 * no database behind them.
 */
using PlayerIOClient;

public class PlayerDescriptionSupplemental : PlayerIOOptimisticWriteObject
{
    private const string TableName = "PlayerDescriptions";

    public PlayerDescriptionSupplemental( BigDB bigDb, DatabaseObject obj ) : base( bigDb, obj, TableName )
    {
    }

    /// <summary>
    /// Reads nothing from the stream in any version, matching Save, which writes nothing.
    /// </summary>
    public PlayerDescriptionSupplemental( Serializer serializer ) : base( null, null, TableName )
    {
        if( serializer.SaveVersion < SaveVersion.NoteProperties )
        {
            return;
        }
    }

    /// <remarks>
    /// For demo purposes ONLY. Not tied to any PlayerIO BigDB.
    /// </remarks>
    private PlayerDescriptionSupplemental() : base( null, null, TableName )
    {
    }

    public void Save( Serializer serializer )
    {
    }

    public static PlayerDescriptionSupplemental CreateEmpty()
    {
        return new PlayerDescriptionSupplemental();
    }

    public static void CreateLoad( BigDB bigDb, string playerId, System.Action<PlayerDescriptionSupplemental, string> completed )
    {
        // Requires a non-empty player ID. On success the callback gets the instance and an empty
        // string; a null record or a PlayerIO error gives null and a message.
        Assert.Test( !string.IsNullOrEmpty( playerId ), "!string.IsNullOrEmpty(playerId)" );
        bigDb.LoadOrCreate( TableName, playerId, delegate( DatabaseObject actualObj )
            {
                if( actualObj == null )
                {
                    completed( null, "Error creating PlayerDescriptionSupplemental obj in " + TableName );
                    return;
                }

                var playerDescription = new PlayerDescriptionSupplemental( bigDb, actualObj );
                completed( playerDescription, string.Empty );
            }, delegate( PlayerIOError err )
            {
                completed( null, err.ToString() );
            } );
    }
}
