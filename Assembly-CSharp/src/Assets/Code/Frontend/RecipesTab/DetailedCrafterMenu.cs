/*
 * Shows one good in detail (title, description, level or lock message, output icon, ingredient
 * icons and junk marker) above a list of related recipes. Navigation goes through
 * RecipeBrowserHistory: SetRecipe records the good and draws it, while the back and forward
 * buttons draw whatever good the history returns without recording it again. Picking an ingredient
 * icon or a list entry's detail view navigates here through SetRecipe, and a set-recipe click is
 * passed on to subscribers. The history's change event enables the back and forward buttons only
 * when there is somewhere to go.
 */
using System.Collections.Generic;
using System;
using System.Globalization;

using JetBrains.Annotations;

using UnityEngine;

using LanleVo.Simulation;

public class DetailedCrafterMenu : RecipeScrollListMenu
{
 	/// <summary>
 	/// Created in Awake, which also subscribes OnHistoryChanged, so Awake must run before SetRecipe
 	/// or the navigation buttons are used.
 	/// </summary>
 	private RecipeBrowserHistory _history;
	private CourtIcon _outputGoodIcon;
	private List<CourtIcon> _inputGoodIcons;
	private List<CourtIcon> _craftIcons;
	
	public BTButton SetRecipeButton;
	public GameObject SubDescEntryPrefab;
	public SpriteText SetRecipeButtonText;
	public BTButton HeaderBack;
	public SpriteText TitleLabel;
	public SpriteText LevelLabel;
	public SpriteText GoldLabel;
	public SpriteText LevelGateLabel;
	public SpriteText Description;
	public BTButton IconBack;
	public BTButton ProducesJunkIcon;
	public SpriteText IngredientsLabelCrystal;
	
	private Court.Mode _mode;
	
	event OnCrafterSelected RecipeSelectedEvent;
	
	/// <summary>
	/// Key of the good being shown; CreateListOfRecipesToDisplay builds its list from it, and
	/// GetEntryPrefab compares against it.
	/// </summary>
	public string DisplayedGoodKey { get; private set; }
	
    public override void Awake()
    {
        base.Awake();
        
        _history = new RecipeBrowserHistory();
        _history.OnHistoryChangedEvent += this.OnHistoryChanged;
    }

    public LanleVo.Simulation.GoodDesc GoodDesc	{ get; set; }

