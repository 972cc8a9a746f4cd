/*
 * Goal to deliver to an ice tower, with a beam highlighting the nearest unsatisfied one. OnShow
 * chooses the tower and starts its beam, keeping its renderer in _glowingTower. CheckComplete
 * fades that beam once any satisfied ice tower records the local player as its dropoff player,
 * then sets _completed, which stops later OnShow calls from highlighting again.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintGoalDeliverIceTower : HintGoal
{
    private WORenderIceTotem _glowingTower;
    private bool _completed;

    public HintGoalDeliverIceTower(HintDescMgr hintDescMgr)
           : base(hintDescMgr)
    {
    }

    /// <summary>
    /// Not sealed, so a subclass can supply its own Key and description while reusing this
    /// behaviour.
    /// </summary>
    public override string Key
    {
        get
        {
            return "DeliverIceTower";
        }
    }
    
    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        WODesc wodesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);

        return string.Format(HintGoalDesc.Text, wodesc.DisplayName);
    }

    protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
    {
        int playerIndex = (int)gameInstance.LocalPlayer.PlayerIndex;
        foreach (WorldObject wo in gameInstance.Game.WorldObjectsMgr.AllWorldObjects)
        {
            WOIceTower iceTower = wo as WOIceTower;
            if (iceTower == null)
            {
                continue;
            }

            if (!iceTower.IsSatiated())
            {
                continue;
            }

            if (iceTower.DropoffPlayerIndex != playerIndex)
            {
                continue;
            }

            // If no beam was ever started, the goal still completes without fading anything.
            if (_glowingTower != null)
            {
                _glowingTower.FadeOutBeam();
            }
            _completed = true;
            return true;
        }

        return false;
    }

    public override void OnShow()
    {
        // Each lookup below can end OnShow quietly with no highlight.
        if (Globals.GameInstance == null || _completed)
        {
            return;
        }

        Game game = Globals.GameInstance.Game;
        if (game == null)
        {
            return;
        }

        Player localPlayer = Globals.GameInstance.LocalPlayer;
        if (localPlayer == null)
        {
            return;
        }

        WorldLoc baseLoc = localPlayer.GetBaseLoc(game);
        if (baseLoc == null)
        {
            return;
        }

        WOIceTower closestTower = null;
        float closestDistSq = float.MaxValue;
        foreach (WorldObject wo in game.WorldObjectsMgr.AllWorldObjects)
        {
            WOIceTower iceTower = wo as WOIceTower;
            if (iceTower == null)
            {
                continue;
            }
            WORenderIceTotem totemRenderer = iceTower.GameObject.GetComponent<WORenderIceTotem>();
            // Towers whose renderer has already been satisfied are left out of the choice.
            if (totemRenderer.HasBeenSatisfied())
            {
                continue;
            }

            float distSq = iceTower.Loc.DistanceSquared(baseLoc);

            // A tower touching the local player's creep on any cardinal side of any of its cells
            // gets distance 0, so it beats towers measured by distance to the base. E.g. a tower
            // at squared distance 100 loses to one at 400 when the latter borders the player's
            // creep.
            foreach (TerrainObjectGridCell terrainObjCell in iceTower.TerrainObjectGridCells)
            {
                TerrainObjectGridCell[] adjacentCells = game.World.GetCardinalCells(terrainObjCell.Loc);
                for (int i = 0; i < adjacentCells.Length; i++)
                {
                    if (game.World.CreepGrid.GetPlayerIndex((int)adjacentCells[i].Loc.X, (int)adjacentCells[i].Loc.Y) == localPlayer.PlayerIndex)
                    {
                        distSq = 0f;
                    }
                }
            }

            // Strict comparison keeps the earlier tower on ties, so among several bordering towers
            // the first in AllWorldObjects wins.
            if (distSq < closestDistSq)
            {
                closestDistSq = distSq;
                closestTower = iceTower;
            }
        }

        if (closestTower == null)
        {
            return;
        }

        WORenderIceTotem renderIceTotem = closestTower.GameObject.GetComponent<WORenderIceTotem>();
        if (renderIceTotem != null)
        {
            renderIceTotem.PlayBeamAnim(true);
        }
        // The renderer is stored even when null, so CheckComplete only fades a beam that was
        // actually started.
        _glowingTower = renderIceTotem;
    }
}
