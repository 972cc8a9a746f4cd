/*
 * Switches the library window between its tabs and keeps the storage list current. OnShow rebuilds
 * the storage list through Setup, selects tab 0 and remembers the player description. Update then
 * re-runs OnShow whenever Globals.ConnectionMgr holds a different PlayerDescription object.
 */
using UnityEngine;

using LanleVo.Simulation;


public class LibraryTabs : MonoBehaviour
{
    public LibraryMarketPanel MarketPanel;
    public LibraryStoragePanel StoragePanel;

    public GameObject MarketTabActive;
    public GameObject MarketTabInactive;
    
    public GameObject StorageTabActive;
    public GameObject StorageTabInactive;

    private int _activeTab;
    private bool _inited;

    private PlayerDescription _currentDescription;

	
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
        // Stores the current tab index in PlayerPrefs under "Library.ActiveTab".
        PlayerPrefs.SetInt("Library.ActiveTab", _activeTab);
    }
    
    private void SetActiveTab(int index)
    {
        _activeTab = index;
        
        // Index 0 shows the storage panel and hides the market. Any other index is recorded but
        // only shows a "coming soon" popup, leaving the panels as they were.
        if(_activeTab == 0) // storage
        {
            MarketTabActive.SetActive(false);
            MarketTabInactive.SetActive(true);

            StorageTabActive.SetActive(true);
            StorageTabInactive.SetActive(false);

            MarketPanel.gameObject.SetActive(false);
            StoragePanel.gameObject.SetActive(true);
        }
        else
        {
            PopupManager.ShowMessageBox(
                "coming soon...",
                "Selling items is not quite ready yet. Come back soon.",
                delegate { },
                PopupPriority.Normal,
                "ok");
        }
    }
    
    public void OnShow()
    {
        if(_inited)
        {
            // Saves the tab that was active before the reset to index 0 below.
            PlayerPrefs.SetInt("Library.ActiveTab", _activeTab);
        }

        StoragePanel.Setup();
        SetActiveTab(0);
        _currentDescription = Globals.ConnectionMgr.PlayerDescription;
        _inited = true;
    }

    private void Update()
    {
        if(!_inited)
        {
            return;
        }

        // Refresh when the player has changed.
        if(_currentDescription != Globals.ConnectionMgr.PlayerDescription)
        {
            OnShow();
        }
    }
}