	/// <summary>
	/// Unlike CrafterMenu, this also shows the set-recipe button when switching into
	/// RecipeSelection while the menu is open.
	/// </summary>
	public override void SetMode(Court.Mode mode)
	{
		if(_mode == mode)
			return;
		
		_mode = mode;
		
		if(_mode == Court.Mode.RecipeSelection && IsBeingShown())
		{
			SetRecipeButton.gameObject.SetActive(true);
		}
		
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

 	public override void UpdateUi()
 	{
 		//don't filter descs in RecipeBrowser
 	}
 	
	/// <summary>
	/// Uses the header's active state as the open flag, because Show turns it on and Hide turns it
	/// off.
	/// </summary>
	bool IsBeingShown()
	{
		return HeaderBack.gameObject.activeSelf;
	}

	#region MenuInterface
	
    public override void Show(Court.CourtState state)
    {
		base.Show(state);
        HeaderBack.gameObject.SetActive(true);
        ScrollBack.gameObject.SetActive(true);
        
        if(_mode == Court.Mode.RecipeSelection)
        {
        	SetRecipeButton.gameObject.SetActive(true);
        }
        
        CourtUtil.SetButtonEnabledState(ListButton, ListButtonText, true);
        
        // Brings the back and forward buttons in line with the history, which SetRecipe or
        // ClearHistory may have changed while the menu was hidden.
        OnHistoryChanged();
	}

	public override void Hide()
	{
		base.Hide();
		
		HeaderBack.gameObject.SetActive(false);
		ScrollBack.gameObject.SetActive(false);
		SetRecipeButton.gameObject.SetActive(false);
	}
	
	public override void HookIntoWindowLayout(CourtWindowLayout layout)
	{
        base.HookIntoWindowLayout(layout);
		
        // The base call runs first; a null layout leaves nothing to set up, otherwise the layout's
        // filter is switched off for this view.
        if (layout == null) return;
        
        layout.DisableFilter();
	}
	
	#endregion

 	public void SubscribeToRecipeSelectedEvent(OnCrafterSelected callback)
 	{
 		RecipeSelectedEvent += callback;
 	}
 	
 	private void OnRecipeSelectedEvent(LanleVo.Simulation.GoodDesc goodDesc)
 	{
 		if(RecipeSelectedEvent != null) 
 			RecipeSelectedEvent(goodDesc);
 	}
 	
	[UsedImplicitly]
	public void OnBackButtonClicked()
	{
		// Back and Forward have already moved the history, so the good they return is drawn
		// through SetRecipeInternal, which does not record it again; null means there is nowhere
		// to go.
		GoodDesc desc = _history.Back();
		if(desc != null)
		{
			SetRecipeInternal(desc);
		}
	}

	[UsedImplicitly]
	public void OnForwardButtonClicked()
	{
		GoodDesc desc = _history.Forward();
		if(desc != null)
		{
			SetRecipeInternal(desc);
		}
	}
	
	public void OnHistoryChanged()
	{
        bool enableBack = !_history.IsBackEmpty();
		CourtUtil.SetButtonEnabledState(BackButton, BackButtonText, enableBack);

        bool enableForward = !_history.IsForwardEmpty();
		CourtUtil.SetButtonEnabledState(ForwardButton, ForwardButtonText, enableForward);
	}
	
	public void ClearHistory()
	{
		_history.Clear();
	}

	/// <summary>
	/// Records the good as the history's current good, which clears forward history, and then draws
	/// it.
	/// </summary>
	public void SetRecipe(LanleVo.Simulation.GoodDesc goodDesc)
	{
		Assert.Test(goodDesc != null);
		
		_history.SetCurrent(goodDesc);
		SetRecipeInternal(goodDesc);
	}
	
	public void RefreshRecipe()
	{
		if(GoodDesc != null)
		{
			SetRecipeInternal(GoodDesc);
		}
	}
	
	/// <summary>
	/// Draws goodDesc into the header, then clears the list so it can be refilled for this good.
	/// </summary>
	void SetRecipeInternal(LanleVo.Simulation.GoodDesc goodDesc)
	{
		DisplayedGoodKey = goodDesc.Key;
		GoodDesc = goodDesc;
		
		Config config = Globals.GameInstance.Game.Config;
		GoodDescMgr goodDescMgr = config.GoodDescMgr;
		GoodDescPackage package = goodDesc.GetPackage();
		
		PrinceDescription royalty = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		Player player = Globals.GameInstance.LocalPlayer;
		
		CourtUtil.UpdateSetRecipeButtonEnabledState(SetRecipeButton, SetRecipeButtonText, package, royalty, config);

		// The icons are built only once, on the first draw, while _inputGoodIcons is still null;
		// if no object carries the tag, the container is left as it was.
		if(_inputGoodIcons == null)
		{
			GameObject goodsPrefabContainer = GameObject.FindGameObjectWithTag("GoodsPrefabContainer");
			if(goodsPrefabContainer != null)
				_goodsPrefabContainer = goodsPrefabContainer.GetComponent<GoodsPrefabContainer>();

			_outputGoodIcon = CourtUtil.CreateGoodIcon(_goodsPrefabContainer, IconBack.transform, null);
			if(_outputGoodIcon.Object != null)
			{
				// Example: an IconBack 40 units tall gives an offset of -20, which sets the output
				// icon down by half the back's height.
				int iconOffset = (int)(-1.0f * IconBack.sizeOnScreen.y * 0.5f);
				_outputGoodIcon.Object.transform.localPosition = new UnityEngine.Vector3(0.0f, iconOffset, -0.5f);
			}
                        
			// Twelve ingredient icons are made up front and reused; clicking one calls
			// OnDetailedCrafterSelected, which navigates to that ingredient.
			_inputGoodIcons = CourtUtil.CreateGoodIcons(12, GoodRenderType.UI, _goodsPrefabContainer, HeaderBack.transform, null, IngredientPrefab, OnDetailedCrafterSelected);
		}
        
        if (goodDesc != null)
		{
			TitleLabel.Text = goodDesc.ShopKeeper;
			
			Description.Text = goodDesc.Description;
			
			CourtUtil.SetSpriteContent(_outputGoodIcon, goodDesc.Key);

			// There are three cases. With no prince description, the good's own level and base
			// value are shown. If the level gate is passed, the prince's level and value are
			// shown. Otherwise level and gold are hidden and the lock message is shown instead.
			if(royalty == null)
			{
				LevelLabel.Text = string.Format("Level {0} {1}", goodDesc.Level, goodDesc.Occupation);
				GoldLabel.Text = string.Format("{0} gold", goodDesc.GetCurrValue(null));
				LevelLabel.gameObject.SetActive(true);
				GoldLabel.gameObject.SetActive(true);
				LevelGateLabel.gameObject.SetActive(false);
			}
			else if(package.IsLevelGatePassed(royalty, config, Globals.GameInstance.Game))
			{
				PrinceRecipeLevelInfoEntry entry = royalty.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, goodDesc.Key);

				// The prince's level can be higher than the good's highest level; for example,
				// level 7 on a good whose top level is 5 displays as 5.
				int clampedLevel = entry.GoodLevel;
				clampedLevel = Math.Min(clampedLevel, goodDesc.HighestLevel());

				LevelLabel.Text = string.Format("Level {0} {1}", clampedLevel, goodDesc.Occupation);
				GoldLabel.Text = string.Format("{0} gold", goodDesc.GetCurrValue(royalty));
				LevelLabel.gameObject.SetActive(true);
				GoldLabel.gameObject.SetActive(true);
				LevelGateLabel.gameObject.SetActive(false);
			}
			else
			{
				// The title comes from the player's display name and is uppercased with the
				// invariant culture, so the casing does not depend on the device's locale.
				string title = GameUiUtil.ExtractPrinceTitleFromPlayerDisplayName(player.DisplayName).ToUpper(CultureInfo.InvariantCulture);
				LevelGateLabel.Text = string.Format("LOCKED UNTIL {0} LEVEL {1}", title, package.LevelGate);
				LevelLabel.gameObject.SetActive(false);
				GoldLabel.gameObject.SetActive(false);
				LevelGateLabel.gameObject.SetActive(true);
			}            

			
			//set the ingredient goods
			CourtUtil.RecipeIconInfo recipeInfo = CourtUtil.CreateRecipeIconInfo(goodDesc);
			CourtUtil.SetIconContent(_inputGoodIcons, recipeInfo.GoodKeys, GoodIconAlignment.Left);
			CourtUtil.SetCrystalLabelText(IngredientsLabelCrystal, recipeInfo);
			CourtUtil.LayoutGoodIcons(_inputGoodIcons, recipeInfo.IsCrystalRecipe(), IngredientsLabelCrystal, GoodIconAlignment.Left, -77);
			
			//place the junk icon
			if (!goodDesc.AllowJunk)
			{
				ProducesJunkIcon.gameObject.SetActive(false);
			}
			else if (_inputGoodIcons.Count > 0)
			{
				CourtIcon firstIcon = _inputGoodIcons[0];
				UnityEngine.Vector3 origPos = firstIcon.Object.transform.localPosition;
				// Example: a non-crystal recipe, a junk icon 20 wide and a first ingredient at x =
				// 100 give an offset of 10 + 10 + 18 = 38, so the junk icon sits at x = 62, left
				// of the ingredients; crystal recipes leave out the extra 18.
				float extraIconSpace = recipeInfo.IsCrystalRecipe() ? 0.0f : 18.0f;
				float junkIconWidthHalf = ProducesJunkIcon.sizeOnScreen.x * 0.5f;
				float xOffset = 10.0f + junkIconWidthHalf + extraIconSpace;
				float xPosition = origPos.x - xOffset;
				UnityEngine.Vector3 junkLocalPos = ProducesJunkIcon.gameObject.transform.localPosition;
				ProducesJunkIcon.gameObject.transform.localPosition = new UnityEngine.Vector3(xPosition, junkLocalPos.y, junkLocalPos.z);
				ProducesJunkIcon.gameObject.SetActive(true);     
			}
		}
		
		//push down the good icons
		foreach(CourtIcon icon in _inputGoodIcons)
		{
			// Every draw lowers each input icon by 50 units from its current local position, after
			// the layout call above.
			UnityEngine.Vector3 pos = icon.Object.transform.localPosition;
			pos.y -= 50.0f;
			icon.Object.transform.localPosition = pos;
		}		
		
		// The existing entries belong to the previous good, so they are destroyed and _dirty is
		// set for the base list to act on the new good.
		DestroyAllEntries();
		
		_dirty = true;
	}
 	
