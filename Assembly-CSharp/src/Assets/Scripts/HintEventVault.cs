/*
 * Prompts use of the vault button when the local player holds none of the resources listed in the
 * prince description. The answer is cached in _lastValidResult and recomputed only when the local
 * player's ChangeCounter moves.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventVault : HintEvent
{
    private bool _lastValidResult;
    private int _lastPlayerChangeMarker = -1;

    public HintEventVault(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "Vault";
        }
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        if (_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter)
        {
            return _lastValidResult;
        }
        _lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;

        // Starts as true and is turned off as soon as the player has any such resource.
        _lastValidResult = true;
        if (gameInstance.LocalPlayer.HasAnyResourcesInPrinceDesc(gameInstance.Game))
        {
            _lastValidResult = false;
        }

        return _lastValidResult;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return gameUI.GetUIGameObject(GameUI.GameUIType.VaultButton);
    }
}
