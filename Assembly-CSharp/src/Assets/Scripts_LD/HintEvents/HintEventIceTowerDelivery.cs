/// <summary>
/// Targets an unsatiated ice tower that has a grid cell bordering the local player's creep
/// territory in a cardinal direction, and anchors the hint to that tower.
/// </summary>
public class HintEventIceTowerDelivery : HintEvent {
	LanleVo.Simulation.WOIceTower _tower;
	bool _allSatisfied = false;

	public HintEventIceTowerDelivery(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "IceTowerDeliver"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {

		if(_allSatisfied) { return false; }

		if(_tower == null) {
			// No scan runs while the score updater is processing, because the scan reads that
			// updater's Game.
			if(gameInstance.GameProcessing.ScoreUpdater.IsProcessing) { return false; }
			int myPlayerIndex = gameInstance.LocalPlayer.PlayerIndex;
			var game = gameInstance.GameProcessing.ScoreUpdater.Game;
			// Assumed true until an unsatiated tower turns up; while it stays true, every later
			// check returns false at once.
			_allSatisfied = true;

			foreach(var wo in game.WorldObjectsMgr.AllWorldObjects) {
				var tower = wo as LanleVo.Simulation.WOIceTower;
				if(tower == null) { continue; }

				if(tower.IsSatiated()) { continue; }

				_allSatisfied = false;

				foreach(var cell in tower.TerrainObjectGridCells) {
					var cells = game.World.GetCardinalCells(cell.Loc);
					for(int i = 0; i < cells.Length; i++) {
						if(game.World.CreepGrid.GetPlayerIndex((int)cells[i].Loc.X, (int)cells[i].Loc.Y) == myPlayerIndex) {
							// Looked up again by location in gameInstance.Game, the world that
							// supplies the anchor object.
							_tower = gameInstance.Game.World.GetTerrainObject(tower.Loc) as LanleVo.Simulation.WOIceTower;
							break;
						}
					}

					if(_tower != null) { break; }
				}

				if(_tower != null) { break; }
			}
		}

		// A found tower is kept, and later checks report valid without scanning.
		if(_tower == null) { return false; }
		return true;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return _tower.GameObject;
	}
}
