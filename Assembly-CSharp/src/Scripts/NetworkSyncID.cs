// Player indexes as descriptions are looked up by: None is no player (the shared description).
public static class NetworkSyncID
{
    public const int None = -1;
}
