using PlayerIOClient;
using LanleVo.Simulation;

public interface ServerRequestReceive
{
    void Process(ServerMessageDaemon server, Game game, GameProcessingServer gameProcessing, LanleVoPlayer lanleVoPlayer, Message msg);
}
