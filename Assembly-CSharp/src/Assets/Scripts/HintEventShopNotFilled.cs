/*
 * Tracks one of the local player's recipe altars that has crafted nothing yet, and treats it as a
 * hint target only while no new ingredient has arrived within the game cycle in which tracking
 * began. CheckValid picks the altar and keeps _tracked, _lastNumInputs and _currTrackedCycled in
 * step. SmallText lists the altar's required ingredients with counts, and GetAnchorObject points
 * at the altar's scene object, so both read whatever state CheckValid last left.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleVo.Simulation;

public class HintEventShopNotFilled : HintEvent
{
    private WORecipeAltar _tracked;
    /// <summary>
    /// Ingredients delivered as of the last check; a rise above this hides the hint for that check
    /// and becomes the new baseline.
    /// </summary>
    private int _lastNumInputs;
    /// <summary>
    /// Game cycle in which _tracked was picked; the hint lapses as soon as the game reaches a
    /// different cycle.
    /// </summary>
    private int _currTrackedCycled;

    public HintEventShopNotFilled(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "ShopNotFilled";
        }
    }

    public override string SmallText
    {
        get
        {
            string returnText = string.Empty;

            if (_tracked != null)
            {
                // Build unduplicated ingredients list
                Dictionary<string, int> ingredients = new Dictionary<string, int>();
                // Each required ingredient slot counts once, so a recipe needing wood, wood and
                // stone yields wood=2 and stone=1, shown as "2 <wood name>, 1 <stone name>".
                for (int i = 0; i < _tracked.NumIngredientsRequired(); i++)
                {
                    RecipeAltarIngredient ingredient = _tracked.GetIngredient(i);
                    string goodKey = ingredient.GoodKey;
                    if (ingredients.ContainsKey(goodKey))
                    {
                        ingredients[goodKey]++;
                    }
                    else
                    {
                        ingredients[goodKey] = 1;
                    }
                }

                bool hasSomething = false;
                foreach (KeyValuePair<string, int> pair in ingredients)
                {
                    // Get desc package
                    GoodDescPackage descPkg = Globals.GameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(pair.Key);
                    // Goods without a description package are left out, and because hasSomething
                    // only turns true after an entry is written, no stray separator appears for
                    // them.
                    if (descPkg == null)
                    {
                        continue;
                    }

                    // Separator
                    if (hasSomething)
                    {
                        returnText += ", ";
                    }
                    hasSomething = true;

                    // Add to returnText
                    returnText += string.Format("{0} {1}", pair.Value, descPkg.DisplayName);
                }
            }

            return returnText;
        }
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        if (_tracked != null)
        {
            if (_tracked.CraftedGoodsCount > 0 || _tracked.WorldObjectState != WorldObjectState.Alive)
            {
                _tracked = null;
                return false;
            }
            // A new delivery moves the baseline and hides the hint for this check; the next check
            // with no further delivery can show it again.
            if (_tracked.NumIngredientsDelivered() > _lastNumInputs)
            {
                _lastNumInputs = _tracked.NumIngredientsDelivered();
                return false;
            }
            if (_currTrackedCycled != gameInstance.Game.GameCycle)
            {
                _tracked = null;
                return false;
            }
            if (_tracked.Loc == null)
            {
                return false;
            }
            return true;
        }

        // With nothing tracked, the first own altar that is not frozen, not a ghost, has crafted
        // nothing and has a scene object becomes the target.
        _tracked = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find((WorldObject wo) =>
        {
            if (wo.PlayerIndex != gameInstance.LocalPlayer.PlayerIndex)
            {
                return false;
            }
            WORecipeAltar altar = wo as WORecipeAltar;
            if (altar == null)
            {
                return false;
            }
            if (altar.IsFrozen())
            {
                return false;
            }
            if (altar.IsGhost)
            {
                return false;
            }
            if (altar.CraftedGoodsCount > 0)
            {
                return false;
            }
            if (altar.GameObject == null)
            {
                return false;
            }

            return true;
        }) as WORecipeAltar;

        if (_tracked == null)
        {
            _tracked = null;
            return false;
        }

        // Picking a target still returns false, so the hint first shows on a later check once the
        // cycle and delivery baseline are recorded. E.g. picked in cycle 5 with 1 delivered: a
        // check with 2 delivered returns false and moves the baseline to 2; a later check still in
        // cycle 5 returns true; the first check in cycle 6 drops the altar and searches again.
        _currTrackedCycled = gameInstance.Game.GameCycle;
        _lastNumInputs = _tracked.NumIngredientsDelivered();
        return false;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return _tracked.GameObject;
    }
}
