/*
 * Builds the GAMEINIT message: the pre-made game binary, then each player's online flag.
 */
using PlayerIOClient;

internal class SMSGameInit : ServerMessageSend
{
	readonly LanleVo.Simulation.Game _game;
    readonly byte[] _gameBinary;

	public SMSGameInit(LanleVo.Simulation.Game game, byte[] gameBinary)
	{
		_game = game;
        _gameBinary = gameBinary;
	}

	public string type { get { return "GAMEINIT"; } }

	public bool copyToMessage(Message message)
	{
        message.Add(_gameBinary);
		// The flags follow in Players order from slot 1, matching the order SMRGameInit reads
		// them.
		foreach (var player in _game.Players)
		{
			message.Add(player.IsOnline);
		}
		return true;
	}
}