 	protected override GameObject GetEntryPrefab(LanleVo.Simulation.GoodDesc goodDesc)
 	{
 		//if displaying crafter detailed view, a special subdesc prefab is used instead of a list entry
 		if(goodDesc.Key == DisplayedGoodKey)
 		{
 			return SubDescEntryPrefab;
 		}
 		else
 		{
 			return base.GetEntryPrefab(goodDesc);
 		}
 	}
 	
    /// <summary>
    /// Wired the same way as in CrafterMenu, but a detailed selection here navigates in place
    /// through OnDetailedCrafterSelected.
    /// </summary>
    protected override void ScrollListEntryCustomInit(IUIListObject entry, LanleVo.Simulation.GoodDesc goodDesc)
    {
    	CrafterEntry crafterEntry = entry.gameObject.GetComponent<CrafterEntry>();
		crafterEntry.SetRecipe(goodDesc, _goodsPrefabContainer);
		crafterEntry.SetMode(_mode);
		crafterEntry.SubscribeToDetailedCrafterSelectedEvent(OnDetailedCrafterSelected);
		crafterEntry.SubscribeToSetRecipeEvent(OnRecipeSelectedEvent);
    }
    
    private void OnDetailedCrafterSelected(LanleVo.Simulation.GoodDesc goodDesc)
    {
    	SetRecipe(goodDesc);
    }
    
