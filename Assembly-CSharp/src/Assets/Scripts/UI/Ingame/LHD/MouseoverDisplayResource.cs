/*
 * Shows a tooltip for a world object description. Setup fills the name, cost, cost increment,
 * description, size and flavor labels between the auto-layout's DoPrep and SetReady calls, which
 * arrange the content and size the background. Cost fields and their icons appear only for objects
 * the player can place. Totem types list their modifiers instead of the short description. Width
 * and height are both read back from the background button.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverDisplayResource : MouseoverDisplay
{
    [UsedImplicitly]
    public int BigSpacing = 28;

    [UsedImplicitly]
    public int SmallSpacing = 19;

    [UsedImplicitly]
    public SpriteText DisplayName;

    [UsedImplicitly]
    public SpriteText CostText;

    [UsedImplicitly]
    public SpriteText CostIncrementText;

    [UsedImplicitly]
    public SpriteText DescriptionText;

    [UsedImplicitly]
    public SpriteText SizeText;

    [UsedImplicitly]
    public SpriteText FlavorText;

    [UsedImplicitly]
    public PackedSprite GoldIcon;

    [UsedImplicitly]
    public PackedSprite IncrementIcon;

    [UsedImplicitly]
    public BTButton Back;

    [UsedImplicitly]
    public int BottomPadding;

    [UsedImplicitly]
    public BackAutosize AutoLayoutAndSize;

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
        return (int)Back.sizeOnScreen.y;
    }

    private void PositionY(Transform transformToPosition, float yOffset)
    {
        var oldLocalPosition = transformToPosition.localPosition;

        transformToPosition.localPosition = new Vector3(oldLocalPosition.x, yOffset, oldLocalPosition.z);
    }

    protected override bool Setup(Mouseover mouseover)
    {
        // DoPrep runs before the type checks, so an early false return leaves the layout prepared
        // but never marked ready by SetReady.
        AutoLayoutAndSize.DoPrep();

        var mouseoverResource = mouseover as MouseoverResource;
        if (mouseoverResource == null) return false;

        var woDesc = mouseoverResource.woDesc;
        if (woDesc == null) return false;

        DisplayName.Text = woDesc.DisplayName;

        // -1 stands for no local player and is passed on as-is to the cost lookups.
        int playerIdx = -1;
        if (Globals.GameInstance != null && Globals.GameInstance.LocalPlayer != null)
        {
			playerIdx = Globals.GameInstance.LocalPlayer.PlayerIndex;
        }

        if (woDesc.IsPlaceableByPlayer)
        {
            // Without a game instance the cost label is not rewritten and keeps whatever text it
            // had before; a null cost set shows 0.
            if (Globals.GameInstance != null && Globals.GameInstance.LocalPlayer != null)
            {
				var currencySet = Globals.GameInstance.LocalPlayer.GetCurrentResourceCost(woDesc, true);
				CostText.Text = string.Format ("{0:N0}", currencySet != null? currencySet.GetGoldModified(playerIdx) : 0);
            }
            CostIncrementText.Text = string.Format("plus {0:N0}",
													woDesc.PlacementCostIncrement.GetCurrValue(null,
													playerIdx, null, -1));
            GoldIcon.Hide(false);
            IncrementIcon.Hide(false);
        }
        else
        {
            CostText.Text = string.Empty;
            CostIncrementText.Text = string.Empty;
            GoldIcon.Hide(true);
            IncrementIcon.Hide(true);
        }

        if (woDesc.Type == "wotype_totem")
        {
			string description = string.Empty;
			bool firstText = true;
			// Modifier descriptions are joined with \n\r between entries, so two modifiers A and B
			// give "A\n\rB" and no modifiers give an empty description.
			foreach (var modifier in woDesc.Modifiers)
			{
				if(!firstText)
				{
					description += "\n\r";
				}

				description += modifier.GetDescription();
				firstText = false;
			}
			
			DescriptionText.Text = description;
		} 
		else
		{
			DescriptionText.Text = woDesc.ShortDescription;
		}

        if (woDesc.IsPlaceableByPlayer)
        {
            // Only the XS dimension is used for both sides, so an XS of 3 prints "3x3".
            SizeText.Text = string.Format("{0}x{0}", woDesc.XS);
        }
        else
        {
            SizeText.Text = string.Empty;
        }

        FlavorText.Text = woDesc.LongDescription ?? string.Empty;

        AutoLayoutAndSize.SetReady(Vector3.zero);

        return true;
    }
}
