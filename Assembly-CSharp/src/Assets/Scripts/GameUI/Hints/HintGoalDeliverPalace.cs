/*
 * Defines tutorial goals that HintMgr works through in order. Each goal has a Key, display text
 * built from HintGoalDesc.Text and ParamList, and a completion test. Delivery goals attach a
 * dropoff handler to the local player's base store and count matching goods. Placement goals count
 * finished objects of one type. Territory goals look at creep-grid owners next to ice towers, and
 * income and recipe goals read the score and the recipe altars.
 */
using System;
using System.Linq;
using LanleVo.Simulation;

/// <summary>
/// Goal for delivering "x" of good "y" to the local player's palace.
/// </summary>
public abstract class HintGoalDeliverPalace : HintGoal
{
	/// <summary>
	/// Stays null until DisplayText first runs SetDeliverKey. After that it is a concrete good key
	/// or a GoodType name, which OnDropoff compares each dropped good against.
	/// </summary>
	private string _deliverKey;
	/// <summary>
	/// The base store is looked up lazily in CheckComplete so OnDropoff is registered once. It is
	/// reset to null on completion, after the handler is removed.
	/// </summary>
	private WOSellStore _palace;
	/// <summary>
	/// Protected so a subclass constructor can start the count above zero.
	/// </summary>
	protected int _numDelivered;
	/// <summary>
	/// The last CurrCycleIncrementAcrossPhases value seen, used to detect the cycle counter moving
	/// backwards.
	/// </summary>
	private int _lastCycle;

	public HintGoalDeliverPalace(HintDescMgr hintDescMgr)
		: base(hintDescMgr)
	{
	}
	/// <summary>
	/// Runs its body only while the key is null or empty, so the ParamList lookup and any
	/// good-source resolution happen once per goal instance.
	/// </summary>
	private void SetDeliverKey(GameInstance gameInstance)
	{
		if(string.IsNullOrEmpty(_deliverKey))
		{
		    _deliverKey = HintGoalDesc.ParamList[0];	// first param is the delivery key
			WODesc woDesc = null;
			// For example, ParamList[0] "major_good" becomes the GivesKey of the harvesting desc
			// of the player's MajorGoodSource. If no WODesc is found, the literal string stays as
			// the key.
			if(_deliverKey == "major_good")
				{
				woDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(gameInstance.LocalPlayer.MajorGoodSource , gameInstance.LocalPlayer.PlayerIndex);
				}
			if(_deliverKey == "minor_good")
				{
				woDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(gameInstance.LocalPlayer.MinorGoodSource , gameInstance.LocalPlayer.PlayerIndex);
				}
			if(woDesc != null)
				{
				    _deliverKey = woDesc.HarvestingDesc.GivesKey;
				}
		}
	}

	public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
	{
	    SetDeliverKey(gameInstance);
		string deliverKeyText = string.Empty;
		// If no package matches the key, the good-name placeholder is formatted as an empty
		// string.
		GoodDescPackage goodPackage = gameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(_deliverKey);
		if(goodPackage != null)
		{
		    deliverKeyText = goodPackage.DisplayName;
		}
		int deliverValue = 0;
		// A missing or non-numeric count shows as 0 here. CheckComplete reads the same parameter
		// with int.Parse instead.
		int.TryParse(HintGoalDesc.ParamList[1], out deliverValue);
		// Placeholder {0} is the good's display name and {1} is the required count.
		return string.Format(HintGoalDesc.Text, deliverKeyText, deliverValue);
	}

	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
		if(_palace == null)
		{
			WorldLoc palaceLoc = gameInstance.LocalPlayer.GetBaseLoc(gameInstance.Game);
			_palace = gameInstance.Game.World.GetTerrainObject(palaceLoc) as WOSellStore;
			_palace.AddDropoffHandler(OnDropoff);
		}

		// With ParamList[1] "3", the third matching dropoff completes the goal. The handler is
		// unregistered and the cached store dropped before returning true.
		if(_numDelivered >= int.Parse(HintGoalDesc.ParamList[1]))
		{
			_palace.RemoveDropoffHandler(OnDropoff);
			_palace = null;
			return true;
		}

