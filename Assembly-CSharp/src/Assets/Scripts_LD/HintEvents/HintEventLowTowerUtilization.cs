/// <summary>
/// Marks any tower whose melt ratio in the current game is below 0.2: a ratio of 0.15 qualifies,
/// while 0.2 does not.
/// </summary>
public class HintEventLowTowerUtilization : HintEventBasicWO<LanleVo.Simulation.WOTower> {

	public HintEventLowTowerUtilization(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "LowTowerUtilization"; } }

	public override bool IsValid(LanleVo.Simulation.WOTower tower, GameInstance gameInstance, GameUI gameUI) {
		return tower.MeltRatio(gameInstance.Game) < 0.2;
	}
}
