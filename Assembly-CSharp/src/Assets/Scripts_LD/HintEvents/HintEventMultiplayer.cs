/*
 * When more than one player is active, picks another player's index and anchors the hint to that
 * player's nav pointer.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventMultiplayer : HintEvent {
	int _playerIndex;

	public HintEventMultiplayer(HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "Multiplayer"; } }

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(gameInstance.Game.GetNumActivePlayers() == 1) { return false; }
		foreach(var player in gameInstance.Game.Players) {
			// Indices of zero or below and the local player's index are skipped; the first player
			// that remains is chosen.
			if(player.PlayerIndex <= 0) { continue; }
			if(player.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex) { continue; }
			_playerIndex = player.PlayerIndex;
			break;
		}
		return true;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		NavPointer nav = gameInstance.NavPointerMgr.GetNavPointer(_playerIndex);
		if(nav == null) { return null; }
		return nav.gameObject;
	}
}