		// For example, if the last seen cycle was 500 and the current one is 12, the count goes
		// back to 0. This also wipes the starting value of 1 set by HintGoalDeliverMoreGood.
		if(_lastCycle > gameInstance.Game.CurrCycleIncrementAcrossPhases)
		{
			_numDelivered = 0;	// they never got the score so this must be a new game, reset
		}
		_lastCycle = gameInstance.Game.CurrCycleIncrementAcrossPhases;
		return false;
	}

	private void OnDropoff(Good good)
	{
	    // A good counts if its own key or the string form of its GoodType equals the key, so the
	    // parameter can name one good or a whole type.
	    if(good.GoodDesc.Key == _deliverKey || good.GoodDesc.GoodType.ToString() == _deliverKey)
		{
		    _numDelivered++;
		}
	}
}

/// <summary>
/// Adds only a Key. All counting and display behaviour comes from the base class.
/// </summary>
public class HintGoalDeliverGood : HintGoalDeliverPalace
{
    public HintGoalDeliverGood(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
        get { return "DeliverGood"; }
    }
}

/// <summary>
/// Starts with one delivery already counted, so a required count of 3 completes after two more
/// dropoffs.
/// </summary>
public class HintGoalDeliverMoreGood : HintGoalDeliverPalace
{
    public HintGoalDeliverMoreGood(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	    // they already have the default score
		_numDelivered = 1;
	}

	public override sealed string Key
	{
        get { return "DeliverMoreGood"; }
    }
}

public class HintGoalDeliverCraft : HintGoalDeliverPalace
{
    public HintGoalDeliverCraft(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
    	get { return "DeliverCraft"; }
	}
}

public class HintGoalIceTowerTerritory : HintGoal
{
    public HintGoalIceTowerTerritory(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
	    get { return "IceTowerTerritory"; }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        return HintGoalDesc.Text;
	}

	/// <summary>
	/// Completes when any creep-grid cell cardinally adjacent to any cell of any ice tower belongs
	/// to the local player. The tower's own owner is not checked, and every world object is scanned
	/// on each call.
	/// </summary>
	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
	    int playerIndex = gameInstance.LocalPlayer.PlayerIndex;

		Game game = gameInstance.Game;
		foreach (WorldObject wo in game.WorldObjectsMgr.AllWorldObjects)
		{
		    WOIceTower iceTower = wo as WOIceTower;
			if(iceTower == null)
			    continue;			

			// if we have land within one grid around the descriptor, we're done
			foreach (TerrainObjectGridCell tileRef in iceTower.TerrainObjectGridCells)
			{
			    TerrainObjectGridCell[] cardinalDirs = game.World.GetCardinalCells(tileRef.Loc);
				for(int i = 0; i < cardinalDirs.Length; i++)
				{
				    // Cell locations are truncated to ints to index the creep grid.
				    if(game.World.CreepGrid.GetPlayerIndex((int)cardinalDirs[i].Loc.X, (int)cardinalDirs[i].Loc.Y) == playerIndex)
					{
					    return true;
					}
				}
			}

		}
		return false;
	}
}

public abstract class HintGoalPlaceWorldObject : HintGoal
{
    public HintGoalPlaceWorldObject(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	/// <summary>
	/// ParamList[0] is a WODesc key and ParamList[1] the count. Both feed the {0} name and {1}
	/// count placeholders.
	/// </summary>
	public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
	{
	    WODesc roadDesc = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
		int maxNeeded = int.Parse(HintGoalDesc.ParamList[1]);
		return string.Format(HintGoalDesc.Text, roadDesc.DisplayName, maxNeeded);
	}

	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
		// Counts the local player's objects with the given desc key that have a GameObject and are
		// not ghosts. With "5" required, four built roads plus one ghost still return false.
		int count = gameInstance.Game.WorldObjectsMgr.AllWorldObjects.Count((wo) => wo != null && wo.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex && wo.WODesc.Key == HintGoalDesc.ParamList[0] && wo.GameObject != null && ! wo.IsGhost);
		int maxNeeded = int.Parse(HintGoalDesc.ParamList[1]);
		return count >= maxNeeded;
	}
}

