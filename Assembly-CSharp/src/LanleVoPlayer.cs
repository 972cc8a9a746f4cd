/*
 * Holds a player's ID as a settable property with an empty constructor.
 */
using PlayerIOClient;

public class LanleVoPlayer
{
	public LanleVoPlayer() {}

	public string PlayerID { get; set; }
}
