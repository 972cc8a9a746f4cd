/// <summary>
/// Reuses the unaffordable-click check under the key OutOfGold. Each reset also opens the tip
/// window and sets it to the OutOfGold entry.
/// </summary>
public class HintEventOutOfGold2 : HintEventOutOfGold {

	public HintEventOutOfGold2(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public override string Key { get { return "OutOfGold"; } }

	public override void Reset(ResetType resetType) {
		base.Reset(resetType);

		var window = Globals.WindowMgr.ShowSubWindow("TipWindow") as WelcomeAndTips;
		if(window != null) { window.SetToKey("OutOfGold", true); }
	}
}
