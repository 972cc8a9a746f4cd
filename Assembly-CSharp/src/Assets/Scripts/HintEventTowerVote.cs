/*
 * Looks for an unsatisfied ice tower that borders creep belonging to a player who is offline, then
 * picks that offline player's alive tower nearest to it as the hint anchor. CheckValid keeps the
 * ice tower in _badIceTower across calls, rechecking its four neighbouring cells while it stays
 * unsatisfied and searching again once it is null or satisfied. _badPlayerIndex carries the owner
 * found in that check into the tower search, and _badTower is recomputed on every call and read by
 * GetAnchorObject.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventTowerVote : HintEvent
{
    private WOTower _badTower;
    private WOIceTower _badIceTower;
    private int _badPlayerIndex;

    public HintEventTowerVote(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "TowerVote";
        }
    }

    /// <summary>
    /// A cell counts only when it has an owner (index 0 or above) and that owner's Players entry is
    /// not online.
    /// </summary>
    private bool OwnedByOfflinePlayer(CreepGridCell cell, Game game)
    {
        if (cell.PlayerIndex < 0)
        {
            return false;
        }
        if (game.Players[cell.PlayerIndex].IsOnline)
        {
            return false;
        }
        return true;
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        CreepGrid grid = gameInstance.Game.World.CreepGrid;

        // Check to see if already showing
        if (_badIceTower == null || _badIceTower.IsSatiated())
        {
            _badIceTower = null;

            // Search for an eligible target
            foreach (WorldObject wo in gameInstance.Game.WorldObjectsMgr.AllWorldObjects)
            {
                WOIceTower iceTower = wo as WOIceTower;
                if (iceTower == null)
                {
                    continue;
                }
                if (iceTower.IsSatiated())
                {
                    continue;
                }

                int numBadCells = 0;
                // The four cardinal neighbours of the tower's location, cast to int, are checked
                // at x-1, y-1, x+1 and y+1 in that order; when several are offline-owned, the last
                // one checked sets _badPlayerIndex.
                CreepGridCell cell = grid.GetCell((int)iceTower.Loc.X - 1, (int)iceTower.Loc.Y);
                if (OwnedByOfflinePlayer(cell, gameInstance.Game))
                {
                    numBadCells++;
                    _badPlayerIndex = cell.PlayerIndex;
                }
                cell = grid.GetCell((int)iceTower.Loc.X, (int)iceTower.Loc.Y - 1);
                if (OwnedByOfflinePlayer(cell, gameInstance.Game))
                {
                    numBadCells++;
                    _badPlayerIndex = cell.PlayerIndex;
                }
                cell = grid.GetCell((int)iceTower.Loc.X + 1, (int)iceTower.Loc.Y);
                if (OwnedByOfflinePlayer(cell, gameInstance.Game))
                {
                    numBadCells++;
                    _badPlayerIndex = cell.PlayerIndex;
                }
                cell = grid.GetCell((int)iceTower.Loc.X, (int)iceTower.Loc.Y + 1);
                if (OwnedByOfflinePlayer(cell, gameInstance.Game))
                {
                    numBadCells++;
                    _badPlayerIndex = cell.PlayerIndex;
                }
                // The first ice tower in AllWorldObjects with at least one such neighbour is taken
                // and the search stops.
                if (numBadCells >= 1)
                {
                    _badIceTower = iceTower;
                    break;
                }
            }
        }
        else
        {
            // Verify current target
            int numBadCells = 0;
            CreepGridCell cell = grid.GetCell((int)_badIceTower.Loc.X - 1, (int)_badIceTower.Loc.Y);
            if (OwnedByOfflinePlayer(cell, gameInstance.Game))
            {
                numBadCells++;
                _badPlayerIndex = cell.PlayerIndex;
            }
            cell = grid.GetCell((int)_badIceTower.Loc.X, (int)_badIceTower.Loc.Y - 1);
            if (OwnedByOfflinePlayer(cell, gameInstance.Game))
            {
                numBadCells++;
                _badPlayerIndex = cell.PlayerIndex;
            }
            cell = grid.GetCell((int)_badIceTower.Loc.X + 1, (int)_badIceTower.Loc.Y);
            if (OwnedByOfflinePlayer(cell, gameInstance.Game))
            {
                numBadCells++;
                _badPlayerIndex = cell.PlayerIndex;
            }
            cell = grid.GetCell((int)_badIceTower.Loc.X, (int)_badIceTower.Loc.Y + 1);
            if (OwnedByOfflinePlayer(cell, gameInstance.Game))
            {
                numBadCells++;
                _badPlayerIndex = cell.PlayerIndex;
            }
            if (numBadCells < 1)
            {
                _badIceTower = null;
            }
        }

        // The anchor is rebuilt on every call from the current ice tower and owner, so a stale
        // tower never survives a call.
        _badTower = null;
        if (_badIceTower != null)
        {
            // Nearest by squared distance, which ranks the same as true distance; only a strictly
            // smaller value replaces the best, so ties keep the earlier tower. E.g. towers at
            // squared distances 9 and 4 give the one at 4.
            float bestDistSq = float.MaxValue;
            foreach (WorldObject wo in gameInstance.Game.WorldObjectsMgr.AllWorldObjects)
            {
                WOTower tower = wo as WOTower;
                if (tower == null)
                {
                    continue;
                }
                if (wo.WorldObjectState != WorldObjectState.Alive)
                {
                    continue;
                }
                if (tower.PlayerIndex != _badPlayerIndex)
                {
                    continue;
                }

                float distSq = _badIceTower.Loc.DistanceSquared(tower.Loc);
                if (distSq < bestDistSq)
                {
                    bestDistSq = distSq;
                    _badTower = tower;
                }
            }
        }

        // No ice tower, or no alive tower of that player, leaves _badTower null and the hint
        // invalid.
        return (_badTower != null);
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return _badTower.GameObject;
    }
}
