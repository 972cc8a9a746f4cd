/// <summary>
/// Caches its answer per value of the local player's change counter and recomputes only when the
/// counter moves. The recomputation sets the answer to false, and the hint has no anchor.
/// </summary>
public class HintEventNeedToVote : HintEvent {
	bool _lastValidResult = false;
	int _lastPlayerChangeMarker = -1;

	public HintEventNeedToVote(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "NeedToVote"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter) {
			return _lastValidResult;
		}

		_lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;
		_lastValidResult = false;

		return _lastValidResult;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return null;
	}
}
