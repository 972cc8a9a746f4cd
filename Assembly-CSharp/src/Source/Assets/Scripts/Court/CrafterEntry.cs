using System;
using System.Collections.Generic;
using System.Globalization;
using LanleVo.Simulation;
using UnityEngine;

/// <summary>
/// List entry for the crafter viewer
/// </summary>
public class CrafterEntry : MonoBehaviour, IRecipeEntry
{
    private const int LARGE_OUTPUT_ICON_WIDTH = 160;
    private const int SMALL_OUTPUT_ICON_WIDTH = 55;

    public GameObject IngredientPrefab;
    public BTButton SetRecipeButton;
    public SpriteText SetRecipeButtonText;
    public BTButton OutputItemBack;
    public BTButton ProducesJunkIcon;
    public SpriteText LevelGateLabel; // We may need to display this, but it cannot rely on having available space.
    public SpriteText GoldValueLabel;
    public SpriteText DescLabel;
    public SpriteText CrystalLabel;
    public GameObject Back;

    private event OnCrafterSelected OnDetailedCrafterSelected;
    private event OnCrafterSelected OnRecipeSelected;

    private GoodDesc _outputGoodDesc;
    public GoodDescPackage GoodDescPackage { get; private set; }
    public bool IsLevelGatePassed { get; private set; }
    public int CurrValue { get; private set; }

    public void Refresh(GameInstance gameInstance, PrinceDescription princeDesc)
    {
        Assert.Test(GoodDescPackage != null);

        // Update the set recipe button.
        Player player = gameInstance.LocalPlayer;
        Config config = gameInstance.Game.Config;

        IsLevelGatePassed = true;

        if (Globals.ConnectionMgr.MapDescMode != MapDescMode.Edit)
        {
            IsLevelGatePassed = GoodDescPackage.IsLevelGatePassed(princeDesc, config, gameInstance.Game);
        }

        CourtUtil.UpdateSetRecipeButtonEnabledState(SetRecipeButton, SetRecipeButtonText, GoodDescPackage, princeDesc, config);

        // Update the output description and its appropriate gold value.
        int goodLevel = _outputGoodDesc.Level;
        if (princeDesc != null)
        {
            goodLevel = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(Globals.GameInstance.Game.Config.GoodDescMgr, _outputGoodDesc.Key).GoodLevel;
        }
        goodLevel = Math.Min(goodLevel, _outputGoodDesc.HighestLevel());

        DescLabel.Text = string.Format("{0} (Level {1})", _outputGoodDesc.DisplayName, goodLevel);

        CurrValue = _outputGoodDesc.GetCurrValue(princeDesc, -1);
        GoldValueLabel.Text = CurrValue.ToString(CultureInfo.InvariantCulture) + " gold";

        // Display the appropriate level gate we may not be able to show this to the user
        if (IsLevelGatePassed)
        {
            LevelGateLabel.gameObject.SetActive(false);
        }
        else
        {
            string princeTitle = GameUiUtil.ExtractPrinceTitleFromPlayerDisplayName(player.DisplayName).ToUpper(CultureInfo.InvariantCulture);
            LevelGateLabel.Text = string.Format("LOCKED UNTIL\n{0} LEVEL {1}", princeTitle, GoodDescPackage.LevelGate);
        }
    }

    public void SetMode(Court.Mode mode)
    {
        Assert.Test(_outputGoodDesc != null);

        // Disable set recipe if we are in viewer mode or are level gated.
        bool canDisplaySetRecipe = (mode == Court.Mode.RecipeSelection && IsLevelGatePassed);
        if (canDisplaySetRecipe)
        {
            SetRecipeButton.gameObject.SetActive(true);
            OutputItemBack.SetSizeOnScreen(LARGE_OUTPUT_ICON_WIDTH, OutputItemBack.sizeOnScreen.y);
        }
        else
        {
            SetRecipeButton.gameObject.SetActive(false);
            OutputItemBack.SetSizeOnScreen(SMALL_OUTPUT_ICON_WIDTH, OutputItemBack.sizeOnScreen.y);
        }
    }

