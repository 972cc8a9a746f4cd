/*
 * Runs the in-game HUD window. It maps each GameUIType value to a scene object so callers can
 * show, hide or query parts of the HUD by type. Each frame, Update turns the chat and help windows
 * on or off to match the nav panel tab. It also reserves camera space for the upper-left area,
 * applies editor overrides and creates the chat and help windows the first time a game instance
 * exists. Button handlers open the Court sub-window in its crafter or vault menu, or toggle the
 * Store. OnShow sets which parts observers see, passes the game instance to the children and
 * carries out a queued one-time recipedia open.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class GameUI : Window
{
	/// <summary>
	/// Set from Time.time only when ToggleStore opens the Store; closing it leaves the value
	/// unchanged.
	/// </summary>
	public float LastStoreEnteredTime { get; private set; }

	[UsedImplicitly]
	public GameObject GlobalChatPrefab;

	[UsedImplicitly]
	public GameObject HelpPrefab;

	[UsedImplicitly]
	public GameObject TimerArea;

	[UsedImplicitly]
	public GameObject ScoreArea;

	[UsedImplicitly]
	public GameObject ResourceGroup;

	[UsedImplicitly]
	public GameObject ResourceBackground;

	[UsedImplicitly]
	public GameObject ButtonBackground;

	[UsedImplicitly]
	public GameObject RecipediaButton;

	[UsedImplicitly]
	public GameObject VaultButton;

	[UsedImplicitly]
	public GameObject CurrencyPanel;

	[UsedImplicitly]
	public GameObject UpperLeft;

	[UsedImplicitly]
	public ResourcesPanel ResourcePanel;

	[UsedImplicitly]
	public GameObject HomeButton;

	[UsedImplicitly]
	public GameObject AchievementButton;

	[UsedImplicitly]
	public GameObject ForumButton;

	[UsedImplicitly]
	public GameObject PlayNowButton;

    [UsedImplicitly]
    public GameObject HintGoalDisplay;

	public ChatGlobalWindow ChatGlobalWindow;

	public HelpWindow HelpWindow;

	/// <summary>
	/// Fetched in Start. While it is null, Update stops before its player-description tracking.
	/// </summary>
	private PulseHighlight _vaultButtonHighlight;

	/// <summary>
	/// Last player description seen. Update captures the first non-null one and returns on that
	/// frame. After that it keeps this in step with the connection manager's current description.
	/// </summary>
	private PlayerDescription _cachedDescription;

	/// <summary>
	/// Found lazily by tag in UpdateFromNavPanelTab. GetUIGameObject reads it for
	/// GameUIType.HelpButton.
	/// </summary>
	private NavPanelTab _navPanelTabCached;

	/// <summary>
	/// One-shot request. The next OnShow consumes and clears it.
	/// </summary>
	private bool _showRecipediaOnceOnShow;

	[UsedImplicitly]
	private void Start()
	{
		_vaultButtonHighlight = VaultButton.gameObject.GetComponent<PulseHighlight>();
	}

	/// <summary>
	/// Only unsets the radio button. No window is closed, and nothing happens if the button has no
	/// UIRadioBtn.
	/// </summary>
	public void ClearVaultSelection()
	{
		var btnGroup = VaultButton.GetComponent<UIRadioBtn>();

		if (btnGroup != null)
		{
			btnGroup.Value = false;
		}
	}

	public void ClearRecipediaSelection()
	{
		var btnGroup = RecipediaButton.GetComponent<UIRadioBtn>();

		if (btnGroup != null)
		{
			btnGroup.Value = false;
		}
	}

	public void ForcePickupSelection()
	{
		var btnGroup = ResourcePanel.PickupGO.GetComponent<UIRadioBtn>();

		if (btnGroup != null)
		{
			btnGroup.Value = true;
		}
	}

	/// <summary>
	/// Selects the radio button and then calls ToggleRecipedia. That opens the Court crafter menu
	/// if Court is not showing, but hides Court if it already is.
	/// </summary>
	public void ForceRecipediaSelection()
	{
		var btnGroup = RecipediaButton.GetComponent<UIRadioBtn>();

		if (btnGroup != null)
		{
			btnGroup.Value = true;
			ToggleRecipedia();
		}
	}

	public void SetShowRecipediaOnceOnShow()
	{
		_showRecipediaOnceOnShow = true;
	}	

	/// <summary>
	/// Called every frame from Update. Until an object tagged NavPanel yields a tab, it returns
	/// without touching either window. Each window is active only when its tab is selected, the
	/// intro is completed and no sub-window is showing.
	/// </summary>
	public void UpdateFromNavPanelTab()
	{
		//cache the navpanel...
		if (_navPanelTabCached == null)
		{
			var navPanelGO = GameObject.FindGameObjectWithTag("NavPanel");
			if (navPanelGO != null)
			{
				_navPanelTabCached = navPanelGO.GetComponent<NavPanel>().NavPanelTab;
			}

			if (_navPanelTabCached == null)
			{
				return;
			}
		}

        if (ChatGlobalWindow != null)
		{
            var onoff = (_navPanelTabCached.NavPanelTabSelection == NavPanelTabSelection.Chat && GameInstance.IntroCompleted);

            if (Globals.WindowMgr.ShowingSubWindow())
            {
                onoff = false;
            }

            ChatGlobalWindow.gameObject.SetActive(onoff);

			if (onoff)
			{
				// Shove the chat window behind the navpanel...
				var zBehind = _navPanelTabCached.gameObject.transform.position.z - 5.0f;
				var newPt = new Vector3(ChatGlobalWindow.transform.position.x, ChatGlobalWindow.transform.position.y,
										zBehind);
				ChatGlobalWindow.transform.position = newPt;
			}
        }

        if (HelpWindow != null)
		{
            var onoff = (_navPanelTabCached.NavPanelTabSelection == NavPanelTabSelection.Help && GameInstance.IntroCompleted);

            if (Globals.WindowMgr.ShowingSubWindow())
            {
                onoff = false;
            }

			HelpWindow.gameObject.SetActive(onoff);

			if (onoff)
			{
				// Shove the help window behind the navpanel...
				var zBehind = _navPanelTabCached.gameObject.transform.position.z - 5.0f;
                var newPt = new Vector3(HelpWindow.transform.position.x, HelpWindow.transform.position.y, zBehind);
                HelpWindow.transform.position = newPt;

                // The onlyIfEmpty flag means the contents page loads only when no page has been
                // requested yet. A page set by OpenHelpPage or a link survives this per-frame
                // call.
                HelpWindow.SetHelpURL("/Help/contents.xml", true);
			}
		}
	}

	/// <summary>
	/// Sets the page before requesting the Help tab. When the next frame activates the window, the
	/// contents-page call does not replace this URL. HelpWindow must already exist; Update creates
	/// it lazily.
	/// </summary>
	public void OpenHelpPage(string helpURL)
	{
		HelpWindow.SetHelpURL(helpURL);
        Globals.NavPanel.RequestNavPanelSelection(NavPanelTabSelection.Help);
	}

	public override void Update()
	{
		if (Released)
		{
            // GameUI can be destroyed by the time we call update.
			return;
		}
        
		UpdateFromNavPanelTab();

		if (GameInstance != null)
		{
			GameInstance.Game.GlobalChatMgr.UpdateLocalChatReminder(GameInstance, this);

			// Keeps a 150 left offset on the camera while UpperLeft is active and removes it
			// otherwise. Visibility here is the object's activeSelf.
			if (GetUIVisibility(GameUIType.UpperLeft, string.Empty))
			{
				GameInstance.CameraController.AddLeftOffset(this, 150);
			}
			else
			{
				GameInstance.CameraController.RemoveLeftOffset(this);
			}

			// Editor overrides apply only to players in a non-tutorial game. The vault button
			// shows only when the override inventory list is empty. Recipedia and gold show unless
			// overrides exist and switch them off.
			if (GameInstance.Game.IsTutorial == false && GameInstance.IsObserver == false)
			{
				if (GameInstance.Game.EditorGameOverrides != null)
				{
					SetUIVisibility(GameUIType.VaultButton, string.Empty, 
                        GameInstance.Game.EditorGameOverrides.InventoryOverrides.Count <= 0);
				}

				if (GameInstance.Game.EditorGameOverrides != null && GameInstance.Game.EditorGameOverrides.ShowRecipedia == false)
				{
					SetUIVisibility(GameUIType.RecipediaButton, null, false);
				}
				else
				{
					SetUIVisibility(GameUIType.RecipediaButton, null, true);
				}

				if (GameInstance.Game.EditorGameOverrides != null && GameInstance.Game.EditorGameOverrides.ShowGold == false)
				{
					SetUIVisibility(GameUIType.CurrencyPanel, null, false);
				}
				else
				{
					SetUIVisibility(GameUIType.CurrencyPanel, null, true);
				}
			}

			// Add global chat
			if (ChatGlobalWindow == null)
			{
				// Created once, parented under this window and parked at x = 10000 with its own z
				// kept. Later frames change only its z and active state.
				var newObj = Instantiate(GlobalChatPrefab) as GameObject;

				if (newObj != null)
				{
					newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3(10000, 0, newObj.transform.position.z);
					ChatGlobalWindow = newObj.GetComponent<ChatGlobalWindow>();
					ChatGlobalWindow.SetGlobalChatMgr(GameInstance.Game.GlobalChatMgr);
				}
			}

			// Add help window
			if (HelpWindow == null)
			{
				var newObj = Instantiate(HelpPrefab) as GameObject;

				if (newObj != null)
				{
					newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3(10000, 0, newObj.transform.position.z);
					HelpWindow = newObj.GetComponent<HelpWindow>();
					// Starts inactive so it appears only when UpdateFromNavPanelTab selects the
					// Help tab.
					newObj.SetActive(false);
				}
			}
		}

		if (_vaultButtonHighlight == null)
		{
			return;
		}

		// On the first frame a description becomes available, it is only cached and the rest is
		// skipped.
		if ((_cachedDescription == null) && (Globals.ConnectionMgr.PlayerDescription != null))
		{
			_cachedDescription = Globals.ConnectionMgr.PlayerDescription;
			return;
		}

		// While the Vault main window is up, the highlight is switched off and the cache kept
		// current.
		if (Globals.WindowMgr.GetMainWindowTemplateName() == "Vault")
		{
			_vaultButtonHighlight.SetActive(false);
			_cachedDescription = Globals.ConnectionMgr.PlayerDescription;
		}
		else
		{
			if (_cachedDescription != Globals.ConnectionMgr.PlayerDescription)
			{
				_cachedDescription = Globals.ConnectionMgr.PlayerDescription;
			}
		}
	}

	/// <summary>
	/// Unlike ToggleRecipedia, this always shows Court and never hides it.
	/// </summary>
	public void OnRecipediaButtonClicked()
	{
		var court = Globals.WindowMgr.ShowSubWindow("Court") as Court;
		
		if (court == null)
		{
			return;
		}
		
		court.DisplayCrafterMenu();
	}

	/// <summary>
	/// For observers, PlayNowButton is the only one of these objects left on. The goal panel is
	/// always hidden here.
	/// </summary>
	public override void OnShow()
	{
		// don't show these to observers
		SetUIVisibility(GameUIType.CurrencyPanel, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.ResourceBackground, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.ResourceGroup, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.VaultButton, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.ButtonBackground, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.GoalPanel, null, false);
		SetUIVisibility(GameUIType.HomeButton, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.AchievementButton, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.ForumButton, null, !Globals.GameInstance.IsObserver);
		SetUIVisibility(GameUIType.PlayNowButton, null, Globals.GameInstance.IsObserver);

		// inform the children...
		BroadcastMessage("SetGameInstance", Globals.GameInstance, SendMessageOptions.DontRequireReceiver);

		if (_showRecipediaOnceOnShow)
		{
			ForceRecipediaSelection();
			// Cleared after use so only one show forces the recipedia.
			_showRecipediaOnceOnShow = false;
		}
	}

	public override void OnHide()
	{
		// Both hiding and disabling drop this window's camera offsets, so the left offset from
		// Update never outlives it.
		base.OnHide();

		if (GameInstance != null)
		{
			GameInstance.CameraController.RemoveOffsets(this);
		}
	}

	[UsedImplicitly]
	private void OnDisable()
	{
		if (GameInstance != null)
		{
			GameInstance.CameraController.RemoveOffsets(this);
		}
	}

	/// <summary>
	/// Refreshes the player description before showing Court's vault menu. Despite the name, it
	/// always shows the menu and turns the highlight off.
	/// </summary>
	public void ToggleVault()
	{
		Globals.ConnectionMgr.RefreshPlayerDescription();
		
		var court = Globals.WindowMgr.ShowSubWindow("Court") as Court;
		
		if (court == null)
		{
			return;
		}
		
		court.DisplayVaultMenu();

		if (_vaultButtonHighlight != null)
		{
			_vaultButtonHighlight.SetActive(false);
		}
	}

	[UsedImplicitly]
	public void ToggleStore()
	{
		// If HideSubWindow returns false, the Store is opened and the time recorded. A true result
		// means the call only closed it.
		if (!Globals.WindowMgr.HideSubWindow("Store"))
		{
			LastStoreEnteredTime = Time.time;
			Globals.WindowMgr.ShowSubWindow("Store");
		}
	}

	[UsedImplicitly]
	public void ToggleRecipedia()
	{
		if (!Globals.WindowMgr.HideSubWindow("Court"))
		{
			var court = Globals.WindowMgr.ShowSubWindow("Court") as Court;
			
			if (court == null)
			{
				return;
			}
			
			court.DisplayCrafterMenu();
		}
	}

    /// <summary>
    /// Keys for GetUIGameObject. VoteButton has no case there, so it reaches the
    /// ArgumentOutOfRangeException.
    /// </summary>
    [Serializable]
    public enum GameUIType
    {
		VoteButton,
		GoalPanel,
		VaultButton,
		CurrencyPanel,
		TimerArea,
		ResourcePanel,
		SpecificResourceButton,
		SelectedResourceButton,
		PickupButton,
		ScorePanel,
		RecipediaButton,
		ResourceBackground,
        ResourceGroup,
        ButtonBackground,
		UpperLeft,
		HomeButton,
		AchievementButton,
		ForumButton,
		PlayNowButton,
        HelpButton
    }

	public GameObject GetUIGameObject(GameUIType type)
	{
		return GetUIGameObject(type, null);
	}

	/// <summary>
	/// Key is read only for SpecificResourceButton, where a null key returns null.
	/// SelectedResourceButton returns null when the panel reports no selection (null or empty key).
	/// HelpButton goes through the cached nav tab.
	/// </summary>
	public GameObject GetUIGameObject(GameUIType type, string key)
	{
		switch (type)
		{
			case GameUIType.PickupButton:
				return ResourcePanel.PickupGO;

			case GameUIType.TimerArea:
				return TimerArea;

			case GameUIType.ScorePanel:
				return ScoreArea;

			case GameUIType.VaultButton:
				return VaultButton.gameObject;

			case GameUIType.CurrencyPanel:
				return CurrencyPanel;

			case GameUIType.ResourcePanel:
				return ResourcePanel.gameObject;

			case GameUIType.ResourceBackground:
				return ResourceBackground.gameObject;

			case GameUIType.RecipediaButton:
				return RecipediaButton.gameObject;

            case GameUIType.ResourceGroup:
                return ResourceGroup;

            case GameUIType.ButtonBackground:
                return ButtonBackground;

			case GameUIType.UpperLeft:
				return UpperLeft;

			case GameUIType.HomeButton:
				return HomeButton;

			case GameUIType.AchievementButton:
				return AchievementButton;

			case GameUIType.ForumButton:
				return ForumButton;

			case GameUIType.PlayNowButton:
				return PlayNowButton;

            case GameUIType.GoalPanel:
                return HintGoalDisplay;

            case GameUIType.HelpButton:
                return _navPanelTabCached.Help.gameObject;

			case GameUIType.SpecificResourceButton:
				if (key == null)
				{
					return null;
				}

				return ResourcePanel.GetResourceButtonGameObject(key);

			case GameUIType.SelectedResourceButton:
				var btnKey = ResourcePanel.GetSelectedResourceButton();
				
				if (string.IsNullOrEmpty(btnKey) == false)
				{
					return ResourcePanel.GetResourceButtonGameObject(btnKey);
				}
				return null;
		}

		throw new ArgumentOutOfRangeException("type");
	}

	public string GetSelectedResourceButton()
	{
		return ResourcePanel.GetSelectedResourceButton();
	}

	/// <summary>
	/// Types that resolve to a null object are silently ignored.
	/// </summary>
	public void SetUIVisibility(GameUIType type, string key, bool onoff)
	{
		var obj = GetUIGameObject(type, key);

		if (obj != null)
		{
			obj.SetActive(onoff);
		}
	}

	/// <summary>
	/// Returns false both for an inactive object and for a type that resolves to null.
	/// </summary>
	public bool GetUIVisibility(GameUIType type, string key)
	{
		var obj = GetUIGameObject(type, key);
		if (obj != null)
		{
			return obj.activeSelf;
		}
		return false;
	}
}