    /// <summary>
    /// Builds the list in two parts: first the other descriptions in the displayed package at the
    /// prince's current level, then the recipes that take this good as an ingredient.
    /// </summary>
    protected override List<LanleVo.Simulation.GoodDesc> CreateListOfRecipesToDisplay()
    {
		List<GoodDesc> displayedDescs = new List<GoodDesc>();
		
		//add crafting recipes that have this df as the output
		Config config = Globals.GameInstance.Game.Config;
		GoodDescPackage package = config.GoodDescMgr.LookupGoodsDescPackage(DisplayedGoodKey);
		
		PrinceDescription royalty = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		GoodDescMgr goodDescMgr = config.GoodDescMgr;
		GoodDesc currentDesc = GoodDesc;
		
		// If GoodDesc is unset, the package supplies the description that fits the prince.
		if(currentDesc == null && package != null)
		{
			currentDesc = package.GetGoodDesc(goodDescMgr, royalty);
		}
		
		// Only crafted goods whose key does not contain "goodtype" get their level siblings;
		// without a prince description the level used is int.MaxValue.
		if(currentDesc.GoodType == GoodType.Crafted && !currentDesc.Key.Contains("goodtype")) 
		{
			int currentHighestLevel = int.MaxValue;
			if(royalty != null)
			{
				PrinceRecipeLevelInfoEntry levelInfo = royalty.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, currentDesc.Key);
				currentHighestLevel = levelInfo.GoodLevel;
			}
			
			List<GoodDesc> differentLevels = package.GetGoodDescsForLevel(currentHighestLevel);
			foreach(GoodDesc d in differentLevels)
			{
				// The description already shown in the header is skipped.
				if(d != GoodDesc)
					displayedDescs.Add(d);
			}
		}
		
		//search for what crafters use this good as an ingredient in a recipe
		string keyToSearch = currentDesc != null && currentDesc.GoodType == GoodType.Crystal ? "goodtype_crystal" : DisplayedGoodKey;
		// Crystal goods are searched under the shared crystal key instead of their own key.
		IEnumerable<LanleVo.Simulation.GoodDesc> matches = goodDescMgr.GetRecipesWithGoodAsIngredient(royalty, keyToSearch);
		if(matches != null)
		{
			foreach(GoodDesc desc in matches)
			{
				// With a prince description, recipes whose level gate is not passed are left out;
				// without one, every match is kept.
				if(royalty == null || desc.GetPackage().IsLevelGatePassed(royalty, config, Globals.GameInstance.Game))
				{
					displayedDescs.Add(desc);
				}
			}
		}

		return displayedDescs;
    }
}
