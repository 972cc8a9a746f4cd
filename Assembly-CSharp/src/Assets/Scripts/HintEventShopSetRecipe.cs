/*
 * Points the player at one of their own recipe altars that has no output good chosen yet.
 * CheckValid finds the altar and keeps it in _tracked, and GetAnchorObject anchors the hint to its
 * scene object, returning null while nothing is tracked.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventShopSetRecipe : HintEvent
{
    private WORecipeAltar _tracked;

    public HintEventShopSetRecipe(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "ShopSetRecipe";
        }
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        if (_tracked != null)
        {
            // Once a recipe is chosen the altar is dropped, so the next check searches for another
            // unset altar.
            if (!string.IsNullOrEmpty(_tracked.GetOutputGoodKey()))
            {
                _tracked = null;
                return false;
            }
            // A missing location, a non-alive state or an open sub window only hides the hint; the
            // altar stays tracked.
            if (_tracked.Loc == null)
            {
                return false;
            }
            if (_tracked.WorldObjectState != WorldObjectState.Alive)
            {
                return false;
            }
            if (Globals.WindowMgr.ShowingSubWindow())
            {
                return false;
            }
            return true;
        }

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
            if (!string.IsNullOrEmpty(altar.GetOutputGoodKey()))
            {
                return false;
            }
            return true;
        }) as WORecipeAltar;

        // A freshly found altar counts as valid at once, without the location, state or window
        // checks of the tracked path.
        if (_tracked != null)
        {
            return true;
        }

        return false;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        if (_tracked == null)
        {
            return null;
        }

        return _tracked.GameObject;
    }
}
