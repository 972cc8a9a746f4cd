using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

public class CourtUtil
{
    public const int MaxIcons = 12;
    public const int IngredientIconSpacing = 36;
    
    public const float PLAN_ICON_OFFSET_Y = 0;
    public const float GOOD_ICON_OFFSET_Y = -30;
    
    public static Color FailureColor
    {
        get { return new Color(0.808f, 0.298f, 0.0f, 1.0f); }
    }
    
    public static Color SuccessColor
    {
        get { return new Color(0.239f, 0.173f, 0.0f, 1.0f); }
    }

    public struct RecipeIconInfo
    {
        public List<string> GoodKeys;
        public int NumCrystals;

        public bool IsCrystalRecipe()
        {
            return NumCrystals > 0;
        }
    }

    /// <summary>
    /// Fill out a descriptor of the icons we will need to populate for a recipe.
    /// </summary>
    public static RecipeIconInfo CreateRecipeIconInfo(GoodDesc desc)
    {
        RecipeIconInfo iconInfo = new RecipeIconInfo();
        iconInfo.GoodKeys = new List<string>();

        if (desc == null)
        {
            return iconInfo;
        }

        iconInfo.NumCrystals = desc.Recipe.GetNumCrystals();

        // If we are a crystal, provide a list of every crystal to represent the list of options
        if (iconInfo.IsCrystalRecipe())
        {
            IEnumerable<GoodDescPackage> crystals = Globals.GameInstance.Game.Config.GoodDescMgr.GetCrystals();

            foreach (GoodDescPackage package in crystals)
            {
                string goodKey = package.Key;
                iconInfo.GoodKeys.Add(goodKey);
            }
        }

        // Otherwise, give back a list of all keys in our icon recipe
        else
        {
            foreach (GoodRecipeIngredient ingredient in desc.Recipe.Ingredients)
            {
                for (int i = 0; i < ingredient.NumRequired; i++)
                {
                    iconInfo.GoodKeys.Add(ingredient.GoodKey);
                }
            }
        }

        return iconInfo;
    }

    /// <summary>
    /// Adds a recipe type icon to the UI. Does not set its displayed content on the icon.
    /// Allows the caller to have complete control over how the icons will be displayed here.
    /// The new icon will be initially inactive. Set the game object to active to show it.
    /// </summary>
    public static CourtIcon CreateGoodIcon(GoodsPrefabContainer goodPrefabContainer, Transform parentTransform, UIListItemContainer container)
    {
        return CreateGoodIcon(goodPrefabContainer, GoodRenderType.UI, parentTransform, container, null, null);
    }

    /// <summary>
    /// Create numIcons icons with the given parentTransform and append them
    /// onto the icons list.
    /// </summary>
    public static List<CourtIcon> CreateGoodIcons(int numIcons, GoodRenderType renderType, GoodsPrefabContainer goodPrefabContainer, Transform parentTransform, UIListItemContainer container = null, GameObject mouseoverPrefab = null, OnCrafterSelected mouseoverCallback = null)
    {
        var result = new List<CourtIcon>(numIcons);

        for (int i = 0; i < numIcons; i++)
        {
            result.Add(CreateGoodIcon(goodPrefabContainer, renderType, parentTransform, container, mouseoverPrefab, mouseoverCallback));
        }

        return result;
    }

    /// <summary>
    /// Shows all of the given icons with mouseovers populated with the given keys with the given alignment.
    /// Note this only populates the contents of the icons, and does not lay them out.
    /// </summary>
    public static void SetIconContent(List<CourtIcon> icons, ICollection<string> keys, GoodIconAlignment alignment)
    {
        // Deactivate icons so that we can re-activate as many as we need
        foreach (CourtIcon icon in icons)
        {
            icon.Object.SetActive(false);
        }

        int slot = alignment == GoodIconAlignment.Right ? icons.Count - keys.Count : 0;
        slot = Mathf.Max(0, slot);
        
        int slotIndex = slot;
        foreach (string key in keys)
        {
            if (slotIndex >= icons.Count)
            {
                Debug.Log("SetIconContent does not have enough icons to hold content: " + icons.Count + " icons for " + keys.Count + "keys");
                break;
            }

            CourtIcon icon = icons[slotIndex];
            
            icon.Object.SetActive(true);
            
            SetSpriteContent(icon, key);
            SetGoodIconMouseoverContent(icon, key);

            slotIndex++;
        }
    }

