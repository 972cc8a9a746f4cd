/*
 * Returns the cached _lastValidResult as its validity and anchors on the game UI's specific
 * resource button chosen by _currentKey.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventFirstTotem : HintEvent
{
	public sealed override string Key
	{
		get { return "FirstTotem"; }
	}

	private string _currentKey;
	private bool _lastValidResult;
	private int _lastPlayerChangeMarker = -1;

	public HintEventFirstTotem(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{	
		return _lastValidResult;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return gameUI.GetUIGameObject(GameUI.GameUIType.SpecificResourceButton, _currentKey);
	}
}
