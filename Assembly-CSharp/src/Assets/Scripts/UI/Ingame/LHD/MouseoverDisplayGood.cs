/*
 * Shows a tooltip for a good. Setup checks that the mouseover carries a good with a live game. It
 * then writes the good's name, its gold worth and its flavor text into three labels stacked
 * downward. Each label sits below the previous one by that label's pixel height plus a configured
 * spacing. The running offset becomes the tooltip height, which is used to resize the background
 * button, and that button's width is the tooltip width.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using LanleVo.Simulation;

public class MouseoverDisplayGood : MouseoverDisplay
{
    [UsedImplicitly]
    public int NameToDescriptionSpacing = 8;

    [UsedImplicitly]
    public int DescriptionToFlavorSpacing = 10;

    [UsedImplicitly]
    public int FlavorToRecipesSpacing = 24;

    [UsedImplicitly]
    public int RecipesToRecipeEntriesSpacing = 24;

    [UsedImplicitly]
    public int RecipeSpacing = 35;

    [UsedImplicitly]
    public int BottomPadding = 7;

    [UsedImplicitly]
    public int RecipeOffsetX = 20;

    [UsedImplicitly]
    public int RecipeOffsetY = -24;

    [UsedImplicitly]
    public SpriteText Name;

    [UsedImplicitly]
    public SpriteText Description;

    [UsedImplicitly]
    public SpriteText FlavorText;

    [UsedImplicitly]
    public SpriteText Recipes;

    [UsedImplicitly]
    public BTButton Back;

    [UsedImplicitly]
    public GameObject MouseoverDisplayGoodRecipePrefab;

    /// <summary>
    /// Height in pixels computed by the last successful Setup; Height() returns it, so it keeps its
    /// old value whenever Setup returns false.
    /// </summary>
    private int _currHeight;

    private readonly List<GameObject> _currGameObjects = new List<GameObject>();

    [UsedImplicitly]
    private void Start()
    {
        gameObject.SetActive(false);
    }

    protected override int Width()
    {
        return (int)Back.sizeOnScreen.x;
    }

    protected override int Height()
    {
        return _currHeight;
    }

    private void PositionY(Transform transformToPosition, float yOffset)
    {
        var oldLocalPosition = transformToPosition.localPosition;

        transformToPosition.localPosition = new Vector3(oldLocalPosition.x, yOffset, oldLocalPosition.z);
    }

    protected override bool Setup(Mouseover mouseover)
    {
        foreach (var item in _currGameObjects)
        {
            Destroy(item);
        }
        _currGameObjects.Clear();

        var mouseoverGood = mouseover as MouseoverGood;
        // Each link of the chain from mouseover to good is checked in turn, and any null makes
        // Setup return false, leaving the labels and height from the previous call untouched.
        if (mouseoverGood == null) return false;

        if (mouseoverGood.GoodProxy == null) return false;

        if (mouseoverGood.GoodProxy.GameInstance == null) return false;

        var game = mouseoverGood.GoodProxy.GameInstance.Game;
        if (game == null) return false;

        var good = mouseoverGood.GoodProxy.Good;
        if (good == null) return false;

        var goodDesc = good.GoodDesc;
        Assert.Test(goodDesc != null, "goodDesc != null");

        // Layout walks downward from the name label's own y; with Name at 0, name height 20,
        // description 16 and flavor 40, the offset goes to -28, then -54, then -118 after the
        // flavor-to-recipes gap.
        float cumulativeHeight = Name.transform.localPosition.y;

        Name.Text = goodDesc.DisplayName;
        cumulativeHeight -= Name.PixelSize.y + NameToDescriptionSpacing;

        PositionY(Description.transform, cumulativeHeight);
        Description.Text = string.Format("Worth {0} gold.", good.GetGoodValue(game.World, false));
        cumulativeHeight -= Description.PixelSize.y + DescriptionToFlavorSpacing;

        PositionY(FlavorText.transform, cumulativeHeight);
        FlavorText.Text = goodDesc.Description;

        cumulativeHeight -= FlavorText.PixelSize.y + FlavorToRecipesSpacing;

        Recipes.Hide(true);

        // Turns the negative offset into a positive height and adds padding, so -118 becomes 118 +
        // 7 = 125 pixels.
        _currHeight = (int)(-cumulativeHeight + BottomPadding);

        Back.SetSizeOnScreen(Back.sizeOnScreen.x, _currHeight);
        Back.Start();

        return true;
    }
}