    public void SetRecipe(GoodDesc goodDesc, GoodsPrefabContainer goodsPrefabContainer)
    {
        if (Globals.GameInstance == null || Globals.GameInstance.LocalPlayer == null)
        {
            return;
        }

        GameInstance instance = Globals.GameInstance;
        UIListItemContainer container = GetComponent<UIListItemContainer>();
        Config config = instance.Game.Config;
        PrinceDescription princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(instance.LocalPlayer.PrinceID);

        // Store a display package of the good -- defining what prefab we can create, display level, etc.
        GoodDescPackage = goodDesc.GetPackage();

        // Store the actual output for the crafter UI
        _outputGoodDesc = goodDesc;
        Assert.Test(_outputGoodDesc != null);
        
        // Creates a default recipe icon drawn with this index
        string outputGoodKey = _outputGoodDesc.Key;
        CourtIcon outputIcon = CourtUtil.CreateGoodIcon(goodsPrefabContainer, transform, container);
        CourtUtil.SetSpriteContent(outputIcon, outputGoodKey);

        // Position the output image at the far left
        outputIcon.Object.transform.localPosition = new Vector3(-203, CourtUtil.GOOD_ICON_OFFSET_Y, -10f);

        // Create icon info so we know how much stuff has to go in
        CourtUtil.RecipeIconInfo iconInfo = CourtUtil.CreateRecipeIconInfo(_outputGoodDesc);
       
        // Create a course of icons -- they are display only right now, really, and we do not actually know
        // whether or not we want the icon populated yet.
        List<CourtIcon> icons = CourtUtil.CreateGoodIcons(iconInfo.GoodKeys.Count, GoodRenderType.UI, goodsPrefabContainer, transform, container, IngredientPrefab, IssueDetailedCrafterEvent);
        CourtUtil.SetIconContent(icons, iconInfo.GoodKeys, GoodIconAlignment.Right);
        CourtUtil.SetCrystalLabelText(CrystalLabel, iconInfo);
        CourtUtil.LayoutGoodIcons(icons, iconInfo.IsCrystalRecipe(), CrystalLabel, GoodIconAlignment.Right, 208);

        // Leave the junk icon in a hidden state if it shouldn't be drawn, so any re-using of
        // the crafter entry in the scroller does not accidentally update this.
        if (!_outputGoodDesc.AllowJunk)
        {
            ProducesJunkIcon.gameObject.SetActive(false);
        }
        else if (icons.Count > 0)
        {
            Vector3 pos = iconInfo.IsCrystalRecipe() ? CrystalLabel.gameObject.transform.localPosition : icons[0].Object.transform.localPosition;
            float extraSpace = iconInfo.IsCrystalRecipe() ? 0 : 18;
            float thisWidth = ProducesJunkIcon.sizeOnScreen.x / 2;
            float offset = 10 + thisWidth + extraSpace;
            float newX = pos.x - offset;

            // Display the junk icon to the left of the first icon.
            Vector3 val = ProducesJunkIcon.gameObject.transform.localPosition;
            ProducesJunkIcon.gameObject.transform.localPosition = new Vector3(newX, val.y, val.z);
        }

        // Now that the icon parts are in place, update the display name, gold value, and extra detail sections
        Refresh(instance, princeDesc);
    }

    public void SubscribeToDetailedCrafterSelectedEvent(OnCrafterSelected callback)
    {
        OnDetailedCrafterSelected += callback;
    }

    public void SubscribeToSetRecipeEvent(OnCrafterSelected callback)
    {
        OnRecipeSelected += callback;
    }

    /// <summary>
    /// When the player hits our set recipe button, tell everyone for us.
    /// </summary>
    public void OnSetRecipeButtonClicked()
    {
        if (OnRecipeSelected != null && _outputGoodDesc != null)
        {
            OnRecipeSelected(_outputGoodDesc);
        }
    }

    /// <summary>
    /// Called when a ListEntry is chosen in some manner, this activates the detailed output.
    /// </summary>
    public void OnEntrySelected()
    {
        if (_outputGoodDesc != null)
        {
            this.IssueDetailedCrafterEvent(_outputGoodDesc);
        }
    }

    /// <summary>
    /// Propagate the events upward to the top-level windows for detailed recipe display
    /// </summary>
    public void IssueDetailedCrafterEvent(GoodDesc goodDesc)
    {
        if (OnDetailedCrafterSelected != null)
        {
            OnDetailedCrafterSelected(goodDesc);
        }
    }
}