public class HintGoalPlaceRoad : HintGoalPlaceWorldObject
{
    public HintGoalPlaceRoad(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
        get { return "PlaceRoad"; }
    }
}

public class HintGoalPlaceHouse : HintGoalPlaceWorldObject
{
    public HintGoalPlaceHouse(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
        get { return "PlaceHouse"; }
    }
}

public class HintGoalPlaceShop : HintGoalPlaceWorldObject
{
    public HintGoalPlaceShop(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override sealed string Key
	{
        get { return "PlaceShop"; }
    }
}

/// <summary>
/// Reuses the parent's DisplayText parameters, but replaces the placement count with the ice-tower
/// territory test.
/// </summary>
public class HintGoalPlaceFireTower : HintGoalPlaceWorldObject
{
    public HintGoalPlaceFireTower( HintDescMgr hintDescMgr ) : base( hintDescMgr )
    {
    }

    public override string Key
    {
        get { return "PlaceFireTower"; }
    }

	/// <summary>
	/// The render component whose beam OnShow turned on; CheckComplete fades it out on completion.
	/// </summary>
	private WORenderIceTotem _glowingTower;
	/// <summary>
	/// Once set, OnShow no longer moves the camera or restarts the beam.
	/// </summary>
	private bool _completed;

    /// <summary>
    /// Quietly does nothing if the game instance, game, local player or base location is missing.
    /// </summary>
    public override void OnShow()
    {
        if ( Globals.GameInstance == null || _completed )
        {
            return;
        }
        Game game = Globals.GameInstance.Game;
        if ( game == null )
        {
            return;
        }
        Player player = Globals.GameInstance.LocalPlayer;
        if ( player == null )
        {
            return;
        }
        WorldLoc playerBaseLoc = player.GetBaseLoc( game );
        if ( playerBaseLoc == null )
        {
            return;
        }

        WOIceTower closestIceTower = null;
        float bestDist = float.MaxValue;
        // Compares squared distances, which orders towers the same way true distances would and
        // avoids a square root.
        foreach( WorldObject wo in game.WorldObjectsMgr.AllWorldObjects )
        {
            WOIceTower iceTower = wo as WOIceTower;
            if( iceTower == null )
			{
				continue;
			}

            float d = iceTower.Loc.DistanceSquared( playerBaseLoc );
			if ( d < bestDist )
			{
				bestDist = d;
				closestIceTower = iceTower;
			}
		}

		if ( closestIceTower == null )
		{
		    return;
		}

        // The Diff offset is halved and added to the base location, so the camera frames both base
        // and tower. From base (10,10) with Diff (8,-4), focus is (14,8).
        WorldLoc focusLoc = closestIceTower.Loc.Diff( playerBaseLoc, game.World );
        focusLoc.X /= 2;
        focusLoc.Y /= 2;
        focusLoc.X += playerBaseLoc.X;
        focusLoc.Y += playerBaseLoc.Y;
        Globals.GameInstance.CameraController.FocusOnWorldLoc( focusLoc, true );
		WORenderIceTotem renderIceTower = closestIceTower.GameObject.GetComponent<WORenderIceTotem>();
		if ( renderIceTower != null )
		{
		    renderIceTower.PlayBeamAnim(true);
		}
		// Stored even when the tower has no render component; the null check before FadeOutBeam
		// covers that case.
		_glowingTower = renderIceTower;
	}

