/*
 * Decides whether to prompt the local player to buy a blank recipe altar, and which resource
 * button to anchor that prompt to. CheckValid recomputes only when the local player's
 * ChangeCounter moves, caching the answer in _lastValidResult and the button key in _currKey,
 * which GetAnchorObject reads. The prompt is off once any altar has been purchased, on when an
 * altar from the basic blueprints or the prince description is affordable, and off again if an
 * altar button is selected at recompute time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleVo.Simulation;

public class HintEventShopUsage : HintEvent
{
    private bool _lastValidResult;
    private string _currKey;
    /// <summary>
    /// -1 marks that nothing is cached yet, so the first call recomputes unless ChangeCounter
    /// itself equals -1.
    /// </summary>
    private int _lastPlayerChangeMarker = -1;

    public HintEventShopUsage(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "ShopUsage";
        }
    }

    /// <summary>
    /// Turns the result off when the selected resource button is a blank recipe altar, so the
    /// prompt does not show while that button is selected; an empty selection or an unknown key
    /// leaves the result as it is.
    /// </summary>
    private void CheckForSelected(GameInstance gameInstance, GameUI gameUI)
    {
        string key = gameUI.GetSelectedResourceButton();
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        WODesc wo = gameInstance.Game.Config.WODescMgr.GetWODesc(key, gameInstance.LocalPlayer.PlayerIndex);
        if (wo == null)
        {
            return;
        }

        if (wo.Type == "wotype_blank_recipe_altar")
        {
            _lastValidResult = false;
        }
    }
    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        // Same counter as last time: the cached answer is returned without rescanning, and
        // CheckForSelected is not run again.
        if (_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter)
        {
            return _lastValidResult;
        }
        _lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;

        _lastValidResult = false;
        _currKey = null;

        // Check for purchased
        foreach (KeyValuePair<string, int> pair in gameInstance.LocalPlayer.PurchasedResourceSet.RawResources)
        {
            // Zero counts are skipped; a nonzero count of any blank recipe altar ends the prompt
            // at once.
            if (pair.Value == 0)
            {
                continue;
            }

            WODesc wo = gameInstance.Game.Config.WODescMgr.GetWODesc(pair.Key, gameInstance.LocalPlayer.PlayerIndex);
            if (wo.Type != "wotype_blank_recipe_altar")
            {
                continue;
            }

            _lastValidResult = false;
            _currKey = null;
            return _lastValidResult;
        }

        // Check for basic blueprints
        foreach (string key in gameInstance.Game.Config.WODescMgr.GetBasicBlueprintKeys(RulesVersion.SharedAltarsAndJunk))
        {
            WODesc wo = gameInstance.Game.Config.WODescMgr.GetWODesc(key, gameInstance.LocalPlayer.PlayerIndex);
            if (wo.Type != "wotype_blank_recipe_altar")
            {
                continue;
            }

            // An altar the player cannot afford is skipped. When several altars match, the last
            // affordable key in the list is the one kept.
            if (!gameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(
                gameInstance.LocalPlayer.GetCurrentResourceCost(gameInstance.Game, wo.Key, true), gameInstance.LocalPlayer.PlayerIndex))
            {
                continue;
            }
            _currKey = wo.Key;
            _lastValidResult = true;
        }

        // Check for prince desc
        if (!_lastValidResult)
        {
            foreach (string key in gameInstance.PrinceDescription.ResourcesInGame)
            {
                WODesc wo = gameInstance.Game.Config.WODescMgr.GetWODesc(key, gameInstance.LocalPlayer.PlayerIndex);
                if (wo.Type != "wotype_blank_recipe_altar")
                {
                    continue;
                }

                if (!gameInstance.LocalPlayer.CurrencySetPlayer.HasSufficient(
                    gameInstance.LocalPlayer.GetCurrentResourceCost(gameInstance.Game, wo.Key, true), gameInstance.LocalPlayer.PlayerIndex))
                {
                    continue;
                }
                _currKey = wo.Key;
                _lastValidResult = true;
            }
        }

        CheckForSelected(gameInstance, gameUI);

        // Clears the anchor key both when nothing was affordable and when CheckForSelected turned
        // the result off.
        if (!_lastValidResult)
        {
            _currKey = null;
        }
        return _lastValidResult;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return gameUI.GetUIGameObject(GameUI.GameUIType.SpecificResourceButton, _currKey);
    }
}
