/*
 * Builds the RECIPEUPGRADE message that SMRRecipeUpgrade reads: good key, sub key and level, in
 * slots 0 to 2.
 */
using PlayerIOClient;
using LanleVo.Simulation;

internal class SMSRecipeUpgrade : ServerMessageSend
{
	private readonly string _goodKey;
	private readonly string _goodSubKey;
	private readonly int _goodLevel;

	public SMSRecipeUpgrade(string goodKey, string goodSubKey, int goodLevel)
    {
	    _goodKey = goodKey;
	    _goodSubKey = goodSubKey;
	    _goodLevel = goodLevel;
    }

	public string type { get { return "RECIPEUPGRADE"; } }

    public bool copyToMessage(Message message)
	{
		// The order must match the reader, which takes key, sub key, then level.
		message.Add(_goodKey);
		message.Add(_goodSubKey);
		message.Add(_goodLevel);
		return true;
    }
}