	protected override bool CheckComplete( GameInstance gameInstance, GameUI gameUI )
    {
        int playerIndex = gameInstance.LocalPlayer.PlayerIndex;

        // While the score updater is processing this returns false. Otherwise it reads the
        // updater's Game rather than gameInstance.Game.
        if (gameInstance.GameProcessing.ScoreUpdater.IsProcessing)
        {
            return false;
        }

        Game game = gameInstance.GameProcessing.ScoreUpdater.Game;
        foreach( WorldObject wo in game.WorldObjectsMgr.AllWorldObjects )
        {
            WOIceTower iceTower = wo as WOIceTower;
            if( iceTower == null )
                continue;

            // if we have land within one grid around the descriptor, we're done
            foreach( TerrainObjectGridCell tileRef in iceTower.TerrainObjectGridCells )
            {
                TerrainObjectGridCell[] cardinalDirs = game.World.GetCardinalCells( tileRef.Loc );
                for( int i = 0; i < cardinalDirs.Length; i++ )
                {
                    if( game.World.CreepGrid.GetPlayerIndex( (int)cardinalDirs[i].Loc.X, (int)cardinalDirs[i].Loc.Y ) == playerIndex )
                    {
						// On success the beam is faded and the goal marked done, so a later OnShow
						// returns early.
						if (_glowingTower != null)
						{
						    _glowingTower.FadeOutBeam();
						}
						_completed = true;
						return true;
					}
				}
			}

		}
		return false;
	}
}

public class HintGoalPlaceFireTower2 : HintGoalPlaceWorldObject
{
    public HintGoalPlaceFireTower2( HintDescMgr hintDescMgr )
        : base( hintDescMgr )
    {
    }

    public override string Key
    {
        get { return "PlaceFireTower2"; }
    }
}

public class HintGoalPlaceFireTower3 : HintGoalPlaceWorldObject
{
    public HintGoalPlaceFireTower3( HintDescMgr hintDescMgr )
        : base( hintDescMgr )
    {
    }

    public override string Key
    {
        get { return "PlaceFireTower3"; }
    }
}

public class HintGoalReachIncome : HintGoal
{
    public HintGoalReachIncome(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override string Key
	{
    	get { return "ReachIncome"; }
	}

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
	{
		int desiredIncome = 0;
		// An unparsable target becomes 0, so any score of 0 or more meets it.
		int.TryParse(HintGoalDesc.ParamList[0], out desiredIncome);
		return string.Format(HintGoalDesc.Text, desiredIncome);
	}

	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
		int desiredIncome = 0;
		int.TryParse(HintGoalDesc.ParamList[0], out desiredIncome);
        int playerIndex = gameInstance.LocalPlayer.PlayerIndex;
        // The target is compared with the local player's current score from ScoreUpdater.
        int currentIncome = gameInstance.GameProcessing.ScoreUpdater.GetCurrentScore(playerIndex);
		return currentIncome >= desiredIncome;
	}
}

/// <summary>
/// Same test as the base. The separate Key lets HintMgr record its completion on its own, under Key
/// plus map key.
/// </summary>
public class HintGoalReachIncome2 : HintGoalReachIncome
{
    public HintGoalReachIncome2(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override string Key
	{
        get { return "ReachIncome2"; }
    }
}

public class HintGoalReachIncome3 : HintGoalReachIncome
{
    public HintGoalReachIncome3(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
	{
	}

	public override string Key
	{
        get { return "ReachIncome3"; }
    }
}

public class HintGoalSetRecipe : HintGoal
{
    public HintGoalSetRecipe( HintDescMgr hintDescMgr )
        : base( hintDescMgr )
	{
	}

	public override sealed string Key
	{
        get { return "SetRecipe"; }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
	{
	    // ParamList[0] is a WODesc key. Its display name fills the {0} placeholder.
	    WODesc craftType = gameInstance.Game.Config.WODescMgr.GetWODesc(HintGoalDesc.ParamList[0], gameInstance.LocalPlayer.PlayerIndex);
		return string.Format(HintGoalDesc.Text, craftType.DisplayName);
	}

	protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
	{
	    int playerIndex = gameInstance.LocalPlayer.PlayerIndex;

	    // Returns true as soon as any altar owned by the local player has a non-empty output good
	    // key.
	    foreach( WorldObject wo in gameInstance.Game.WorldObjectsMgr.AllWorldObjects )
		{
		    if(wo.PlayerIndex != playerIndex)
			    continue;

		    WORecipeAltar recipeAlt = wo as WORecipeAltar;
			if(recipeAlt == null)
			    continue;

			if(string.IsNullOrEmpty(recipeAlt.GetOutputGoodKey()))
			    continue;

		    // we can go if we have any alters set
            return true;
        }
		return false;
	}
}
