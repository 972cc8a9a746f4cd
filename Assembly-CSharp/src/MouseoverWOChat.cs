/*
 * Builds mouseover text for a world object reached through WorldObjectProxy, in this order: an
 * attached GameTextParser wins; then the raw Text when the object or its game is unknown; then
 * owner and score text for palaces; otherwise the object's name with an owner suffix or control
 * hints.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverWOChat : Mouseover
{
    [UsedImplicitly]
    public string Text;

    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public MonoBehaviour ScriptWithGameTextParser;

    [UsedImplicitly]
    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the proxy on
        // the same object is filled in automatically.
        WorldObjectProxy = GetComponent<WorldObjectProxy>();
    }

    public override string GetText(out string caption)
    {
        Game game = null;
        // The game comes from the proxy's own game instance and may stay null.
        GameInstance gameInstance = WorldObjectProxy == null ? null : WorldObjectProxy.GameInstance;
        if (gameInstance != null)
        {
            game = gameInstance.Game;
        }
        if (ScriptWithGameTextParser != null)
        {
            GameTextParser parser = ScriptWithGameTextParser as GameTextParser;
            Assert.Test(parser != null);
            return parser.ParseText(Text, Key, game, out caption);
        }
        caption = null;
        // Raw Text is the fallback whenever the object or its game is unknown; the caption is null
        // on every path past the parser.
        if (WorldObjectProxy == null || WorldObjectProxy.WorldObject == null || game == null)
        {
            return Text;
        }
        WorldObject wo = WorldObjectProxy.WorldObject;
        Player owner = game.GetPlayerByIndex(wo.PlayerIndex);
        WODesc woDesc = wo.WODesc;
        WOSellStore sellStore = wo as WOSellStore;
        if (sellStore != null)
        {
            // A palace with no owner, or with an owner who is not an active human, reads as
            // unoccupied.
            if (owner == null || owner.IsActiveHuman == false)
            {
                return "Unoccupied Palace";
            }
            if (owner == Globals.GameInstance.LocalPlayer)
            {
                // The score is concatenated directly; for example, a CycleScore of 12 gives "Your
                // castle.  Contributing 12 coins per lanlevo. ...".
                return "Your castle.  Contributing " + owner.CycleScore + " coins per lanlevo. Bring goods here to harvest.";
            }
            return owner.DisplayName + "'s castle.  Contributes " + owner.CycleScore + " coins per lanlevo.";
        }
        string baseText = woDesc.DisplayName;
        // default stuff
        if (owner != null)
        {
            // Other players' objects show the owner's name; the local player's destroyable objects
            // list rotate (when allowed) and pick-up hints; unowned objects show just their name.
            if (owner != Globals.GameInstance.LocalPlayer)
            {
                baseText = baseText + " (" + owner.DisplayName + ")";
            }
            else if (woDesc.CanDestroy)
            {
                if (woDesc.CanRotate)
                {
                    baseText = baseText + "\n* Left click to rotate";
                }
                baseText = baseText + "\n* Right click to pick up";
            }
        }
        return baseText;
    }

    public override string GetDisplayType()
    {
        return "wochat";
    }
}
