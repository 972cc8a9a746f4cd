/// <summary>
/// Validity is whatever _lastValidResult holds, and that field starts false. The hint has no anchor
/// and returns null.
/// </summary>
public class HintEventLowOnResources : HintEvent {
	bool _lastValidResult = false;
	float _timeMadeValid = 0f;
	int _lastPlayerChangeMarker = -1;

	public HintEventLowOnResources(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "LowOnResources"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		return _lastValidResult;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return null;
	}
}
