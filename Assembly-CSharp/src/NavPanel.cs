/*
 * Drives the top navigation bar: each frame it applies any queued tab selection, opens or releases
 * the Home, Chart and Options sub-windows to match the tab's current selection, and then decides
 * which buttons to show. It hides every entry until a player description exists. When the nav mode
 * or game ID changes, it re-enables all entries, hides the ones that mode excludes, and packs the
 * visible ones leftward from the panel's origin. While a game is running it asks the camera for a
 * top offset, and OnDisable withdraws it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Object=UnityEngine.Object;

public class NavPanel : MonoBehaviour
{
    /// <summary>
    /// Layout order matters: index 0 sits rightmost, and each later active entry is placed to its
    /// left.
    /// </summary>
    public List<LayoutInfo> AllGameObjectsRightToLeft = new List<LayoutInfo>();

    private enum NavType
    {
        None,
        Observer,
        MainMenu,
        Vault,
        Game,
        Report
    }

    public int Spacing = 4;

    /// <summary>
    /// Together with _gameID, this is the cache that keeps the per-frame Update from rebuilding the
    /// layout unless the mode or game actually changes.
    /// </summary>
    private NavType _currNavType = NavType.None;

    /// <summary>
    /// A selection queued here is applied at the start of the next Update, so a caller never has to
    /// touch NavPanelTab directly.
    /// </summary>
    private NavPanelTabSelection _requestedNavPanelSelection = NavPanelTabSelection.None;

    public GameObject BuyGems;
    public GameObject PlayNow;
    public NavPanelTab NavPanelTab;
    public SpriteText GemsText;

    /// <summary>
    /// Empty while no game is running, which matches the newGameID default in Update, so the main
    /// menu compares as unchanged from frame to frame.
    /// </summary>
    private string _gameID = string.Empty;

    private RoyalReport _royalReport;

    private OptionsWin _optionsWin;

    private ExitGameWin _exitGameWin;

    public void RequestNavPanelSelection(NavPanelTabSelection navPanelSelection)
    {
        _requestedNavPanelSelection = navPanelSelection;
    }

    [UsedImplicitly]
    private void Start()
    {
        //Start with everything hidden
        foreach (LayoutInfo layoutInfo in AllGameObjectsRightToLeft)
        {
            // Entries stay hidden until Update finds a player description and rebuilds the layout.
            layoutInfo.gameObject.SetActive(false);
        }
    }

    [UsedImplicitly]
    public void OnDisable()
    {
        if (Globals.GameInstance != null)
        {
            // Undoes the AddTopOffset that Update issues every frame while a game is running,
            // keyed by this panel.
            Globals.GameInstance.CameraController.RemoveOffsets( this );
        }
    }

    private void CheckRequestedNavPanelSelection()
    {
        if (_requestedNavPanelSelection != NavPanelTabSelection.None)
        {
            NavPanelTab.SetSelection(_requestedNavPanelSelection);
            // The request is consumed once, so a later manual tab change is not overridden.
            _requestedNavPanelSelection = NavPanelTabSelection.None;
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        // This runs before the visibility checks, so a selection requested this frame opens its
        // sub-window in the same frame.
        CheckRequestedNavPanelSelection();

        CheckExitGameVisibility();
        CheckRoyalReportVisibility();
        CheckOptionsVisibility();

        if (Globals.ConnectionMgr == null || Globals.ConnectionMgr.PlayerDescription == null)
        {
            foreach (LayoutInfo layoutInfo in AllGameObjectsRightToLeft)
            {
                layoutInfo.gameObject.SetActive(false);
            }

            // Resetting to None means the mode compares as changed once the player reappears,
            // which forces a full rebuild.
            _currNavType = NavType.None;
            return;
        }

        // N0 adds group separators and no decimals; for example, 12345 gems shows as "12,345"
        // under a culture that groups with commas.
        GemsText.Text = string.Format("{0:N0}", Globals.ConnectionMgr.PlayerDescription.NumGems);

        //Rebuild the layout if we need to
        NavType newNavType = NavType.MainMenu;
        string newGameID = string.Empty;
        if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
        {
            // This is re-sent every frame while in a game, so the camera always leaves room for
            // the tab strip plus 4 units.
            Globals.GameInstance.CameraController.AddTopOffset(this, NavPanelTab.LayoutInfo.Height + 4);

            // The checks run in order of precedence: observer first, then the Vault main window,
            // then an open RoyalReport sub-window, and otherwise plain Game.
            if( Globals.GameInstance.IsObserver )
            {
                newNavType = NavType.Observer;    
            }
            else if (Globals.WindowMgr.GetMainWindowTemplateName() == "Vault")
            {
                newNavType = NavType.Vault;
            }
            else if (Globals.WindowMgr.CurrSubWindow != null && Globals.WindowMgr.CurrSubWindow.Name == "RoyalReport")
            {
                newNavType = NavType.Report;
            }
            else
            {
                newNavType = NavType.Game;
            }

            newGameID = Globals.GameInstance.Game.GameDescription.GameID;
        }

        // Nothing changed, so the buttons and positions from the last rebuild are still correct.
        if (newNavType == _currNavType && newGameID == _gameID)
        {
            return;
        }

        _currNavType = newNavType;
        _gameID = newGameID;

        foreach (LayoutInfo layoutInfo in AllGameObjectsRightToLeft)
        {
            // Everything is switched on first, and the switch then turns off only what the mode
            // excludes; DoLayout then skips the inactive entries.
            layoutInfo.gameObject.SetActive(true);
        }

        switch (_currNavType)
        {
            case NavType.Observer:
                BuyGems.SetActive(false);
                break;
            case NavType.MainMenu:
                PlayNow.SetActive(false);
                break;
            case NavType.Vault:
                PlayNow.SetActive(false);
                break;
            case NavType.Report:
                PlayNow.SetActive(false);
                BuyGems.SetActive(false);
                break;
            case NavType.Game:
                PlayNow.SetActive(false);
                BuyGems.SetActive(false);
                break;     
            default:
                foreach (LayoutInfo layoutInfo in AllGameObjectsRightToLeft)
                {
                    layoutInfo.gameObject.SetActive(false);
                }
                break;
        }

        // The tab's buttons are refreshed only on a rebuild, not every frame.
        NavPanelTab.ActivateButtonsBasedOnGameState();

        DoLayout();
    }

    // Lays out objects from right to left
    private void DoLayout()
    { 
        // currPos.x is the right edge for the next entry. For example, with widths 50 then 30 and
        // Spacing 4, the first entry lands at x=-50, currPos becomes -54, and the second lands at
        // -84.
        Vector3 currPos = Vector3.zero;
        for (int i = 0; i < AllGameObjectsRightToLeft.Count; ++i)
        {    
            LayoutInfo layoutInfo = AllGameObjectsRightToLeft[i];

            // Inactive entries are skipped without consuming space, so hidden buttons leave no
            // gaps.
            if (!layoutInfo.gameObject.activeInHierarchy)
            {
                continue;
            }

            int width = layoutInfo.Width;

            // X and y are truncated to whole units, and z is left untouched.
            layoutInfo.transform.localPosition = new Vector3(
                (int)(currPos.x - width),
                (int)layoutInfo.transform.localPosition.y,
                layoutInfo.transform.localPosition.z);

            // Have the next object to the left of this one
            currPos -= new Vector3(width + Spacing, 0, 0);
        }
    }

    [UsedImplicitly]
    public void OnFullScreenButtonClicked()
    {
        Globals.WindowMgr.ToggleFullscreen();
    }

    [UsedImplicitly]
    public void OnAudioToggleButtonClicked()
    {
        // Flips the stored flag, treating an unset flag as on, so the first click turns audio off.
        Globals.BrowserBasedPrefs.SetBool(BrowserPref.AudioOn, !Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioOn, true));
    }

    [UsedImplicitly]
    public void OnAchievementsButtonClicked()
    {
        Globals.WindowMgr.ShowSubWindow("Achievements");
    }

    [UsedImplicitly]
    public void OnAddGemsClicked()
    {
        Globals.WindowMgr.ShowSubWindow("AddGems");
    }

    [UsedImplicitly]
    public void OnHomeClicked()
    {
    }

    [UsedImplicitly]
    public void OnOptionsClicked()
    {
    }

    [UsedImplicitly]
    public void OnChatClicked()
    {
    }

    [UsedImplicitly]
    public void OnPlayNowClicked()
    {
        if( Globals.GameInstance != null )
        {
            Globals.GameInstance.ReturnToMainMenu(delegate(bool success) { });
        }
    }

    private void CheckOptionsVisibility()
    {
        // The Options tab selection alone decides whether the window exists: moving away releases
        // it, and selecting the tab creates it once.
        if( NavPanelTab.NavPanelTabSelection != NavPanelTabSelection.Options )
        {
            if( _optionsWin == null )
            {
                return;
            }

            _optionsWin.Release();
            _optionsWin = null;
        }
        else
        {
            if( _optionsWin != null )
            {
                return;
            }

            _optionsWin = Globals.WindowMgr.ShowSubWindow("OptionsWin") as OptionsWin;
            
            if( _optionsWin != null )
            {
                // If the window is closed from inside, the tab is cleared only when it still shows
                // Options, and the reference is then dropped so a later selection can open it
                // again.
                _optionsWin.Setup(delegate()
                {
                    if( NavPanelTab.NavPanelTabSelection == NavPanelTabSelection.Options )
                    {
                        NavPanelTab.ClearSelection();
                    }

                    _optionsWin.Release();
                    _optionsWin = null;
                });
            }
        }
    }

    private void CheckExitGameVisibility()
    {
        if (NavPanelTab.NavPanelTabSelection != NavPanelTabSelection.Home)
        {
            if (_exitGameWin == null)
            {
                return;
            }

            _exitGameWin.Release();
            _exitGameWin = null;
        }
        else
        {
            if (_exitGameWin != null)
            {
                return;
            }

            // The cast yields null if the sub-window is not an ExitGameWin, in which case no close
            // callback is registered and the next frame tries again.
            _exitGameWin = Globals.WindowMgr.ShowSubWindow("ExitGameWin") as ExitGameWin;
            
            if (_exitGameWin != null)
            {
                _exitGameWin.Setup(delegate()
                {
                    // This mirrors the Options close handling, but for the Home tab.
                    if (NavPanelTab.NavPanelTabSelection == NavPanelTabSelection.Home)
                    {
                        NavPanelTab.ClearSelection();
                    }

                    _exitGameWin.Release();
                    _exitGameWin = null;
                });
            }
        }
    }

    private void CheckRoyalReportVisibility()
    {
        if( NavPanelTab.NavPanelTabSelection != NavPanelTabSelection.Chart )
        {
            if( _royalReport == null )
            {
                return;
            }

            _royalReport.Release();
            _royalReport = null;
            // The early return keeps the code below, which opens the report, from running for
            // non-Chart selections.
            return;
        }

        if( _royalReport != null )
        {
            return;
        }

        _royalReport = Globals.WindowMgr.ShowSubWindow("RoyalReport") as RoyalReport;

        if( _royalReport == null )
        {
            return;
        }

        // The report can drive the tab selection itself, which in turn makes this method release
        // or keep the report on the next frame.
        _royalReport.Setup(navPanelTabSelection => NavPanelTab.SetSelection(navPanelTabSelection));
    }

    [UsedImplicitly]
    public void OnChartClicked()
    {
    }
}
