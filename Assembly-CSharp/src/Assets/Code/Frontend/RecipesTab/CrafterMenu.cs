/*
 * Presents a scroll list of crafter entries, one per recipe, and relays what the player picks in
 * them. Each entry is set up with the current mode and wired so that its detailed-selection and
 * set-recipe clicks raise this menu's own events. SetMode and RefreshEntries push later changes to
 * entries that already exist. RebuildEntryOnUpgrade replaces a package's previous-level entries
 * with its current-level ones.
 */
using System.Collections.Generic;
using LanleVo.Simulation;

public class CrafterMenu : RecipeScrollListMenu
{
	private Court.Mode _mode;
		
 	event OnCrafterSelected DetailedCrafterSelectedEvent;
 	event OnCrafterSelected RecipeSelectedEvent;

 	/// <summary>
 	/// Looks up the game and the local prince's description once and passes both to every entry,
 	/// skipping list objects that have no CrafterEntry.
 	/// </summary>
 	public void RefreshEntries()
 	{
 		GameInstance game = Globals.GameInstance;
 		
 		PrinceDescription royalty = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(game.LocalPlayer.PrinceID);
 		
 		foreach(IUIListObject obj in AllEntries)
 		{
 			CrafterEntry entry = obj.gameObject.GetComponent<CrafterEntry>();
 			if(entry != null)
 			{
				//Refresh with parameters we've already gotten
				entry.Refresh(game, royalty);
 			}
 		}
 	}
 	
    /// <summary>
    /// _mode starts at the enum's default value, so a first call with that value returns early;
    /// entries created later still get _mode in ScrollListEntryCustomInit.
    /// </summary>
    public override void SetMode(Court.Mode mode)
    {
    	//If we're going to the mode we're already in, we're done here
    	if(_mode == mode)
    		return;
    	
    	_mode = mode;
    	
    	//Pass along the new mode to all the crafter entries
    	foreach(IUIListObject listObj in AllEntries)
        {
            CrafterEntry entry = listObj.gameObject.GetComponent<CrafterEntry>();
			if(entry != null)
			{
				entry.SetMode(mode);
			}
       }
    }

 	public void SubscribeToDetailedCrafterSelectedEvent(OnCrafterSelected callback)
 	{
 		DetailedCrafterSelectedEvent += callback;
 	}
 	
 	public void SubscribeToRecipeSelectedEvent(OnCrafterSelected callback)
 	{
 		RecipeSelectedEvent += callback;
 	}
 	
 	/// <summary>
 	/// Passes an entry's selection on to this menu's subscribers; the null check covers the case
 	/// where nobody has subscribed.
 	/// </summary>
 	private void OnDetailedCrafterSelected(LanleVo.Simulation.GoodDesc goodDesc)  
 	{
 		if(DetailedCrafterSelectedEvent != null)
 			DetailedCrafterSelectedEvent(goodDesc);
 	}
 	
 	private void OnRecipeSelectedEvent(LanleVo.Simulation.GoodDesc goodDesc)
 	{
 		if(RecipeSelectedEvent != null) 
 			RecipeSelectedEvent(goodDesc);
 	}

    /// <summary>
    /// Every new entry gets its recipe, the current mode and both handlers, so its clicks reach
    /// whoever subscribed through this menu.
    /// </summary>
    protected override void ScrollListEntryCustomInit(IUIListObject entry, LanleVo.Simulation.GoodDesc goodDesc)
    {   
    	CrafterEntry crafterEntry = entry.gameObject.GetComponent<CrafterEntry>();
		crafterEntry.SetRecipe(goodDesc, _goodsPrefabContainer);
		crafterEntry.SetMode(_mode);
		crafterEntry.SubscribeToDetailedCrafterSelectedEvent(OnDetailedCrafterSelected);
		crafterEntry.SubscribeToSetRecipeEvent(OnRecipeSelectedEvent);
    }
    
    #region upgrade
    
	public void RebuildEntryOnUpgrade(GoodDescPackage package)
	{
		if(package == null)
		{
			return;
		}
		PrinceDescription royalty = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		GoodDescMgr mgr = Globals.GameInstance.Game.Config.GoodDescMgr;

		PrinceRecipeLevelInfoEntry levelInfo = royalty.PrinceRecipeLevelInfo.GetCurrentGoodInfo(mgr, package.Key);
		// Level 0 has no previous level to replace, so a rebuild needs the prince to be at level 1
		// or above.
		if(levelInfo.GoodLevel < 1)
		{
			return;
		}

		List<GoodDesc> previousDescs = package.GetGoodDescsForLevel(levelInfo.GoodLevel - 1);
		List<GoodDesc> newDescs = package.GetGoodDescsForLevel(levelInfo.GoodLevel);

		if(previousDescs == null || previousDescs.Count == 0)
		{
			return;
		}
		if(newDescs == null || newDescs.Count == 0)
		{
			return;
		}

		// Example: at level 3 the level-2 entries are destroyed and the level-3 ones are added;
		// only the last AddEntry call passes true.
		foreach(GoodDesc desc in previousDescs)
		{
			DestroyEntry(desc, false);
		}

		for(int i = 0; i < newDescs.Count; i++)
		{
			AddEntry(newDescs[i], (i == newDescs.Count - 1));
		}
	}
    
    #endregion
}
