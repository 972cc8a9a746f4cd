/// <summary>
/// Maps an incoming command name to a new handler for it. Matching is exact and case-sensitive, and
/// any unrecognized name returns null, so callers must check the result.
/// </summary>
class ServerReqReceiveFactory
{
    public static ServerRequestReceive CreateServerReq(string type)
    {
        if (type == "ADDPLAYER")
        {
            return new SRRAddPlayer();
        }
        if (type == "REQUESTGAMEINIT")
        {
            return new SRRRequestGameInit();
        }
        if (type == "ACTION")
        {
            return new SRRPlayerAction();
        }
        if (type == "RECIPEUPGRADE")
        {
            return new SRRRecipeUpgrade();
        }
        if (type == "BOSSDEFEATED")
        {
            return new SRRBossDefeat();
        }
        return null;
    }
}
