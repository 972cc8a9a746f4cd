/*
 * Builds mouseover text for a world object reached through WorldObjectProxy. An attached
 * GameTextParser replaces all other logic. Otherwise the raw Text is used unless both the object
 * and its game are known; in that case palaces describe their owner and score, currently
 * harvestable objects show how many harvests remain, and anything else shows its name with owner
 * or control hints. SkipStandardDisplay lets objects that use dialog info bypass the usual
 * display.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverWO : Mouseover
{
    [UsedImplicitly]
    public string Text;

    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public MonoBehaviour ScriptWithGameTextParser;

    [UsedImplicitly]
    public bool SkipDisplay;

    [UsedImplicitly]
    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the proxy on
        // the same object is filled in automatically.
        WorldObjectProxy = GetComponent<WorldObjectProxy>();
    }

    public override bool SkipStandardDisplay
    {
        get
        {
            // With no proxy or no world object, the standard display is kept.
            if (WorldObjectProxy == null || WorldObjectProxy.WorldObject == null)
            {
                return false;
            }
            return WorldObjectProxy.WorldObject.UseDialogInfo;
        }
    }

    public override string GetText(out string caption)
    {
        Game game = null;
        // The game comes from the proxy's own game instance, not the global one, and may stay
        // null.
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
            // The local player is taken from the global game instance, while the owner comes from
            // the proxy's game.
            if (owner == Globals.GameInstance.LocalPlayer)
            {
                return String.Format("Your castle.  Contributing {0} coins per lanlevo. Bring goods here to harvest.", owner.CycleScore);
            }
            return String.Format("{0}'s castle.  Contributes {1} coins per lanlevo.", owner.DisplayName, owner.CycleScore);
        }
        WOHarvestable harvestable = wo as WOHarvestable;
        // Only objects that are currently harvestable get the harvest text; other harvestables
        // fall through to the default name text.
        if (harvestable != null && woDesc.HarvestingDesc.IsHarvestable.CurrValue)
        {
            // A frozen object shows only its name, before any harvest package is looked up.
            if (harvestable.IsFrozen())
            {
                return String.Format("Frozen {0}", woDesc.DisplayName);
            }
            Assert.Test(woDesc.HarvestingDesc.GivesKey != null);
            // The good named in the text is the default good of the package that the object gives.
            GoodDesc gd = woDesc.HarvestingDesc.GetGivesPackage(game.Config.GoodDescMgr).GetDefaultGoodDesc();
            int maxHarvests = harvestable.GetMaxHarvests(game);
            // Remaining harvests are the maximum minus the times harvested; for example, a maximum
            // of 5 after 2 harvests gives "3 of 5 <good> in this <object>".
            return String.Format("{0} of {1} {2} in this {3}{4}\n\nFlan pick up {2} when they walk past here", 
                harvestable.GetMaxHarvests(game) - harvestable.NumTimesHarvested, maxHarvests, gd.DisplayName, woDesc.DisplayName, woDesc.HarvestingDesc.IsHarvestable.CurrValue ? "" : " (Locked)");
        }
        string baseText = woDesc.DisplayName;
        // default stuff
        if (owner != null)
        {
            // Other players' objects show the owner's name. The local player's own objects get
            // control hints only if they can be destroyed, with the rotate hint first when
            // rotation is allowed. Unowned objects show just their name.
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
        return "wo";
    }
}
