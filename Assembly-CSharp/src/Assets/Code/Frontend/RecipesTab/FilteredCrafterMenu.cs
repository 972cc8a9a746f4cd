/*
 * Shows a crafter list limited to a chosen set of packages, with one entry per package, each
 * resolved to the good the local prince should see.
 */
using System.Collections.Generic;
using LanleVo.Simulation;

public class FilteredCrafterMenu : CrafterMenu
{
 	public List<LanleVo.Simulation.GoodDescPackage> _packageFilter = new List<LanleVo.Simulation.GoodDescPackage>();

    /// <summary>
    /// Stores the list that is passed in without copying it, and destroys the old entries before
    /// UpdateUi runs.
    /// </summary>
    public void SetPackages(List<LanleVo.Simulation.GoodDescPackage> packages)
    {
    	_packageFilter = packages;
    	DestroyAllEntries();
    	UpdateUi();
    }
	
 	protected override List<LanleVo.Simulation.GoodDesc> CreateListOfRecipesToDisplay()
 	{
	    GoodDescMgr goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;	    
		PrinceDescription royalty = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);

	    List<GoodDesc> descsToAdd = new List<GoodDesc>(_packageFilter.Count);
		foreach(GoodDescPackage package in _packageFilter)
    	{
		    descsToAdd.Add(package.GetGoodDesc(goodDescMgr, royalty));
    	}
    	
    	return descsToAdd;
 	}
}
