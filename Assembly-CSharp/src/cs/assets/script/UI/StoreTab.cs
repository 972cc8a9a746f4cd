/*
 * Switches the store between a build tab and a salvage tab by toggling each tab's active and
 * inactive graphics and its panel. The chosen index is written to PlayerPrefs in OnHide and read
 * back in OnShow, which then broadcasts SetupForShow to this object and its children.
 */
using JetBrains.Annotations;
using UnityEngine;

public class StoreTab : MonoBehaviour
{
	public GameObject BuildTabActive;
	public GameObject BuildTabInactive;
	public GameObject SalvageTabActive;
	public GameObject SalvageTabInactive;
	public GameObject TabPanelBuild;
	public GameObject TabPanelSalvage;
	
	private int _activeTab;
	
	[UsedImplicitly] void Awake()
	{
	}
	
	public void OnBuildTabClicked()
	{
		SetActiveTab(0);
	}
	
	public void OnSalvageTabClicked()
	{
		SetActiveTab(1);	
	}
	
	public void OnHide()
	{
		PlayerPrefs.SetInt("Store.ActiveTab", _activeTab);	
	}
	
	/// <summary>
	/// Index 0 selects build and any other value selects salvage; the salvage objects are optional
	/// and null-checked, the build ones are not.
	/// </summary>
	private void SetActiveTab(int index)
	{
		_activeTab = index;
		
		if(_activeTab == 0)
		{
			BuildTabActive.SetActive(true);
			BuildTabInactive.SetActive(false);
			
			if(SalvageTabActive != null && SalvageTabInactive != null)
			{
				SalvageTabActive.SetActive(false);
				SalvageTabInactive.SetActive(true);
			}
			
			TabPanelBuild.SetActive(true);
			
			if(TabPanelSalvage != null)
			{
				TabPanelSalvage.SetActive(false);	
			}
		}
		else
		{
			BuildTabActive.SetActive(false);
			BuildTabInactive.SetActive(true);
			
			if(SalvageTabActive != null && SalvageTabInactive != null)
			{
				SalvageTabActive.SetActive(true);
				SalvageTabInactive.SetActive(false);
			}
			
			TabPanelBuild.SetActive(false);
			
			if(TabPanelSalvage != null)
			{
				TabPanelSalvage.SetActive(true);	
			}
		}
	}
	
	public void OnShow()
	{
		// Falls back to the build tab when no index has been saved yet.
		SetActiveTab(PlayerPrefs.GetInt("Store.ActiveTab", 0));
		BroadcastMessage("SetupForShow");
	}
}
