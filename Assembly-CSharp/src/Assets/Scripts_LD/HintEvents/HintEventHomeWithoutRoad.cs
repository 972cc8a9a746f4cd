/// <summary>
/// Marks any ant node whose movement connection links to nothing. Choosing and walking the nodes is
/// left to the generic base.
/// </summary>
public class HintEventHomeWithoutRoad : HintEventBasicWO<LanleVo.Simulation.WOAntNode> {

	public HintEventHomeWithoutRoad(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "HomeWithoutRoad"; } }

	public override bool IsValid(LanleVo.Simulation.WOAntNode antNode, GameInstance gameInstance, GameUI gameUI) {
		return !antNode.MovementConnect.IsConnectedAnywhere();
	}
}
