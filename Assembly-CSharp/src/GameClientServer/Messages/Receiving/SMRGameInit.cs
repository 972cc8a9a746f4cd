/*
 * Rebuilds the whole Game from the binary in slot 0. It then sets each player's online flag from
 * the booleans that follow.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

internal class SMRGameInit : ServerMessageReceive
{
	public LanleVo.Simulation.Game Game { get; private set; }

	public void process(Message msg, GameInstance gameInstance)
	{
		var serializer = new ByteSerializer(msg.GetByteArray(0), false);
		serializer.BeginRead();
		// The first int of the binary is the save version, and it must be set before Config and
		// Game read the rest.
		serializer.SaveVersion = (SaveVersion)serializer.GetInt();
		var config = new LanleVo.Simulation.Config(serializer);
		Game = new LanleVo.Simulation.Game(GameUseFlags.None, serializer, config);

		// Slot 0 holds the binary, so the flags start at slot 1, one for each player in order.
		uint onlineStatusIndex = 1;
		foreach (var player in Game.Players)
		{
			player.IsOnline = msg.GetBoolean(onlineStatusIndex);
			++onlineStatusIndex;
		}

		Game.LastTime = DateTime.UtcNow;
	}
}
