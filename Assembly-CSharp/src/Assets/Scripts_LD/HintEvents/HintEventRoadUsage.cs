/*
 * Suggests a path blueprint that the local player can afford and has not bought yet, anchoring the
 * hint on that resource's button. A full scan runs only when the local player's change counter
 * changes. Otherwise the cached answer is returned, after a test that clears it if a path-type
 * button is currently selected. The scan gives up if any path resource is held with a nonzero
 * count. It then tries the basic blueprint keys and, failing that, the game's resource list.
 */
using LanleVo.Simulation;

public class HintEventRoadUsage : HintEvent {

	/// <summary>
	/// Answer from the last scan, which CheckForSelected can later clear.
	/// </summary>
	bool _lastValidResult;
	/// <summary>
	/// Key of the anchored button; null when the hint is not valid.
	/// </summary>
	string _currKey;
	/// <summary>
	/// Counter value at the last scan; -1 makes the first check scan.
	/// </summary>
	int _lastPlayerChangeMarker = -1;

	public HintEventRoadUsage(LanleVo.Simulation.HintDescMgr hintDescMgr) : base(hintDescMgr) { }

	public sealed override string Key { get { return "RoadUsage"; } }

	/// <summary>
	/// Clears the cached answer when the selected button's description has the path type. An empty
	/// selection or a key with no description leaves it alone.
	/// </summary>
	void CheckForSelected(GameInstance gameInstance, GameUI gameUI) {
		string selectedResourceButton = gameUI.GetSelectedResourceButton();
		if(string.IsNullOrEmpty(selectedResourceButton)) { return; }

		var selectedResourceDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(selectedResourceButton, gameInstance.LocalPlayer.PlayerIndex);
		if(selectedResourceDesc == null) { return; }

		if(selectedResourceDesc.Type == "wotype_path") {
			_lastValidResult = false;
		}
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI) {
		if(_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter) {
			if(_lastValidResult) {
				CheckForSelected(gameInstance, gameUI);
			}
			return _lastValidResult;
		}

		_lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;
		_lastValidResult = false;
		_currKey = null;

		foreach(var pair in gameInstance.LocalPlayer.PurchasedResourceSet.RawResources) {
			if(pair.Value == 0) { continue; }
			var wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(pair.Key, gameInstance.LocalPlayer.PlayerIndex);
			if(wodesc.Type != "wotype_path") { continue; }
			// Purchased... so don't need to advertise.
			_lastValidResult = false;
			_currKey = null;
			return _lastValidResult;
		}

		// At end:
		foreach(var key in gameInstance.Game.Config.WODescMgr.GetBasicBlueprintKeys(RulesVersion.SharedAltarsAndJunk)) {
			var wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(key, gameInstance.LocalPlayer.PlayerIndex);
			if(wodesc.Type != "wotype_path") { continue; }
			if(!gameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(
				gameInstance.LocalPlayer.GetCurrentResourceCost(gameInstance.Game, wodesc.Key, true),
				gameInstance.LocalPlayer.PlayerIndex
			)) { continue; }
			
			_currKey = wodesc.Key;
			_lastValidResult = true;
		}
		// The resource list is consulted only if no basic blueprint passed.
		if(!_lastValidResult) {
			foreach(var key in gameInstance.PrinceDescription.ResourcesInGame) {
				var wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(key, gameInstance.LocalPlayer.PlayerIndex);
				if(wodesc.Type != "wotype_path") { continue; }
				if(!gameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(
					gameInstance.LocalPlayer.GetCurrentResourceCost(gameInstance.Game, wodesc.Key, true),
					gameInstance.LocalPlayer.PlayerIndex
				)) { continue; }
				
				_currKey = wodesc.Key;
				_lastValidResult = true;
			}
		}

		// Tested after the scan so that a path button already selected hides the hint on this same
		// check.
		CheckForSelected(gameInstance, gameUI);

		// Keeps the key null whenever the answer ended false, including when CheckForSelected
		// cleared it.
		if(!_lastValidResult) {
			_currKey = null;
		}
		return _lastValidResult;
	}

	public override UnityEngine.GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI) {
		return gameUI.GetUIGameObject(GameUI.GameUIType.SpecificResourceButton, _currKey);
	}
}
