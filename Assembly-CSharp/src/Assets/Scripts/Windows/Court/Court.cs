/*
 * Drives a court window that shows one of several menus at a time, chosen by a CourtState value
 * that indexes an array of ICourtMenu components filled in Awake. Button handlers and the Display
 * methods only record the requested state. RefreshDisplayState, run on every Update, hides the
 * previously shown menu and shows the requested one whenever the two differ. A separate Mode
 * (browsing, recipe selection or vault overflow) is pushed to every menu and sets the layout, and
 * overflow mode cannot be left while the player's vault is over its limit. A recipe picked in a
 * crafter menu runs a stored callback with a clamped level and then releases the window.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleVo.Simulation;

public class Court : WindowWithOverlay {
	/// <summary>
	/// Status through Sell map to indexes 0 to 6 of _courtMenus; None is -1, so every bounds check
	/// skips it and no menu is hidden or shown for it.
	/// </summary>
	public enum CourtState {
		None = -1,
		Status,
		Crafters,
		DetailedCrafter,
		FilteredCrafters,
		Upgrades,
		Vault,
		Sell,
	};

	public enum Mode {
		Browsing,
		RecipeSelection,
		VaultOverflow,
	}

	private const string DEFAULT_CRAFTER_BUTTON_TEXT = "Shopkeepers";
	/// <summary>
	/// Label for the middle button in overflow mode, where that button opens the Sell state instead
	/// of the crafter list.
	/// </summary>
	private const string OVERFLOW_MODE_CRAFTER_BUTTON_TEXT = "Sell / Discard Items";
	
	// These public members are referenced when the prefab is instantiated
	public SpriteText Title;
	public BTButton PrinceStatusButton;
	public BTButton CraftersButton;
	public BTButton UpgradesButton;
	public BTButton HideButton;
	public SpriteText HideButtonText;
	public SpriteText MiddleButtonSpriteText;

	public SpriteText InventoryOverflowCurrent;
	public SpriteText InventoryOverflowMax;
	public SpriteText InventoryOverflowDirections;

	// Change this to TRUE to force the overflow UI to show up,
	// and be impossible to leave.
	public static bool FORCE_OVERFLOW_UI = false;

	/// <summary>
	/// Indexed by (int)CourtState. The Vault and Sell slots both hold the
	/// GetComponent&lt;VaultContainer&gt; result, and Show receives the state so that one component
	/// serves both.
	/// </summary>
	private ICourtMenu[] _courtMenus;
	private CourtWindowLayout _layout;
	
	/// <summary>
	/// _state is the requested state; _lastState is the one whose menu is currently shown, and
	/// RefreshDisplayState swaps menus only when they differ.
	/// </summary>
	private CourtState _state;
	private CourtState _lastState;
	/// <summary>
	/// Remembers whether the crafters button should reopen the detailed view or the list.
	/// </summary>
	private bool _inDetailedCrafterView;
	private Mode _mode;
	/// <summary>
	/// Set by EnterRecipeSelectionMode; OnRecipeSelected does nothing while it is null.
	/// </summary>
	private RecipeSelectedDelegate _onRecipeSelectedCallback;

	public void EnterRecipeSelectionMode(RecipeSelectedDelegate callback) {
		// Ignored while in overflow mode and the vault is still over its limit.
		if (_mode == Mode.VaultOverflow && !CanExitOverflowMode()) {
			return;
		}
		
		_onRecipeSelectedCallback = callback;
		_mode = Mode.RecipeSelection;
		_layout.SetMode(CourtWindowLayout.Mode.Normal);
		foreach (ICourtMenu courtMenu in _courtMenus) {
			courtMenu.SetMode(_mode);
		}
	}

	public void EnterVaultOverflowMode() {
		// This function requires the connection and the game instance to be set up.
		Assert.Test(
			Globals.ConnectionMgr != null &&
			Globals.ConnectionMgr.PlayerDescription != null &&
			Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable != null &&
			Globals.GameInstance != null &&
			Globals.GameInstance.Game != null
		);
		// Only the requested state changes here; the vault menu appears at the next
		// RefreshDisplayState.
		SetCourtState(CourtState.Vault);
		_mode = Mode.VaultOverflow;
		_layout.SetMode(CourtWindowLayout.Mode.VaultOverflow);
		foreach (ICourtMenu courtMenu in _courtMenus) {
			courtMenu.SetMode(_mode);
		}

		MiddleButtonSpriteText.Text = OVERFLOW_MODE_CRAFTER_BUTTON_TEXT;
	}

	/// <summary>
	/// Runs from Awake and OnHide, and is refused while overflow mode cannot be left, so a hide
	/// during overflow keeps that mode.
	/// </summary>
	private void EnterBrowsingMode() {
		if (_mode == Mode.VaultOverflow && !CanExitOverflowMode()) {
			return;
		}
		
		_mode = Mode.Browsing;
		_layout.SetMode(CourtWindowLayout.Mode.Normal);
		foreach (ICourtMenu courtMenu in _courtMenus) {
			courtMenu.SetMode(_mode);
		}
		MiddleButtonSpriteText.Text = DEFAULT_CRAFTER_BUTTON_TEXT;
		// Sell is set only from overflow mode in OnCraftersButtonClicked, so leaving that mode
		// drops back to the crafter list.
		if (_state == CourtState.Sell) {
		    _state = CourtState.Crafters;
		}
	}

	/// <summary>
	/// Allows leaving overflow mode once the vault is back within its limit. If the connection or
	/// game is missing, it returns true and asserts that overflow mode is not active, because
	/// EnterVaultOverflowMode asserts those same objects exist.
	/// </summary>
	private bool CanExitOverflowMode() {
		if (
			Globals.ConnectionMgr == null ||
			Globals.ConnectionMgr.PlayerDescription == null ||
			Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable == null ||
			Globals.GameInstance == null ||
			Globals.GameInstance.Game == null) {
			Assert.Test(_mode != Mode.VaultOverflow);
			return true;
		}
		
		// While forced, overflow mode can never be left.
		if (FORCE_OVERFLOW_UI) {
			return false;
		}
		
		PlayerDescription pd = Globals.ConnectionMgr.PlayerDescription;
		PlayerGoldenGoodsRewardTable gCT = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable;
		Config config = Globals.GameInstance.Game.Config;
		return !pd.IsOverVaultLimit(gCT, config);
	}

	/// <summary>
	/// If the editor overrides name an allowed recipe, this jumps straight to that recipe's
	/// detailed view. Otherwise it reopens whichever crafter view was last used.
	/// </summary>
	public void DisplayCrafterMenu () {
		// Check whether the passed-in instance has the overrides necessary to control what shopkeepers the player sees.
		GameInstance gameInstance = Globals.GameInstance;
		bool displayedRecipeFiltered = gameInstance != null &&
									   gameInstance.Game.EditorGameOverrides != null && 
									   !string.IsNullOrEmpty(gameInstance.Game.EditorGameOverrides.OnlyAllowedRecipe);

		// If it was filtered, exactly the first recipe found should be displayed when the player presses the crafter button
		if (displayedRecipeFiltered) {
			DisplayDetailedCrafterMenu(Globals.GameInstance.Game.EditorGameOverrides.OnlyAllowedRecipe);
			return;
		}

		SetCourtState(_inDetailedCrafterView ? CourtState.DetailedCrafter : CourtState.Crafters);
		RefreshDisplayState();
	}

	/// <summary>
	/// The state is applied and the menu shown before the packages arrive, so SetPackages runs on a
	/// menu that is already visible.
	/// </summary>
	public void DisplayFilteredCrafterMenu(List<GoodDescPackage> filter) {
		SetCourtState(CourtState.FilteredCrafters);
		RefreshDisplayState();

		var fm = _courtMenus[(int)CourtState.FilteredCrafters] as FilteredCrafterMenu;
		if (fm == null) {
			return;
		}
		fm.SetPackages(filter);
	}

	/// <summary>
	/// Returns without changing state if the game instance, good manager or prince is missing.
	/// </summary>
	public void DisplayDetailedCrafterMenu (string outputGoodKey) {
		if (Globals.GameInstance == null) {
			return;
		}
		
		GoodDescMgr mgr = Globals.GameInstance.Game.Config.GoodDescMgr;
		PrinceDescription prince = Globals.GameInstance.PrinceDescription;
		if (mgr == null || prince == null) {
			return;
		}
		
		_inDetailedCrafterView = true;
		SetCourtState(CourtState.DetailedCrafter);

		var dCM = _courtMenus[(int)CourtState.DetailedCrafter] as DetailedCrafterMenu;
		if (dCM != null) {
			// History is cleared before the new recipe is set, so the detailed view starts fresh
			// for each request.
			dCM.ClearHistory();
			// Resolves the key to its package and then to the prince-specific good description.
			var good = mgr.LookupGoodsDescPackage(outputGoodKey).GetGoodDesc(mgr, prince);
			dCM.SetRecipe(good);
			dCM.UpdateUi();
		}
		RefreshDisplayState();
	}

	/// <summary>
	/// Unlike the key overload, the given description is used as is, with no prince lookup.
	/// </summary>
	public void DisplayDetailedCrafterMenu(GoodDesc goodDesc) { // for CourtIngredientClicker
		_inDetailedCrafterView = true;
		SetCourtState(CourtState.DetailedCrafter);

		var dCM = _courtMenus[(int)CourtState.DetailedCrafter] as DetailedCrafterMenu;
		if (dCM != null) {
			dCM.ClearHistory();
			dCM.SetRecipe(goodDesc);
			dCM.UpdateUi();
		}
		RefreshDisplayState();
	}

	public void DisplayVaultMenu () {
		SetCourtState(CourtState.Vault);
	}

	/// <summary>
	/// OnHide hides the active menu without resetting _lastState, so RefreshDisplayState would not
	/// show it again; it is shown here instead. Upgrade entries are refreshed on every show,
	/// whatever the state.
	/// </summary>
	public override void OnShow () {
		// Show the appropriate menu.
		int stateInt = (int)_state;
		if (stateInt >= 0 && stateInt < _courtMenus.Length) {
			_courtMenus [stateInt].Show (_state);
		}

		UpgradeMenu upgradeMenu = _courtMenus[(int)CourtState.Upgrades] as UpgradeMenu;
		if (upgradeMenu != null) {
			upgradeMenu.RefreshEntries();
		}
	}

	public override void OnHide () {
		EnterBrowsingMode();
		// The court is closed! Hide whatever menu was shown.
		int stateInt = (int)_state;
		if (stateInt >= 0 && stateInt < _courtMenus.Length) {
			_courtMenus [stateInt].Hide ();
		}
		
		GameObject obj = GameObject.FindGameObjectWithTag ("GameUI");
		if (obj != null) {
			GameUI gameUI = obj.GetComponent<GameUI>();
			gameUI.ClearRecipediaSelection();
		}
		// Done after the hide, so the next show opens the full crafter list instead of the
		// filtered one.
		if (_state == CourtState.FilteredCrafters) {
			_state = CourtState.Crafters;
		}
		base.OnHide ();
	}

	public void Awake () {
		// Populate the list of menus.
		_courtMenus = new ICourtMenu[7];
		_courtMenus [(int)CourtState.Status] = GetComponent<StatusMenu> ();
		_courtMenus [(int)CourtState.Crafters] = GetComponent<CrafterMenu> ();
		_courtMenus [(int)CourtState.FilteredCrafters] = GetComponent<FilteredCrafterMenu>();
		_courtMenus [(int)CourtState.DetailedCrafter] = GetComponent<DetailedCrafterMenu> ();
		_courtMenus [(int)CourtState.Upgrades] = GetComponent<UpgradeMenu> ();
		_courtMenus [(int)CourtState.Vault] = GetComponent<VaultContainer> ();
		_courtMenus [(int)CourtState.Sell] = GetComponent<VaultContainer> ();

		_layout = GetComponent<CourtWindowLayout>();
		
		// Default to the crafters menu.
		_state = CourtState.Crafters;
		// None differs from every real state, so the first RefreshDisplayState shows the default
		// menu.
		_lastState = CourtState.None;
		EnterBrowsingMode();

		// Hide each menu so it doesn't appear.
		foreach (ICourtMenu courtMenu in _courtMenus) {
			courtMenu.Hide ();
			courtMenu.UpdateUi();
		}

		// Detail and recipe selections from the crafter menus are routed back here.
		CrafterMenu crafterMenu = _courtMenus[(int)CourtState.Crafters] as CrafterMenu;
		if (crafterMenu != null) {
			crafterMenu.SubscribeToDetailedCrafterSelectedEvent(OnDetailedCrafterSelected);
			crafterMenu.SubscribeToRecipeSelectedEvent(OnRecipeSelected);
		}

		FilteredCrafterMenu filteredCrafterMenu = _courtMenus[(int)CourtState.FilteredCrafters] as FilteredCrafterMenu;
		if (filteredCrafterMenu != null) {
			filteredCrafterMenu.SubscribeToDetailedCrafterSelectedEvent(OnDetailedCrafterSelected);
			filteredCrafterMenu.SubscribeToRecipeSelectedEvent(OnRecipeSelected);
		}

		DetailedCrafterMenu detailedCrafterMenu = _courtMenus[(int)CourtState.DetailedCrafter] as DetailedCrafterMenu;
		if (detailedCrafterMenu != null) {
			detailedCrafterMenu.SubscribeToRecipeSelectedEvent(OnRecipeSelected);
		}

		UpgradeMenu upgradeMenu = _courtMenus[(int)CourtState.Upgrades] as UpgradeMenu;
		if (upgradeMenu != null) {
			upgradeMenu.SubscribeToRecipeUpgradeEvent(OnRecipeUpgrade);
		}

		if (Globals.GameInstance != null) {
			Player player = Globals.GameInstance.LocalPlayer;
			Title.Text = string.Format ("{0}'s Court", player.DisplayName);
		}
	}

	/// <summary>
	/// State set by click handlers takes effect here on the next frame.
	/// </summary>
	public override void Update () {
		base.Update ();
		RefreshDisplayState ();
	}

	/// <summary>
	/// Each tab button is disabled while its own section is showing; the crafters button counts
	/// Sell and both crafter views as its section.
	/// </summary>
	private void RefreshTabButtonDisplayStates () {
		// Determines which tab buttons should be enabled and disabled.
		CraftersButton.controlIsEnabled = !(_state == CourtState.Crafters
											|| _state == CourtState.DetailedCrafter 
											|| _state == CourtState.FilteredCrafters 
											|| _state == CourtState.Sell);
		PrinceStatusButton.controlIsEnabled = !(_state == CourtState.Vault);
		UpgradesButton.controlIsEnabled = !(_state == CourtState.Upgrades);

		// On a required map, only the button for the current section stays visible and the others
		// are hidden.
		if (GameInstance != null
			&& Globals.GameInstance.Game.Config.MapDescMgr.IsRequiredMap(null, GameInstance.Game.GameDescription.MapShortDesc.Key)) {
			CraftersButton.gameObject.SetActive(!CraftersButton.controlIsEnabled);
			PrinceStatusButton.gameObject.SetActive(!PrinceStatusButton.controlIsEnabled);
			UpgradesButton.gameObject.SetActive(!UpgradesButton.controlIsEnabled);
		}
	}

	private void RefreshVaultOverflowState() {
		// Outside overflow mode, the hide button is always enabled.
		if (_mode != Mode.VaultOverflow) {
			CourtUtil.SetButtonEnabledState(HideButton, HideButtonText, true);
			return;
		}

		if (
			Globals.ConnectionMgr == null ||
			Globals.ConnectionMgr.PlayerDescription == null ||
			Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable == null ||
			Globals.GameInstance == null ||
			Globals.GameInstance.Game == null) {
			return;
		}
		
		PlayerDescription pd = Globals.ConnectionMgr.PlayerDescription;
		PlayerGoldenGoodsRewardTable gCT = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable;
		Config config = Globals.GameInstance.Game.Config;
		// Holds the used slot count. For example, 13 used of 12 available shows the overflow UI
		// and disables hiding, while 12 of 12 allows hiding.
		int freeVaultSlots = pd.CalculateVaultSlotsUsed(gCT, config);
		int maxVaultSlots = pd.AvailableVaultSlots;
		bool displayOverflowUi = freeVaultSlots > maxVaultSlots || FORCE_OVERFLOW_UI;

		// Disable the hide button if we're in overflow mode with too many entries.
		bool isOkayToHide = !displayOverflowUi;
		CourtUtil.SetButtonEnabledState(HideButton, HideButtonText, isOkayToHide);

		// Update the display for the inventory size:
		string freeStr = freeVaultSlots.ToString(System.Globalization.CultureInfo.InvariantCulture);
		string maxStr = maxVaultSlots.ToString(System.Globalization.CultureInfo.InvariantCulture);
		InventoryOverflowCurrent.Text = freeStr;
		InventoryOverflowMax.Text = string.Format(" of {0} vault spaces full", maxStr);
		InventoryOverflowDirections.Text = displayOverflowUi ?
			"Train, ship items, or buy slots to free space before you play" :
			"Success! Close this window to begin playing";

		// Fix the position of the max text. If freeStr has a different length
		// the display won't look good, so we need to recalculate the position of
		// "_ of 12 vault spaces full" every time.
		float curTextOffset = InventoryOverflowCurrent.GetScreenWidth(freeStr);
		Vector3 childPos = InventoryOverflowCurrent.gameObject.transform.localPosition;
		Vector3 newPos = new Vector3(
			childPos.x + curTextOffset,
			childPos.y,
			childPos.z
		);
		InventoryOverflowMax.gameObject.transform.localPosition = newPos;

		// Update the color for the inventory size:
		InventoryOverflowCurrent.SetColor(displayOverflowUi ? CourtUtil.FailureColor : CourtUtil.SuccessColor);
		InventoryOverflowDirections.SetColor(displayOverflowUi ? CourtUtil.FailureColor : CourtUtil.SuccessColor);
	}

	/// <summary>
	/// Buttons and overflow text refresh on every call, but menus change only when the requested
	/// state differs from the shown one.
	/// </summary>
	public void RefreshDisplayState () {
		RefreshTabButtonDisplayStates();
		RefreshVaultOverflowState();

		// Determine whether the state has changed.
		bool newStateIsActive = _state != _lastState;
		if (!newStateIsActive) {
			return;
		}
		
		// Hide the old menu.
		int lastStateInt = (int)_lastState;
		if (lastStateInt >= 0 && lastStateInt < _courtMenus.Length) {
			_courtMenus [lastStateInt].Hide ();
		}

		// Show the new menu.
		int stateInt = (int)_state;
		if (stateInt >= 0 && stateInt < _courtMenus.Length) {
			_courtMenus [stateInt].Show (_state);
			// The new menu hooks into the layout after Show, and the layout is then forced to
			// refresh.
			_courtMenus [stateInt].HookIntoWindowLayout (_layout);
			_layout.ForceRefresh();
		}

		_lastState = _state;
	}

	/// <summary>
	/// Only records the state; the display changes at the next RefreshDisplayState.
	/// </summary>
	private void SetCourtState (CourtState newState) {
		_state = newState;
	}

	[UsedImplicitly]
	public void OnVaultButtonClicked () {
		SetCourtState (CourtState.Vault);
	}
	
	[UsedImplicitly]
	public void OnCraftersButtonClicked () {
		// In overflow mode, the crafters button opens the Sell view instead.
		if (_mode == Mode.VaultOverflow) {
			SetCourtState(CourtState.Sell);
			return;
		} 
		SetCourtState(_inDetailedCrafterView ? CourtState.DetailedCrafter : CourtState.Crafters);
	}
	
	[UsedImplicitly]
	public void OnUpgradesButtonClicked () {
		SetCourtState (CourtState.Upgrades);
	}

	[UsedImplicitly]
	public void OnHideButtonClicked () {
		Release();
	}

	/// <summary>
	/// Returns to the list and clears the detailed-view flag, so the crafters button reopens the
	/// list.
	/// </summary>
	[UsedImplicitly]
	public void OnListButtonClicked () {
		Assert.Test(_state == CourtState.DetailedCrafter);
		_inDetailedCrafterView = false;
		SetCourtState(CourtState.Crafters);
	}

	[UsedImplicitly]
	public void OnSetRecipeButtonClicked() {
		Assert.Test(_state == CourtState.DetailedCrafter);
		var courtMenu = _courtMenus[(int) _state];
		var dCM = courtMenu as DetailedCrafterMenu;
		if (dCM != null) {
			OnRecipeSelected(dCM.GoodDesc);
		}
	}

	/// <summary>
	/// Goes through the key lookup so the prince-specific description is shown.
	/// </summary>
	private void OnDetailedCrafterSelected (GoodDesc goodDesc) {
		DisplayDetailedCrafterMenu(goodDesc.Key);
	}

	/// <summary>
	/// The level starts from the description, is replaced by the prince's current recipe level when
	/// one is known, and is clamped to the recipe's highest level. For example, a known level of 5
	/// on a recipe whose highest level is 3 gives 3. A null description sends empty keys and level
	/// 0, and level 0 skips the clamp.
	/// </summary>
	private void OnRecipeSelected (GoodDesc goodDesc) {
		if (_onRecipeSelectedCallback == null) {
			return;
		}
		
		// GetLastLearnedLevel in the same format as the recipe book.
		PrinceDescription pd = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		string goodKey = goodDesc != null ? goodDesc.Key : string.Empty;
		string subKey = goodDesc != null ? goodDesc.SubKey : string.Empty;
		int goodLevel = goodDesc != null ? goodDesc.Level : 0;
		
		if (pd != null && goodDesc != null) {
			PrinceRecipeLevelInfoEntry info = pd.PrinceRecipeLevelInfo.GetCurrentGoodInfo(Globals.GameInstance.Game.Config.GoodDescMgr, goodDesc.Key);
			if (info != null) {
				goodLevel = info.GoodLevel;
			}
		}
		// To make sure we don't crash if the level is wrong, use the highest level of the recipe in that case.
		if (goodLevel > 0 && goodDesc != null) {
			goodLevel = Math.Min(goodLevel, goodDesc.HighestLevel());
		}
		
		_onRecipeSelectedCallback.Invoke(
			goodKey,
			subKey,
			goodLevel
		);
		Release();
	}

	/// <summary>
	/// A major upgrade, or a major upgrade at the next level, rebuilds the upgrade entry. Only a
	/// major upgrade rebuilds the crafter entry. Every present menu then refreshes.
	/// </summary>
	private void OnRecipeUpgrade (GoodDescPackage upgradedPackage, bool isMajorUpgrade, bool isNextLevelMajorUpgrade) {
		CrafterMenu crafterMenu = _courtMenus[(int) CourtState.Crafters] as CrafterMenu;
		UpgradeMenu upgradeMenu = _courtMenus[(int) CourtState.Upgrades] as UpgradeMenu;
		DetailedCrafterMenu detailedCrafterMenu = _courtMenus[(int) CourtState.DetailedCrafter] as DetailedCrafterMenu;
		FilteredCrafterMenu filteredCrafterMenu = _courtMenus[(int)CourtState.FilteredCrafters] as FilteredCrafterMenu;

		bool isPostLearningMajorUpgrade = isMajorUpgrade || isNextLevelMajorUpgrade;
		if (isPostLearningMajorUpgrade && upgradeMenu != null) {
			upgradeMenu.RebuildEntryOnUpgrade(upgradedPackage);
		}
		
		bool isNowKnownMajorUpgrade = isMajorUpgrade;
		if (isNowKnownMajorUpgrade && crafterMenu != null) {
			crafterMenu.RebuildEntryOnUpgrade(upgradedPackage);
		}

		if (crafterMenu != null) {
			crafterMenu.RefreshEntries();
		}

		if (filteredCrafterMenu != null) {
			filteredCrafterMenu.RefreshEntries();
		}

		if (upgradeMenu != null) {
			upgradeMenu.RefreshEntries();
		}

		if (detailedCrafterMenu != null) {
			detailedCrafterMenu.RefreshRecipe();
		}
	}
}
