/*
 * Builds the BOSSDEFEATED request, which carries the defeated boss's x and y coordinates.
 */
using PlayerIOClient;

internal class SRSBossDefeat : ServerRequestSend
{
	private readonly int _bossX;
	private readonly int _bossY;

	public SRSBossDefeat(int bossX, int bossY)
	{
		_bossX = bossX;
		_bossY = bossY;
	}

	public string type { get { return "BOSSDEFEATED"; } }

	public bool copyToMessage(Message message)
	{
		message.Add(_bossX);
		message.Add(_bossY);
		return true;
	}
}
