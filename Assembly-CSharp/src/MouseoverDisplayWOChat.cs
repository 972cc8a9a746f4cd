/*
 * Fills the hover panel for chat objects, laying out text the same way as the world-object panel:
 * SetTexts stacks up to three visible lines under the title and stores the height that sizes the
 * background. Setup checks for a game instance, proxy, world object and description. It then shows
 * the owner's name and, for objects owned by the local player or on their terrain, click hints.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;

public class MouseoverDisplayWOChat : MouseoverDisplay
{
    [UsedImplicitly]
    public SpriteText DisplayName;
    [UsedImplicitly]
    public SpriteText Description1Text;
    [UsedImplicitly]
    public SpriteText Description2Text;
    [UsedImplicitly]
    public SpriteText Description3Text;
    [UsedImplicitly]
    public BTButton Back;

    [UsedImplicitly]
    public int BigSpacing = 28;

    [UsedImplicitly]
    public int SmallSpacing = 19;

    [UsedImplicitly]
    public int BottomPadding;
    private int _currHeight;

    [UsedImplicitly]
    private void Start()
    {
        this.gameObject.SetActive(false);
    }

    protected override int Width()
    {
        return (int) this.Back.sizeOnScreen.x;
    }

    protected override int Height()
    {
        return this._currHeight;
    }

    /// <summary>
    /// Returns the y just below the placed text. Example: yOffset -20 with BigSpacing 28 and a
    /// 15-pixel text places it at -48 and returns -63.
    /// </summary>
    private float PositionY(SpriteText spriteText, float yOffset, int count)
    {
        spriteText.Hide(false);

        var spacing = this.SmallSpacing;
        if (count == 0)
        {
            spacing = this.BigSpacing;
        }

        yOffset -= spacing;
        var currPos = spriteText.transform.localPosition;
        spriteText.transform.localPosition = new UnityEngine.Vector3(currPos.x, yOffset, currPos.z);
        return yOffset - spriteText.PixelSize.y;
    }

    /// <summary>
    /// Hides all three lines, then shows the non-null ones below the title's bottom edge, with
    /// BigSpacing above the first shown line and SmallSpacing above later ones. The last yOffset,
    /// negated and padded by BottomPadding, becomes _currHeight.
    /// </summary>
    private void SetTexts(string description1, string description2, string description3)
    {
        this.Description1Text.Hide(true);
        this.Description2Text.Hide(true);
        this.Description3Text.Hide(true);

        float yOffset = this.DisplayName.transform.localPosition.y - this.DisplayName.PixelSize.y;

        var count = 0;
        if (description1 != null)
        {
            this.Description1Text.Text = description1;
            yOffset = this.PositionY(this.Description1Text, yOffset, count ++);
        }
        if (description2 != null)
        {
            this.Description2Text.Text = description2;
            yOffset = this.PositionY(this.Description2Text, yOffset, count ++);
        }
        if (description3 != null)
        {
            this.Description3Text.Text = description3;
            yOffset = this.PositionY(this.Description3Text, yOffset, count ++);
        }

        this._currHeight = (int) (-yOffset + this.BottomPadding);
    }

    /// <summary>
    /// The owner is found by the chat object's PlayerIndex and shown as the only description line.
    /// </summary>
    private void LayoutForDefault (Game game, WOChat woChat, WODesc woDesc)
    {
        var player = game.GetPlayerByIndex(woChat.PlayerIndex);
        this.SetTexts(string.Format("Owner: {0}", player.DisplayName), null, null);
    }

    /// <summary>
    /// Runs only while the third line is hidden, which after LayoutForDefault it always is. The
    /// hint is placed in that third line, and the existing lines are laid out again so the height
    /// includes it.
    /// </summary>
    private new void AddActionText(WODesc woDesc, GameInputMgr.ActionOnClick action)
    {
        if (this.Description3Text.IsHidden())
        {
            var actionString = string.Empty;
            if (action == GameInputMgr.ActionOnClick.Pickup)
            {
                actionString = woDesc.CanDestroy ? "- Click to pick up" : "- Cannot be removed";
            } else
            {
                if (action == GameInputMgr.ActionOnClick.Rotate)
                {
                    actionString += "- Click to rotate\n";
                }
                if (woDesc.CanDestroy)
                {
                    actionString += "- Right click to pick up";
                }
            }

            if (!string.IsNullOrEmpty(actionString))
            {
                var currentDisplayDescription1 = this.Description1Text.IsHidden() ? null : this.Description1Text.Text;
                var currentDisplayDescription2 = this.Description2Text.IsHidden() ? null : this.Description2Text.Text;
                this.SetTexts(currentDisplayDescription1, currentDisplayDescription2, actionString);
            }
        }
    }

    /// <summary>
    /// Returns false without laying out unless the game instance, proxy, world object and
    /// description all exist; the mouseover itself may be any Mouseover subclass.
    /// </summary>
    protected override bool Setup(Mouseover mouseover)
    {
        if (Globals.GameInstance == null)
        {
            return false;
        }

        if (mouseover.WorldObjectProxy == null)
        {
            return false;
        }

        if (mouseover.WorldObjectProxy.WorldObject == null)
        {
            return false;
        }

        var woDesc = mouseover.WorldObjectProxy.WODesc;

        if (woDesc == null)
        {
            return false;
        }
        this.DisplayName.Text = woDesc.DisplayName;
        this.LayoutForDefault(Globals.GameInstance.Game, mouseover.WorldObjectProxy.WorldObject as WOChat, woDesc);

        var terrainObject = mouseover.WorldObjectProxy.WorldObject as TerrainObject;
        if (terrainObject != null)
        {
            if ((terrainObject.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex) ||
                (terrainObject.TerrainOwner == Globals.GameInstance.LocalPlayer.PlayerIndex))
            {
                var action = mouseover.ActionOnClick;
                this.AddActionText(woDesc, action);
            }
        }
        // The background height follows the final layout, including any action text; its width is
        // kept.
        this.Back.SetSizeOnScreen(this.Back.sizeOnScreen.x, this._currHeight);
        this.Back.Start();
        return true;
    }
}