    /// <summary>
    /// Change the sprite of this icon to display the given good.
    /// </summary>
    /// <param name="icon"></param>
    /// <param name="goodKey"></param>
    public static void SetSpriteContent(CourtIcon icon, string goodKey)
    {
        PackedSprite sprite = icon.Sprite;
        if (sprite != null)
        {
            UVAnimation anim = GoodIconSprite.GetGoodAnimation(goodKey);
            if (anim != null)
            {
                sprite.Hide(false);
                sprite.PlayAnim(anim);
                sprite.PauseAnim();
            }
        }
    }

    public static void LayoutPlanIcons(List<CourtIcon> icons, GoodIconAlignment alignment, int anchorPositionX)
    {
        LayoutIcons(icons, alignment, anchorPositionX, PLAN_ICON_OFFSET_Y);
    }

    public static void LayoutGoodIcons(List<CourtIcon> icons, bool isCrystalRecipe, SpriteText crystalLabel, GoodIconAlignment alignment, int anchorPositionX = 0)
    {
        if (isCrystalRecipe)
        {
            LayoutCrystalIcons(icons, crystalLabel);
        }

        else
        {
            LayoutIcons(icons, alignment, anchorPositionX, GOOD_ICON_OFFSET_Y);
        }
    }

    /// <summary>
    /// For the crystal icon, populate it with a label if we're making a crystal
    /// </summary>
    public static void SetCrystalLabelText(SpriteText crystalLabel, RecipeIconInfo iconInfo)
    {
        if (iconInfo.IsCrystalRecipe())
        {
            int numCrystals = iconInfo.NumCrystals;
            crystalLabel.Text = "Pick " + numCrystals.ToString() + " of";
        }
        else
        {
            crystalLabel.Text = string.Empty;
        }
    }

    /// <summary>
    /// Create a new, default icon for the given good type and set it up with a container so that it can be filtered as a list item.
    /// </summary>
    static CourtIcon CreateGoodIcon(GoodsPrefabContainer goodPrefabContainer, GoodRenderType renderType, Transform parentTransform, UIListItemContainer listItemContainer, GameObject mouseoverPrefab, OnCrafterSelected mouseoverCallback)
    {
        CourtIcon newIcon = new CourtIcon();

        if (goodPrefabContainer == null)
        {
            return newIcon;
        }

        GameObject iconContainerObject = goodPrefabContainer.GetGameObject("icon", false);
        if (iconContainerObject == null)
        {
            return newIcon;
        }

        GoodIconSprite icon = iconContainerObject.GetComponent<GoodIconSprite>();
        Assert.Test(icon != null);

        newIcon.Object = icon.gameObject;
        newIcon.Sprite = icon;

        icon.gameObject.layer = LayerMask.NameToLayer("GameUI");
        icon.SetRenderType(renderType);

        if (renderType == GoodRenderType.UI)
        {
            icon.Color = Color.white;
        }

        // Set up our hierarchy
        SetIconParents(iconContainerObject, parentTransform, listItemContainer);

        CreateIconMouseover(newIcon, mouseoverPrefab, mouseoverCallback, 10.0f, SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER);

        return newIcon;
    }

