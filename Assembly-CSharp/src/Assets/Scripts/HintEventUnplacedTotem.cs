/*
 * A hint whose validity and anchor come straight from stored fields: CheckValid returns
 * _lastValidResult without computing anything, and GetAnchorObject looks up the resource button
 * for _currentKey.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventUnplacedTotem : HintEvent
{
    private string _currentKey;
    private bool _lastValidResult;
    private int _lastPlayerChangeMarker = -1;

    public HintEventUnplacedTotem(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "UnplacedTotem";
        }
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
