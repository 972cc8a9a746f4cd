/*
 * Builds the RECIPEUPGRADE request: prince id, good key, sub key and level.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SRSRecipeUpgrade : ServerRequestSend
{
	private readonly string _princeID;
	private readonly string _goodKey;
	private readonly string _goodSubKey;
	private readonly int _goodLevel;

	public SRSRecipeUpgrade(string princeID, string goodKey, string goodSubKey, int goodLevel)
	{
		_princeID = princeID;
		_goodKey = goodKey;
		_goodSubKey = goodSubKey;
		_goodLevel = goodLevel;
	}

	public string type { get { return "RECIPEUPGRADE"; } }

	public bool copyToMessage(Message message)
	{
		// The prince id comes first here, unlike the server's RECIPEUPGRADE message, which starts
		// at the good key.
		message.Add(_princeID);
		message.Add(_goodKey);
		message.Add(_goodSubKey);
		message.Add(_goodLevel);
		return true;
	}
}
