/*
 * Base for handlers; each subclass processes one command's message against the game.
 */
using PlayerIOClient;
using LanleVo.Simulation;

public abstract class ServerRequestReceive
{
    protected ServerRequestReceive() { }

    public abstract void Process(ServerMessageDaemon server, Game game, GameProcessingServer gameProcessing, LanleVoPlayer lanleVoPlayer, Message msg);
}
