/*
 * Runs the main menu window: it wires the terms and privacy links, keeps the login label and
 * prince panels in step with the connection, and starts tutorials, games and observer sessions.
 * Update waits until the player description, library config and news feed (ready or timed out) are
 * all available. It then chooses between the prince panels and the map editor menu by map mode.
 * The _launching flag allows only one launch request at a time and pauses Update while that
 * request is pending. The flag is cleared in each launch callback, and CancelCreate restores the
 * prince panels after a failure.
 */
using System;

using UnityEngine;

using JetBrains.Annotations;

using LanleVo.Simulation;


public class MainMenu : Window
{
	public PrincePanelMgr Princes;
    public MapEditorMainMenu MapEditorMainMenu;
	
	public SpriteText LoginName;
	public SpriteText LoginText;
	public SpriteText Gems;
	public UIActionBtn TermsButton;
	public UIActionBtn PrivacyButton;
	public SpriteText TermsText;
	public SpriteText PrivacyText;
	public EZScreenPlacement LogoutButtonPlacement;
	
	/// <summary>
	/// Brightens the link text on hover: a base channel of 0.5 becomes 0.6 at the default of 1.2.
	/// </summary>
	public float HoverTintMultiplier = 1.2f;
	

	/// <summary>
	/// Together with _cachedName, holds the state the login label was last drawn from; a change to
	/// either triggers a redraw.
	/// </summary>
	private PlayerDescription _currPlayerDescription = null;
	private String _cachedName = null;
    private bool _launching = false;
	/// <summary>
	/// Read from TermsText in OnShow and used as the resting colour for both links.
	/// </summary>
	private Color _baseColor;
	
	
	public override void OnShow()
	{
		base.OnShow();
		
		Princes.gameObject.SetActive(true);
		Princes.GameLaunched();

        // Clicks reach OnViewTerms and OnViewPrivacy by method name, so those names must stay
        // unchanged.
        TermsButton.AddInputDelegate(OnTermsMouseEnterInputDelegate);
        TermsButton.scriptWithMethodToInvoke = this;
        TermsButton.methodToInvoke = "OnViewTerms";
		
        PrivacyButton.AddInputDelegate(OnPrivacyMouseEnterInputDelegate);
        PrivacyButton.scriptWithMethodToInvoke = this;
        PrivacyButton.methodToInvoke = "OnViewPrivacy";
        
		_baseColor = TermsText.Color;
		
		Globals.AudioMgr.RequestMusic();
	}
	
	
	private void OnTermsMouseEnterInputDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			// The new Color gets an alpha of 1, whatever the alpha of the base colour is.
			TermsText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			TermsText.Color = _baseColor;
		}
	}
	
	
	private void OnPrivacyMouseEnterInputDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			PrivacyText.Color = new Color(_baseColor.r * HoverTintMultiplier, _baseColor.g * HoverTintMultiplier, _baseColor.b * HoverTintMultiplier);
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			PrivacyText.Color = _baseColor;
		}
	}
    

    public override void Update()
    {
        base.Update();
        if(_launching)
        {
            return;
        }

        // Only do this when everything is ready.
        if(Globals.ConnectionMgr.PlayerDescription == null)
        {
            return;
        }
        if(Globals.ConnectionMgr.LibraryConfig == null)
        {
            return;
        }
        // Proceeds once the news feed is either ready or has timed out.
        if(Globals.ConnectionMgr.NewsFeed.Ready == false
            && Globals.ConnectionMgr.NewsFeed.TimedOut == false)
        {
            return;
        }

        // Runs every frame once everything is ready, so the panel choice follows the current map
        // mode.
        if(Globals.ConnectionMgr.MapDescMode != MapDescMode.Edit)
        {
            this.Princes.gameObject.SetActive(true);
            MapEditorMainMenu.enabled = false;
        }
        else
        {
            this.Princes.gameObject.SetActive(false);
            this.MapEditorMainMenu.Initialize(this);
            MapEditorMainMenu.enabled = true;
        }

        bool dirty = false;
        
        // A different PlayerDescription object or a changed display name triggers the label
        // refresh.
        if(_currPlayerDescription != Globals.ConnectionMgr.PlayerDescription)
        {
            dirty = true;
        }
        else if(_cachedName != Globals.ConnectionMgr.PlayerDescription.DisplayName)
        {
            dirty = true;
        }

        
        if(dirty)
        {
            _currPlayerDescription = Globals.ConnectionMgr.PlayerDescription;
            _cachedName = Globals.ConnectionMgr.PlayerDescription.DisplayName;

            if(_currPlayerDescription.IsGuest) { LoginName.Text = "Guest (register)"; }
            else { LoginName.Text = "Logged in as " + _currPlayerDescription.DisplayName + " (change)"; }
            
            if(Globals.ConnectionMgr.MapDescMode != MapDescMode.Edit)
            {
                // The prince panels reload only outside edit mode, the only mode in which they are
                // shown.
                Princes.LoadPanels();
            }
        }
    }
	
	
	[UsedImplicitly]
	public void OnFullscreen()
	{
		Globals.WindowMgr.ToggleFullscreen();
	}
	
	
	[UsedImplicitly]
	public void OnVeldeNia()
	{
		Application.ExternalEval("window.open('http://forum.example/forums/forum/lanlevo/','LanleVo Forums')");
	}

    [UsedImplicitly]
	public void OnJalmera()
	{
		Application.ExternalEval("window.open('http://studio.example','Studio Website')");
	}

    [UsedImplicitly]
    public void OnAudio()
    {
        // Flips the stored audio setting. An unset value counts as on, so the first toggle turns
        // audio off.
        Globals.BrowserBasedPrefs.SetBool( BrowserPref.AudioOn, !Globals.BrowserBasedPrefs.GetBool( BrowserPref.AudioOn, true ) );
    }
	
	
	[UsedImplicitly]
	public void OnOptions()
	{
        PopupManager.ShowMessageBox(
            "not implemented",
            "Changing game options is not yet implemented. Check back soon.",
            delegate { },
            PopupPriority.Normal,
            "ok");
	}
	
	
	[UsedImplicitly]
	public void OnLogout()
	{
		if(Globals.ConnectionMgr.IsConnected())
		{
			// Connected guests get the registration window, and other connected players get the
			// account window.
			Globals.WindowMgr.ShowSubWindow(Globals.ConnectionMgr.PlayerDescription.IsGuest ? "Register" : "Account");
		}
		else
		{
			Globals.WindowMgr.ShowSubWindow("Login");
		}
	}
	
	
	[UsedImplicitly]
	public void OnAddGemsClicked()
	{
		Globals.WindowMgr.ShowSubWindow("AddGems");
	}
	
	
	[UsedImplicitly]
	public void OnLibraryClicked()
	{
		// Store so that fom here you can get back to where the user came from.
		string previousWindowName = null;
		// previousWindowName stays null when no sub window was open, and MarketStock receives it
		// as the window to return to.
		if (Globals.WindowMgr.CurrSubWindow != null) {
			previousWindowName = Globals.WindowMgr.CurrSubWindow.Name;
			Globals.WindowMgr.HideAllSubWindows();
		}

		MarketStock stockWindow = Globals.WindowMgr.ShowSubWindow("Market") as MarketStock;
		if (stockWindow != null) {
			stockWindow.PreviousSubWindow = previousWindowName;
		}
	}
	
	
	public void OnAchievementsClicked()
	{
	}
	
	
	[UsedImplicitly]
	public void OnViewTerms()
	{
		// In the web player the page opens in a new browser window through script; on other
		// platforms Application.OpenURL is used.
		if(Application.isWebPlayer) { Application.ExternalEval("window.open('http://game.example/termsofservice.html','LanleVo Terms of Service')"); }
		else { Application.OpenURL("http://game.example/termsofservice.html"); }
	}
	
	
	[UsedImplicitly]
	public void OnViewPrivacy()
	{
		if(Application.isWebPlayer) { Application.ExternalEval("window.open('http://game.example/privacypolicy.html','LanleVo Terms of Service')"); }
		else { Application.OpenURL("http://game.example/privacypolicy.html"); }
	}
	

	public void LaunchTutorial(PrinceDescription prince)
	{
		// A second request made while one is pending is ignored.
		if(_launching) { return; }
		_launching = true;
        
        Globals.ConnectionMgr.LaunchTutorial(
            prince,
            delegate(bool success)
            {
                if(!success)
                {
                    CancelCreate();


                   PopupManager.ShowMessageBox(
                       "tutorial startup error",
                       "Error loading file",
                       delegate { },
                       PopupPriority.Normal,
                       "ok");
                }
                // Cleared whether or not the tutorial started.
                _launching = false;
            }
        );

	}
    
	
	public void LaunchObserver(String gameID, System.Action callback)
	{
		// An observer launch is a game launch with no prince.
		LaunchGame(null, gameID, callback);
	}
	
	
	public void LaunchGame(PrinceDescription prince, String gameID, System.Action callback)
	{
		if(_launching) { return; }
		_launching = true;

        Globals.ConnectionMgr.LaunchGame(
            prince,
            gameID,
            delegate(Connection connection, JoinGameResult result, string reason)
            {
                // A null connection marks a failure. The prince panels are restored at once, and
                // the popup showing reason is deferred through ScheduleCallback.
                if(connection == null)
                {
                    CancelCreate();
                    ScheduleCallback(
                        () =>
                        {
                            PopupManager.ShowMessageBox(
                                "game startup error",
                                reason,
                                delegate { },
                                PopupPriority.High,
                                "ok");
                        }
                    );
                }
                _launching = false;
                // callback runs on every outcome, after _launching has been cleared.
                callback();
            }
        );
    }
	
	
	/// <summary>
	/// Does not set _launching itself; only the direct launch path goes through LaunchGame's guard.
	/// </summary>
	public void CreateGame(PrinceDescription prince)
	{
        Globals.ConnectionMgr.FindGames(
            prince,
            delegate(GameDescription[] descs, string error)
            {
                // Null or empty results show the error text and restore the prince panels.
                if(descs == null || descs.Length == 0)
                {
                    ScheduleCallback( () => {
                        PopupManager.ShowMessageBox(
                            "game search error",
                            error,
                            delegate { },
                            PopupPriority.Normal,
                            "ok");
                    });
                    CancelCreate();
                }
                else
                {
                    bool skipToLaunch = false;
                    // The boss selection is skipped only when there is exactly one result and
                    // IsRequiredMap reports true for its map. Otherwise the SelectBoss panel
                    // receives all results.
                    if(descs.Length == 1)
                    {
                        skipToLaunch = Globals.ConnectionMgr.LibraryConfig.MapDescMgr.IsRequiredMap(null, descs[0].MapShortDesc.Key);
                    }
                    
                    if(skipToLaunch)
                    {
                        LaunchGame(
                            prince,
                            descs[0].GameID,
                            delegate { });
                    }
                    else
                    {
                        ScheduleCallback( () =>
                        {
                            SelectBossPanel panel = Globals.WindowMgr.ShowSubWindow("SelectBoss") as SelectBossPanel;
                            if(panel != null)
                            {
                                panel.Setup(this, _currPlayerDescription, prince, descs);
                            }
                        });
                    }
                }
            }
        );
	}
	
	
	public void CancelCreate()
	{
	    // Resets the prince panels' launch state and makes them visible again.
	    Princes.CancelLaunch();
        Princes.gameObject.SetActive(true);
	}
}