    static void CreateIconMouseover(CourtIcon newIcon, GameObject mouseoverPrefab, OnCrafterSelected mouseoverCallback, float yOffset, SpriteRoot.ANCHOR_METHOD anchorMethod)
    {
        if (mouseoverPrefab == null)
        {
            return;
        }

        GameObject mouseoverObject = UnityEngine.Object.Instantiate(mouseoverPrefab) as GameObject;
        if (mouseoverObject == null)
        {
            return;
        }

        // Add objects onto the mouseover instance that make it into a functioning recipe ingredient
        bool hasCallback = !(mouseoverCallback == null);
        CourtIngredientClicker courtIngredientClicker = hasCallback ? mouseoverObject.AddComponent<CourtIngredientClicker>() : null;
        if (courtIngredientClicker != null)
        {
            courtIngredientClicker.OnClickCallback = mouseoverCallback;
        }

        // Locate it with respect to the icon
        mouseoverObject.layer = LayerMask.NameToLayer("GameUI");
        mouseoverObject.transform.parent = newIcon.Object.transform;
        mouseoverObject.transform.localPosition = new Vector3(0, yOffset, -1.0f);
        mouseoverObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        BTButton button = mouseoverObject.GetComponent<BTButton>();
        MouseoverUI moui = mouseoverObject.GetComponent<MouseoverUI>();
        if (button != null && moui != null)
        {
            newIcon.Moui = moui;
            newIcon.Clicker = courtIngredientClicker;
            newIcon.Button = button;

            button.anchor = anchorMethod;
            button.sizeOnScreen = new Vector2(newIcon.Sprite.width, newIcon.Sprite.height);
            if (courtIngredientClicker != null)
            {
                button.scriptWithMethodToInvoke = courtIngredientClicker;
                button.methodToInvoke = "OnClick";
            }
        }
        else
        {
            // We don't have enough hints!
            UnityEngine.Object.Destroy(mouseoverObject);
        }
    }

    static void SetIconParents(GameObject iconGo, Transform parentTransform, UIListItemContainer listItemContainer)
    {
        iconGo.transform.parent = parentTransform;

        if (listItemContainer != null)
        {
            listItemContainer.AddChild(iconGo);
        }
    }

    public static CourtIcon CreatePlanIcon(WOPrefabContainer prefabContainer, WODesc woDesc, Transform parentTransform, UIListItemContainer listItemContainer, GameObject mouseoverPrefab)
    {
        CourtIcon icon = new CourtIcon();
        if (prefabContainer == null)
        {
            return icon;
        }

        icon.Object = prefabContainer.GetWOIconGameObject(woDesc, WOPrefabIconStyle.Normal);
        if (icon.Object == null)
        {
            return icon;
        }

        icon.Sprite = icon.Object.GetComponent<PackedSprite>();
        Assert.Test(icon.Object.layer == LayerMask.NameToLayer("GameUI"));

        // Set up our hierarchy
        SetIconParents(icon.Object, parentTransform, listItemContainer);

        CreateIconMouseover(icon, mouseoverPrefab, null, PLAN_ICON_OFFSET_Y, SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);

        return icon;
    }

    private static void SetGoodIconMouseoverContent(CourtIcon icon, string goodKey)
    {
        if (icon.Moui == null)
        {
            return;
        }

        GoodDescMgr goodsDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
        GoodDescPackage package = goodsDescMgr.LookupGoodsDescPackage(goodKey);
        if (package == null)
        {
            return;
        }

        PrinceDescription princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
        GoodDesc goodDesc = package.GetGoodDesc(goodsDescMgr, princeDesc);
        if (goodDesc != null)
        {
            SetMouseoverContent(icon, goodKey, goodDesc.DisplayName);
        }
    }

    public static void SetMouseoverContent(CourtIcon icon, string key, string displayName)
    {
        if (icon.Moui == null)
        {
            return;
        }

        icon.Moui.Text = displayName;
        if (icon.Button != null)
        {
            icon.Button.sizeOnScreen = new Vector2(icon.Sprite.width, icon.Sprite.height);
            icon.Button.Start();
        }
        if (icon.Clicker != null)
        {
            icon.Clicker.OutputGoodPackage = Globals.GameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(key);
            icon.Moui.Text += "\n(click to inspect)";
        }
    }

