/*
 * Shows a recipe upgrade tooltip in three rows: the recipe's current level, the next upgrade, and
 * a later major upgrade. Each row has a title, a gold value line and a row of ingredient icons.
 * Setup hands the mouseover's recipe package to SetRecipe, which needs a game instance, its game
 * and a local player, and resolves the good through the local player's prince description. Rows
 * without a matching upgrade have their title and gold labels hidden. The icon rows are built on
 * the first call and reused by every later call.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

public class MouseoverDisplayUpgrade : MouseoverDisplay
{
    public SpriteText RecipeName;
    public BTButton Back;

    public SpriteText CurrentLevelTitle;
    public SpriteText NextLevelTitle;
    public SpriteText MajorLevelTitle;

    public SpriteText CurrentLevelGold;
    public SpriteText NextLevelGold;
    public SpriteText MajorLevelGold;

    public SpriteText CurrentLevelCrystalLabel;
    public SpriteText NextLevelCrystalLabel;
    public SpriteText MajorLevelCrystalLabel;

    /// <summary>
    /// Each list is null until the first SetRecipe; the current-level list doubles as the flag that
    /// all three still need creating.
    /// </summary>
    private List<CourtIcon> CurrentLevelIngredients;
    private List<CourtIcon> NextLevelIngredients;
    private List<CourtIcon> MajorLevelIngredients;

    private GoodsPrefabContainer _goodsPrefabContainer;

    [UsedImplicitly]
    void Awake()
    {
        gameObject.SetActive(false);
    }

    protected override int Width()
    {
        return (int)Back.sizeOnScreen.x;
    }

    protected override int Height()
    {
        return (int)Back.sizeOnScreen.y;
    }

    protected override bool Setup(Mouseover mouseover)
    {
        var uiEntry = mouseover as MouseoverUpgrade;
        if (uiEntry == null)
        {
            return false;
        }

        SetRecipe(uiEntry.Recipe);
        return true;
    }

    public void SetRecipe(GoodDescPackage goodPackage)
    {
        if (Globals.GameInstance == null || Globals.GameInstance.Game == null ||
            Globals.GameInstance.LocalPlayer == null)
        {
            return;
        }

        bool needToCreateCourtIcons = CurrentLevelIngredients == null;
        if (needToCreateCourtIcons)
        {
            // The container is looked up by tag only on the first build; if no object carries the
            // tag the field stays null and that is what the icon factory receives.
            var goodPrefabContainerObject = GameObject.FindGameObjectWithTag("GoodsPrefabContainer");
            if (goodPrefabContainerObject != null)
            {
                _goodsPrefabContainer = goodPrefabContainerObject.GetComponent<GoodsPrefabContainer>();
            }

            // Twelve icons per row, each row parented under its matching title transform.
            CurrentLevelIngredients = CourtUtil.CreateGoodIcons(12, GoodRenderType.UI, _goodsPrefabContainer,
                CurrentLevelTitle.gameObject.transform);
            NextLevelIngredients = CourtUtil.CreateGoodIcons(12, GoodRenderType.UI, _goodsPrefabContainer,
                NextLevelTitle.gameObject.transform);
            MajorLevelIngredients = CourtUtil.CreateGoodIcons(12, GoodRenderType.UI, _goodsPrefabContainer,
                MajorLevelTitle.gameObject.transform);
        }

        var goodMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
        var princeDesc =
            Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
        var goodDesc = goodPackage.GetGoodDesc(goodMgr, princeDesc);
        var goodLevelInfo = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodMgr, goodDesc.Key);
        RecipeName.Text = goodDesc.DisplayName;

        int currentGoodValue = goodDesc.GetCurrValue(princeDesc);
        CurrentLevelTitle.Text = String.Format("Current Level {0} recipe", goodLevelInfo.GoodLevel);
        CurrentLevelGold.Text = String.Format("worth {0} gold",
            currentGoodValue.ToString(CultureInfo.InvariantCulture));
        SetIngredientIcons(CurrentLevelIngredients, CurrentLevelCrystalLabel, goodDesc);

        // Entry 0 of the upgrade list feeds the next-level row and entry 1 the major row; an empty
        // list hides both rows' labels, and a single entry hides only the major row's.
        var upgrades = princeDesc.PrinceRecipeLevelInfo.GetNextUpgrades(Globals.GameInstance.Game.Config,
            Globals.GameInstance.Game, goodDesc.Key);
        if (upgrades.Count >= 1)
        {
            var nextUpgrade = upgrades[0];
            string titleFormat = nextUpgrade.IsMajorUpgrade ? "Major upgrade at Level {0}" : "Level {0} upgrade";
            // The next row's level is always one above the current level, while the major row uses
            // the level stored on its own upgrade entry.
            NextLevelTitle.Text = String.Format(titleFormat, goodLevelInfo.GoodLevel + 1);
            NextLevelGold.Text = ConstructGoldUpgradeText(nextUpgrade, goodLevelInfo.GoodLevel + 1, princeDesc,
                currentGoodValue);
            SetIngredientIcons(NextLevelIngredients, NextLevelCrystalLabel, nextUpgrade.GoodDesc);

            NextLevelTitle.gameObject.SetActive(true);
            NextLevelGold.gameObject.SetActive(true);
        }
        else
        {
            SetIngredientIcons(NextLevelIngredients, NextLevelCrystalLabel, null);

            NextLevelTitle.gameObject.SetActive(false);
            NextLevelGold.gameObject.SetActive(false);
        }

        if (upgrades.Count >= 2)
        {
            var nextUpgrade = upgrades[1];
            MajorLevelTitle.Text = String.Format("Major upgrade at Level {0}", nextUpgrade.Level);
            MajorLevelGold.Text = ConstructGoldUpgradeText(nextUpgrade, nextUpgrade.Level, princeDesc, currentGoodValue);
            SetIngredientIcons(MajorLevelIngredients, MajorLevelCrystalLabel, nextUpgrade.GoodDesc);

            MajorLevelTitle.gameObject.SetActive(true);
            MajorLevelGold.gameObject.SetActive(true);
        }
        else
        {
            SetIngredientIcons(MajorLevelIngredients, MajorLevelCrystalLabel, null);

            MajorLevelTitle.gameObject.SetActive(false);
            MajorLevelGold.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Compares the upgraded value at goodLevel with the current value as a ratio minus one, so 150
    /// against 120 gives 0.25, which P1 prints as a 25.0 percentage in the current culture's style.
    /// </summary>
    private static String ConstructGoldUpgradeText(RecipeLevelUpgradeInfo upgradeInfo, int goodLevel,
        PrinceDescription princeDesc, int currentGold)
    {
        int value = upgradeInfo.GoodDesc.GetCurrValue(princeDesc, goodLevel);
        float percentage = (float)value / currentGold - 1f;
        // Only non-negative changes get an explicit plus; P1 already writes the minus for a drop,
        // so 90 against 120 gives -25.0 percent.
        string sign = percentage >= 0 ? "+" : string.Empty;
        return String.Format("worth {0} gold ({1}{2:P1})", value, sign, percentage);
    }

    /// <summary>
    /// Fills one icon row and its crystal label from a recipe description: content and label text
    /// first, then layout, then each icon is shifted by the crystal label's local y, so an icon at
    /// y 0 with the label at -20 ends at -20.
    /// </summary>
    private static void SetIngredientIcons(List<CourtIcon> icons, SpriteText crystalLabel, GoodDesc desc)
    {
        CourtUtil.RecipeIconInfo recipe = CourtUtil.CreateRecipeIconInfo(desc);

        CourtUtil.SetIconContent(icons, recipe.GoodKeys, GoodIconAlignment.Left);
        CourtUtil.SetCrystalLabelText(crystalLabel, recipe);
        CourtUtil.LayoutGoodIcons(icons, recipe.IsCrystalRecipe(), crystalLabel, GoodIconAlignment.Left);

        // move the ingredients down a bit to make way for the text above
        foreach (var icon in icons)
        {
            var pos = icon.Object.transform.localPosition;
            pos.y += crystalLabel.gameObject.transform.localPosition.y;
            icon.Object.transform.localPosition = pos;
        }
    }
}
