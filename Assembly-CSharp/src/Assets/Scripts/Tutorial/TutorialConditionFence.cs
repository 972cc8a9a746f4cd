/// <summary>
/// Sets itself satisfied on every Process call, without checking any game state.
/// </summary>
public class TutorialConditionFence : TutorialCondition
{
	public override string GetAutoDescription()
	{
		return string.Format("Condition Fence");
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		HasBeenSatisified = true;
	}
}