    private static void LayoutIcons(List<CourtIcon> icons, GoodIconAlignment alignment, int anchorPositionX, float yOffset)
    {
        float positionY = yOffset;
        int layoutPositionX = anchorPositionX;

        // Reorient the pivot -- for a left aligned list, we are good.
        // For a right aligned list, we need to shift left so the icons can head right.
        if (alignment == GoodIconAlignment.Right)
        {
            layoutPositionX -= (IngredientIconSpacing * (icons.Count - 1));
        }

        // Start the first icon at the given position, put every subsequent following to the right
        float depth = 0;
        foreach (CourtIcon icon in icons)
        {
            Transform t = icon.Object.transform;
            t.localPosition = new Vector3(layoutPositionX, positionY, -10.0f + depth);
            t.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            layoutPositionX += IngredientIconSpacing;
            depth += 0.01f;
        }
    }

    private static void LayoutCrystalIcons(List<CourtIcon> icons, SpriteText crystalLabel)
    {
        // Layout icons from the upper left corner going right and down
        // The icons go to the right of the label we just made
        int layoutPositionX = (int) (crystalLabel.transform.localPosition.x + crystalLabel.BottomRight.x) + 34;
        int positionY = -2;

        layoutPositionX -= CourtUtil.MaxIcons;

        // layout icons in a grid left to right
        int icons_on_row = 0;
        foreach (CourtIcon icon in icons)
        {
            GameObject iconGo = icon.Object;

            bool active = iconGo.activeSelf;
            if (!active)
            {
                // only activated icons should be positioned, this lets the caller point to only those which are relevant
                continue;
            }

            Transform t = iconGo.transform;
            t.localPosition = new Vector3(layoutPositionX, positionY, -10.0f);
            t.localScale = new Vector3(0.66666f, 0.66666f, 1.0f);

            layoutPositionX += IngredientIconSpacing - 12;
            if (icons_on_row == 2)
            {
                positionY -= 17;
                layoutPositionX -= 60;
            }

            if (icons_on_row == 4)
            {
                positionY -= 17;
                layoutPositionX -= 60;
            }

            icons_on_row++;
        }
    }

    /// <summary>
    /// Update the given set recipe button to reflect whether or not it should be allowed to be pressed.
    /// Accepts being handed a null button and text so that it may be called from CrafterEntry regardless
    /// of whether or not it had a button in the prefab.
    /// </summary>
    public static void UpdateSetRecipeButtonEnabledState(BTButton setRecipeButton, SpriteText buttonText, GoodDescPackage goodDescPackage, PrinceDescription princeDesc, Config config)
    {
        if (setRecipeButton == null || buttonText == null || goodDescPackage == null)
        {
            return;
        }

        // Which conditions must be met before the player is able to press the set recipe button?

        bool passedLevelGate = princeDesc == null ? true : goodDescPackage.IsLevelGatePassed(princeDesc, config, Globals.GameInstance.Game);
        bool isCrafted = goodDescPackage.GoodType == GoodType.Crafted;

        // Test editor overrides
        bool allRecipesAllowed = true;
        bool gameOverridesSpecified = Globals.GameInstance != null && Globals.GameInstance.Game.EditorGameOverrides != null && !string.IsNullOrEmpty(Globals.GameInstance.Game.EditorGameOverrides.OnlyAllowedRecipe);
        if (gameOverridesSpecified)
        {
            string recipeName = Globals.GameInstance.Game.EditorGameOverrides.OnlyAllowedRecipe;
            allRecipesAllowed = goodDescPackage.Key == recipeName;
        }

        bool setRecipeEnabled = passedLevelGate && isCrafted && allRecipesAllowed;
        SetButtonEnabledState(setRecipeButton, buttonText, setRecipeEnabled);
    }

    public static void SetButtonEnabledState(BTButton button, SpriteText buttonText, bool enabled)
    {
        bool changed = !(enabled == button.controlIsEnabled);
        if (!changed)
        {
            return;
        }

        if (enabled)
        {
            Color enabledButtonColor = new Color(0.9843137f, 0.9254902f, 0.3372549f);
            button.controlIsEnabled = true;
            buttonText.SetColor(enabledButtonColor);
        }
        else
        {
            Color disabledButtonTextColor = new Color(110.0f / 255.0f, 103.0f / 255.0f, 45.0f / 255.0f);
            button.controlIsEnabled = false;
            buttonText.SetColor(disabledButtonTextColor);
        }
    }
}
