/// <summary>
/// Valid while the hint manager's current goal is a reach-income goal; with no manager or no goal
/// it is invalid. The hint anchors to the score area.
/// </summary>
public class HintEventIncreaseIncome : HintEvent {
	public HintEventIncreaseIncome(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "IncreaseIncome"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(_hintMgr == null) { return false; }
		if(_hintMgr.CurrentGoal == null) { return false; }
		return _hintMgr.CurrentGoal is HintGoalReachIncome;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return gameUI.ScoreArea;
	}
}
