/*
 * Holds the WODesc for one store row and refreshes the row's UI when the description is set and
 * again on Start.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class StoreListEntry : MonoBehaviour 
{
	[UsedImplicitly] public MouseoverUI MouseoverUI;
	
	private bool _hasIcon;
	
	public void SetWODesc (int index, WODesc woDesc)
	{
		WODesc = woDesc;
		UpdateUI();	
	}
	
	/// <summary>
	/// Set only through SetWODesc; StoreTabPanel reads it to build a purchase action.
	/// </summary>
	public WODesc WODesc { get; private set; }	
	
	// Called both externally and internally
	public void UpdateUI()
    {

    }
	
	[UsedImplicitly] private void Start()
	{
		UpdateUI();
	}	
}
