/// <summary>
/// Finds an ant node that the local player owns, that has a non-negative ID, that is not a tutorial
/// object and that has no movement connection, while one of its four cardinal neighbour cells holds
/// a road. The hint anchors to that node's game object.
/// </summary>
public class HintEventHomeNotFacingRoad : HintEvent {
	LanleVo.Simulation.WOAntNode _current;

	public HintEventHomeNotFacingRoad(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "HomeNotFacingRoad"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		var found = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(
			wo => {
				if(wo.PlayerIndex != gameInstance.LocalPlayer.PlayerIndex) { return false; }
				if(wo.ObjectID < 0) { return false; }
				if(wo.IsTutorialObject) { return false; }
				var antNode = wo as LanleVo.Simulation.WOAntNode;
				if(antNode == null) { return false; }
				if(antNode.MovementConnect.IsConnectedAnywhere()) { return false; }
				var cells = gameInstance.Game.World.GetCardinalCells(antNode.MovementConnect.Loc);
				foreach(var cell in cells) {
					if(cell.TerrainObject is LanleVo.Simulation.WORoad) { return true; }
				}
				return false;
			}
		) as LanleVo.Simulation.WOAntNode;

		if(found == null) { return false; }
		if(found.GameObject == null) { return false; }
		// When the match moves to a different node, this check clears the remembered node and
		// returns false. The next check then adopts the new node.
		if(_current != null && _current != found) {
			_current = null;
			return false;
		}

		_current = found;
		return true;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return _current.GameObject;
	}
}
