/// <summary>
/// Tracks one recipe altar of the local player that is neither frozen nor a ghost and whose first
/// good has a game object, and anchors the hint to that good. While an altar is tracked, the hint
/// stays valid as long as the altar holds the same first good and has a location. A changed good
/// drops the tracking and returns false for that check, and the next check searches again.
/// </summary>
public class HintEventShopCraftedItem : HintEvent {
	LanleVo.Simulation.WORecipeAltar _tracked;
	LanleVo.Simulation.Good _trackedGood;

	public HintEventShopCraftedItem(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "ShopCraftedItem"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(_tracked != null) {
			if(_tracked.GetGood(0) != _trackedGood) { _tracked = null; _trackedGood = null; return false; }
			if(_tracked.Loc == null) { return false; }
			return true;
		}

		_tracked = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(
			wo => {
				if(wo.PlayerIndex != gameInstance.LocalPlayer.PlayerIndex) { return false; }
				var altar = wo as LanleVo.Simulation.WORecipeAltar;
				if(altar == null) { return false; }
				if(altar.IsFrozen()) { return false; }
				if(altar.IsGhost) { return false; }
				if(altar.GetGood(0) == null) { return false; }
				if(altar.GetGood(0).GameObject == null) { return false; }
				return true;
			}
		) as LanleVo.Simulation.WORecipeAltar;

		if(_tracked != null) {
			_trackedGood = _tracked.GetGood(0);
			return true;
		}

		return false;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		if(_trackedGood == null) { return null; }
		return _trackedGood.GameObject;
	}
}
