/// <summary>
/// Valid while the input manager reports that the last click could not be afforded; the hint
/// anchors to the currency panel.
/// </summary>
public class HintEventOutOfGold : HintEvent {

	public HintEventOutOfGold(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	/// <summary>
	/// Key is virtual rather than sealed, and the subclass below overrides it.
	/// </summary>
	public override string Key { get { return "OutOfGoldTutorial"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		var result = gameInstance.GameInputMgr.LastClickCouldNotAfford;
		return result;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return gameUI.GetUIGameObject(GameUI.GameUIType.CurrencyPanel);
	}
}
