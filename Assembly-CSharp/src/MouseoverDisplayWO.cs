/*
 * Fills the hover panel for world objects. Setup checks that the mouseover is a MouseoverWO
 * carrying a world object and description, sets the title, then dispatches on the description's
 * type string to one LayoutFor method that builds up to three description lines. Most layouts end
 * in SetTexts, which hides the three text fields, shows the non-null ones stacked below the title
 * via PositionY, and stores the resulting panel height. For objects the local player owns or whose
 * terrain they own, AddActionText may rebuild the lines with click hints in the third slot.
 * Finally the background is resized to the stored height, which Height reports to the base class.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;

public class MouseoverDisplayWO : MouseoverDisplay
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

    /// <summary>
    /// Gap above the first shown description line. SmallSpacing below is the gap above each later
    /// line.
    /// </summary>
    [UsedImplicitly]
    public int BigSpacing = 28;

    [UsedImplicitly]
    public int SmallSpacing = 19;

    /// <summary>
    /// Added below the last shown line when the panel height is computed.
    /// </summary>
    [UsedImplicitly]
    public int BottomPadding;
    /// <summary>
    /// Panel height from the most recent SetTexts. Height reads it, and Setup uses it to size Back
    /// at the end.
    /// </summary>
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
    /// Shows the text, moves it down by the spacing (BigSpacing when count is 0, meaning the first
    /// shown line) and returns the y just below it. Example: yOffset -20, count 0 and BigSpacing 28
    /// place the text at y -48; with a 30-pixel-tall text the method returns -78. Only y changes; x
    /// and z are kept.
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
    /// Null arguments leave their field hidden and take no space, so a later line moves up and the
    /// spacing counter counts only shown lines. Layout starts at the bottom edge of DisplayName in
    /// local y. Example: a title at y 0 and 20 high gives -20; one line as in PositionY ends at
    /// -78, and BottomPadding 10 gives _currHeight 88.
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

        // yOffset is negative below the title, so negating it gives the distance from local y 0
        // down to the last line; the padding is then added to that.
        this._currHeight = (int) (-yOffset + this.BottomPadding);
    }

    /// <summary>
    /// Chooses one of four texts. No goods package gives "Frozen and Unclaimed". A
    /// non-WOHarvestable object, or a description whose harvest flag is off, gives the good plus
    /// "Unable to harvest". A frozen harvestable gives "Frozen". Otherwise the remaining count is
    /// shown: GetMaxHarvests 5 with NumTimesHarvested 2 reads "3 of 5 ...".
    /// </summary>
    private void LayoutForHarvestable(WorldObject wo, WODesc woDesc)
    {
        var harvestable = wo as WOHarvestable;

        GoodDescPackage gdp = woDesc.HarvestingDesc.GetGivesPackage(Globals.GameInstance.Game.Config.GoodDescMgr);
        if (gdp == null)
        {
            this.SetTexts("Frozen and Unclaimed", null, null);
            return;
        }

        var goodDesc = gdp.GetDefaultGoodDesc();
        if (harvestable == null || !woDesc.HarvestingDesc.IsHarvestable.CurrValue)
        {
            var haverstableDescription = string.Format("Provides {0}", goodDesc.DisplayName);
            this.SetTexts(haverstableDescription, "Unable to harvest", null);
            return;
        }

        if (harvestable.IsFrozen())
        {
            var haverstableDescription = string.Format("Provides {0}", goodDesc.DisplayName);
            this.SetTexts(haverstableDescription, "Frozen", null);
            return;
        }

        var numHarvests = harvestable.GetMaxHarvests(Globals.GameInstance.Game);

        this.SetTexts(
            string.Format("{0} of {1} {2} available\n\nFlan pick up {2} when they walk past here",
                (numHarvests - harvestable.NumTimesHarvested), numHarvests, goodDesc.DisplayName),
            null,
            null);
    }

    /// <summary>
    /// Without a valid recipe, the default layout is used instead. Otherwise the title may be
    /// replaced by a non-empty name from a WORenderRecipeAltar on the proxy, and the second line
    /// lists the output good and its inputs. If GetOutputGoodDesc returns null, the method returns
    /// after the title change without calling SetTexts.
    /// </summary>
    private void LayoutForRecipeAltar (WorldObjectProxy proxy, WODesc woDesc)
    {
        // Setup description
        var config = proxy.GameInstance.Game.Config;

        var altar = proxy.WorldObject as WORecipeAltar;
        Assert.Test(altar != null);
        if (!altar.HasValidRecipe())
        {
            this.LayoutForDefault(proxy, woDesc);
            return;
        }
        var render = proxy.GetComponent<WORenderRecipeAltar>();
        if (render != null)
        {
            if (! string.IsNullOrEmpty(render.DisplayName))
            {
                this.DisplayName.Text = render.DisplayName;
            }
        }

        var recipe = altar.GetOutputGoodDesc();
        if (recipe == null)
        {
            return;
        }
        var description2 = recipe.DisplayName + " = ";
        var count = recipe.Recipe.GetNumCrystals();
        // A recipe with crystals is summarised by their count instead of naming its inputs, for
        // example "Name = 3 different Crystals".
        if (count > 0)
        {
            description2 += count.ToString(System.Globalization.CultureInfo.InvariantCulture) + " different Crystals";
        }
        else
        {
            // Slots 1 to NumGoodSlots - 1 are listed; index 0 is not read here. Keys without a
            // goods package are skipped, and " + " goes before each name found at index 2 or
            // later.
            for (var i = 1; i <= altar.NumGoodSlots - 1; ++i)
            {
                var goodKey = altar.GetGoodKey(i) ?? System.String.Empty;
                var gdp = config.GoodDescMgr.LookupGoodsDescPackage(goodKey);
                if (gdp == null)
                {
                    continue;
                }
                if (i > 1)
                {
                    description2 += " + ";
                }
                description2 += gdp.DisplayName;
            }
        }
        this.SetTexts(
            string.Format("Level {0} Recipe:", altar.GetOutputGoodLevel()),
            description2,
            null);
    }

    /// <summary>
    /// Returns without calling SetTexts if the owner is not found. The local player's tower is
    /// titled "Your ..." and shows the count of removal votes; one vote reads "1 prince wants you
    /// to remove this tower." Another player's tower is titled with its owner's name and a prompt
    /// to vote, plus "n of 3 votes" once any vote exists.
    /// </summary>
    private void LayoutForTower(WOTower tower)
    {
        var player = Globals.GameInstance.Game.GetPlayerByIndex(tower.PlayerIndex);
        if (player == null)
        {
            return;
        }
        var TowerDescription = tower.WODesc.ShortDescription;
        string wantDemolishedDescription = null;
        if (tower.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex)
        {
            this.DisplayName.Text = string.Format("Your {0}", tower.WODesc.DisplayName);
            if (tower.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex)
            {
                wantDemolishedDescription = string.Format("{0} {1} you to remove this tower.", tower.VotesAgainst.Count,
                    tower.VotesAgainst.Count != 1 ? "princes want" : "prince wants");
            }
        }
        else
        {
            this.DisplayName.Text = string.Format("{0}'s {1}", player.DisplayName, tower.WODesc.DisplayName);
            if (tower.VotesAgainst.Count == 0)
            {
                wantDemolishedDescription = string.Format("Click to vote on whether this tower should be demolished.");
            }
            else
            {
                wantDemolishedDescription = string.Format("Click to vote on whether this tower should be demolished.\n{0} of {1} votes for demolition.", tower.VotesAgainst.Count, 3);
            }
        }
        this.SetTexts(TowerDescription, wantDemolishedDescription, null);
    }

    private void LayoutForXpStar(CollectableObject star, WODesc desc)
    {
        this.SetTexts("Have your Flan collect Stars for extra XP!", null, null);
    }

    /// <summary>
    /// Joins each modifier's description into one line, with "\n\r" between entries. A null WODesc
    /// or a null modifier returns before SetTexts is called.
    /// </summary>
    private void LayoutForTotem(WODesc woDesc)
    {
        if (woDesc == null)
        {
            return;
        }
        var modifierDesc = string.Empty;
        if (woDesc.Modifiers != null)
        {
            var firstPass = true;
            foreach (var modifier in woDesc.Modifiers)
            {
                if (modifier == null)
                {
                    return;
                }
                if (! firstPass)
                {
                    modifierDesc += "\n\r";
                }
                modifierDesc += modifier.GetDescription();
                firstPass = false;
            }
        }
        this.SetTexts(modifierDesc, null, null);
    }

    /// <summary>
    /// The hint goes in the third argument, so with the second argument null it shows directly
    /// under the short description using SmallSpacing. A locked tower names its unlocking item:
    /// "Click to Unlock with ..." when that item is the selected resource button, and "Unlocks
    /// with: ..." otherwise. An unlocked tower that is not frozen, or any unlocked tower on a map
    /// below level 3, names its desired good. A locked tower whose UnlocksWith is null gets no
    /// hint.
    /// </summary>
    private void LayoutForIceTotem(Config config, WOIceTower iceTower, WODesc woDesc)
    {
        Assert.Test(config != null, "config != null");
        Assert.Test(iceTower != null, "iceTower != null");
        Assert.Test(woDesc != null, "woDesc != null");

        var woDescription = woDesc.ShortDescription;
        string extraDescription = null;
        var mapDesc = Globals.GameInstance.Game.MapDesc;
        if (iceTower.IsLocked)
        {
            var unlocksWith = iceTower.UnlocksWith();
            if (unlocksWith != null)
            {
                var keyDesc = config.WODescMgr.GetWODesc(iceTower.UnlocksWith(), iceTower.PlayerIndex);
                Assert.Test(keyDesc != null, "keyDesc != null");

                var selKey = Globals.GameInstance.GameInputMgr.GetSelectedResourceButton();
                if (selKey == unlocksWith)
                {
                    extraDescription = string.Format("Click to Unlock with {0}", keyDesc.DisplayName);
                }
                else
                {
                    extraDescription = string.Format("Unlocks with: {0}", keyDesc.DisplayName);
                }
            }
        }
        else if (!iceTower.IsFrozen() || mapDesc.Level < 3)
        {
            if (!string.IsNullOrEmpty(iceTower.DesiredGood))
            {
                var goodDescPackage = config.GoodDescMgr.LookupGoodsDescPackage(iceTower.DesiredGood);
                Assert.Test(goodDescPackage != null, "goodDescPackage != null");

                extraDescription = string.Format("Requires: {0}", goodDescPackage.DisplayName);
            }

        }

        this.SetTexts(woDescription, null, extraDescription);
    }

    /// <summary>
    /// Shared by ice forts and ice fortresses. A non-empty unlockItem adds "(Locked)" to the title
    /// and an unlock hint to the third line. A defeated ice fort shows only the boss description
    /// and "Rest In Peace". Guaranteed loot lists the boss's loot and, for objects that are not
    /// WOIceFort, the map's loot package as well. Loot entries are appended to the third line after
    /// "Guaranteed Loot: ", on a new line when a hint is already there.
    /// </summary>
    private void LayoutForEnemy(Config config, Game game, TerrainObject to, BossDesc boss, string unlockItem)
    {
        var woDesc = to.WODesc;
        this.DisplayName.Text = string.IsNullOrEmpty(unlockItem) ? boss.DisplayName : boss.DisplayName + " (Locked)";
        var description1 = boss.Description;
        string description2 = null;
        string description3 = null;

        var iceFort = to as WOIceFort;
        if (iceFort != null && iceFort.IsDefeated)
        {
            description3 = "Rest In Peace";
            this.SetTexts(description1, description2, description3);
            return;
        }

        if (!string.IsNullOrEmpty(woDesc.ShortDescription))
        {
            description2 = woDesc.ShortDescription;
        }
        if (!string.IsNullOrEmpty(unlockItem))
        {
            var keyDesc = config.WODescMgr.GetWODesc(unlockItem, -1);
            Assert.Test(keyDesc != null, "keyDesc != null");
            var selKey = Globals.GameInstance.GameInputMgr.GetSelectedResourceButton();

            if (selKey == unlockItem)
            {
                description3 = string.Format("Click to Unlock with {0}", keyDesc.DisplayName);
            } else
            {
                description3 = string.Format("Unlocks with: {0}", keyDesc.DisplayName);
            }
        }

        var guaranteedLoot = new System.Collections.Generic.List<string>(boss.Loot.GetDescriptionStrings(config));
        if (iceFort == null)
        {
            guaranteedLoot.AddRange(game.MapDesc.LootPackage.GetDescriptionStrings(config));
        }
        if (guaranteedLoot.Count > 0)
        {
            if (string.IsNullOrEmpty(description3))
            {
                description3 = "Guaranteed Loot: ";
            }
            else
            {
                description3 += "\n"; 
               description3 += "Guaranteed Loot: ";
            }
        }
        // The flag turns true after the first entry, so ", " goes only between entries: loot A and
        // B gives "Guaranteed Loot: A, B".
        var firstPass = false;
        foreach (var desc in guaranteedLoot)
        {
            if (firstPass)
            {
                description3 += ", ";
            }
            firstPass = true;
            description3 += desc;
        }

        this.SetTexts(description1, description2, description3);
    }

    /// <summary>
    /// Looks up the boss by the fort's Boss key and passes the unlocking item only while the fort
    /// is locked. An unlocked fort therefore gets no "(Locked)" suffix and no unlock hint.
    /// </summary>
    private void LayoutForIceFort(Config config, Game game, WOIceFort iceFort, WODesc woDesc)
    {
        var boss = config.BossDescMgr.LookupBossDesc(iceFort.Boss);
        string unlockItem = null;
        if (iceFort.IsLocked)
        {
            unlockItem = iceFort.UnlocksWith();
        }
        this.LayoutForEnemy(config, game, iceFort, boss, unlockItem);
    }

    /// <summary>
    /// The fortress's PlayerIndex selects its boss from the map's MapBossDescs. An index outside
    /// that list returns without calling SetTexts. No unlock item is passed.
    /// </summary>
    private void LayoutForIceFortress(Config config, Game game, WOIceFortress iceFortress, WODesc woDesc)
    {
        var playerIndex = iceFortress.PlayerIndex;
        if (playerIndex < 0)
        {
            return;
        }
        if (playerIndex >= Globals.GameInstance.Game.MapDesc.MapBossDescs.Count)
        {
            return;
        }
        var boss = Globals.GameInstance.Game.MapDesc.MapBossDescs[playerIndex].BossDesc;
        this.LayoutForEnemy(config, game, iceFortress, boss, null);
    }

    /// <summary>
    /// The owner is found from the object's PlayerIndex. The score comes from ScoreUpdater's
    /// current score when one exists, and from the player's CycleScore otherwise. A palace with no
    /// owner, or whose owner is not an active human, shows "Unoccupied Palace".
    /// </summary>
    private void LayoutForPalace (WorldObjectProxy woProxy)
    {
        Player player = null;
        var palaceIsMine = false;
        var myScore = 0;
        if (woProxy.GameInstance != null)
        {
            var game = woProxy.GameInstance.Game;

            player = game.GetPlayerByIndex(woProxy.WorldObject.PlayerIndex);
            if (player != null)
            {
                if (woProxy.GameInstance.GameProcessing.ScoreUpdater != null)
                {
                    myScore = woProxy.GameInstance.GameProcessing.ScoreUpdater.GetCurrentScore(player.PlayerIndex);
                }
                else
                {
                    myScore = player.CycleScore;
                }
            }

            if (player == woProxy.GameInstance.LocalPlayer)
            {
                palaceIsMine = true;
            }
        }

        if (player != null && player.IsActiveHuman)
        {
            string displayName = null;
            string description2 = null;
            string description3 = null;
            // The owner's name or "Your Home Palace" goes in the first description line, not in
            // DisplayName, which keeps the name set by Setup. An observer sees even their own
            // palace in the other-player form.
            if (palaceIsMine && !woProxy.GameInstance.IsObserver)
            {
                displayName = "Your Home Palace";
                description2 = string.Format("Current LanleVo Score: {0}", myScore);
            }
            else
            {
                var lastActionTime = player.LastPlayerActionTime;
                var lastAction = "None";
                // DateTime.MinValue is treated as no action yet and shown as "None".
                if (lastActionTime != System.DateTime.MinValue)
                {
                    lastAction = GameUiUtil.ConvertTime(lastActionTime);
                }
                displayName = player.DisplayName;
                description2 = string.Format("Current LanleVo Score: {0}", myScore);
                description3 = player.IsOnline ? "(Online)" : string.Format("Last action: {0}", lastAction);
            }

            // When a ScoreUpdater exists, its Game is used to build the PlayerIncomingTracking
            // report, which is appended to the second line.
            if (Globals.GameInstance != null && Globals.GameInstance.GameProcessing != null
                && Globals.GameInstance.GameProcessing.ScoreUpdater != null)
            {
                var game = Globals.GameInstance.GameProcessing.ScoreUpdater.Game;
                var currPlayer = game.GetPlayerByIndex(player.PlayerIndex);
                var incomingTracking = currPlayer.PlayerIncomingTracking;
                description2 += "\n\n";
                description2 += incomingTracking.BuildReportString(game.Config.GoodDescMgr, currPlayer.PlayerIndex);
                description2 += "\n";
            }
            this.SetTexts(displayName, description2, description3);
        }
        else
        {
            this.SetTexts("Unoccupied Palace", null, null);
        }
    }

    /// <summary>
    /// Returns without calling SetTexts if the proxy, its object, its game instance or the owner is
    /// missing. Otherwise it names the owner, or shows "This is you." for the local player.
    /// </summary>
    private void LayoutForMountedPrince (WorldObjectProxy proxy, WODesc woDesc)
    {
        if (proxy == null || proxy.WorldObject == null)
        {
            return;
        }

        if (proxy.GameInstance == null)
        {
            return;
        }

        var prince = proxy.WorldObject;
        var player = proxy.GameInstance.Game.GetPlayerByIndex(prince.PlayerIndex);
        if (player == null)
        {
            return;
        }

        if (player == proxy.GameInstance.LocalPlayer)
        {
            this.SetTexts(string.Format("This is {0}", "you."), null, null);
        }
        else
        {
            this.SetTexts(string.Format("This is {0}.", player.DisplayName), null, null);
        }
    }

    /// <summary>
    /// The short description goes first. The second line lists each offering's good under
    /// "Requires:", one indented name per line and skipping goods with no package, followed by the
    /// modifier descriptions separated by "\n\r".
    /// </summary>
    private void LayoutForAltar(GameInstance gameInstance, WOAltar altar, WODesc woDesc)
    {
        var description0 = "\nRequires: \n";
        foreach (var offering in altar.AltarDesc.Offerings)
        {
            var gdp = gameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(offering.Good);
            if (gdp == null)
            {
                continue;
            }
            description0 += string.Format("  {0}\n", gdp.DisplayName);
        }
        description0 += "\n";

        if (woDesc.Modifiers != null)
        {
            var firstPass = true;
            foreach (var modifier in woDesc.Modifiers)
            {
                if (! firstPass)
                {
                    description0 += "\n\r";
                }
                description0 += modifier.GetDescription();
                firstPass = false;
            }
        }

        this.SetTexts(
            woDesc.ShortDescription,
            description0,
            null);
    }

    /// <summary>
    /// Resets the title to the description's name, which matters when the recipe altar falls back
    /// here after changing it. The sell hint applies only to destroyable terrain objects owned by
    /// the local player that are frozen. With no local player, the index compared against the owner
    /// is -1.
    /// </summary>
    private void LayoutForDefault(WorldObjectProxy proxy, WODesc woDesc)
    {
        this.DisplayName.Text = woDesc.DisplayName;
        int currPlayerIndex = -1;
        if (Globals.GameInstance.LocalPlayer != null)
        {
            currPlayerIndex =  Globals.GameInstance.LocalPlayer.PlayerIndex;
        }
        if (woDesc.CanDestroy && proxy != null
            && proxy.WorldObject as TerrainObject != null
            && (proxy.WorldObject as TerrainObject).PlayerIndex == currPlayerIndex
            && ((TerrainObject)proxy.WorldObject).IsFrozen())
        {
            this.SetTexts("Frozen!", "Unfreeze with Fire Towers, or right-click to sell for full refund", null);
        }
        else
        {
            this.SetTexts(woDesc.ShortDescription, null, null);
        }
    }

    /// <summary>
    /// The new modifier hides a base member of the same name; Setup in this class calls this one.
    /// It runs only when the layout left the third line hidden. In Pickup mode it says whether the
    /// object can be picked up; otherwise it may add a rotate hint and a right-click hint. SetTexts
    /// is re-run with the currently shown lines so that positions and height include the hint.
    /// </summary>
    private new void  AddActionText(WODesc woDesc, GameInputMgr.ActionOnClick action)
    {
        if (this.Description3Text.IsHidden())
        {
            var actionString = string.Empty;
            if (action == GameInputMgr.ActionOnClick.Pickup)
            {
                actionString = woDesc.CanDestroy ? "- Click to pick up" : "- Cannot be removed";
            }
            else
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
    /// Returns false, leaving the panel untouched, unless the mouseover is a MouseoverWO with a
    /// proxy, a world object and a description. The title is set first, and some layouts then
    /// override it.
    /// </summary>
    protected override bool Setup(Mouseover mouseover)
    {
        var mouseoverWo = mouseover as MouseoverWO;
        if (mouseoverWo == null)
        {
            return false;
        }

        if (mouseoverWo.WorldObjectProxy == null)
        {
            return false;
        }

        if (mouseoverWo.WorldObjectProxy.WorldObject == null)
        {
            return false;
        }

        var woDesc = mouseoverWo.WorldObjectProxy.WODesc;
        if (woDesc == null)
        {
            return false;
        }
        this.DisplayName.Text = woDesc.DisplayName;

        var game = mouseoverWo.WorldObjectProxy.GameInstance.Game;

        // Dispatch is on the description's type string. Unknown types, and basic objects other
        // than the mounted prince, use the default layout.
        switch (woDesc.Type)
        {
            case "wotype_harvestable":
                this.LayoutForHarvestable(mouseoverWo.WorldObjectProxy.WorldObject, woDesc);
                break;
            case "wotype_recipe_altar":
            case "wotype_blank_recipe_altar":
                this.LayoutForRecipeAltar(mouseoverWo.WorldObjectProxy, woDesc);
                break;
            case "wotype_sellstore":
                this.LayoutForPalace(mouseoverWo.WorldObjectProxy);
                break;
            case "wotype_tower":
                this.LayoutForTower(mouseoverWo.WorldObjectProxy.WorldObject as WOTower);
                break;
            case "wotype_totem":
                this.LayoutForTotem(woDesc);
                break;
            case "wotype_icetotem":
                this.LayoutForIceTotem(game.Config, mouseoverWo.WorldObjectProxy.WorldObject as WOIceTower, woDesc);
                break;
            case "wotype_icefort":
                this.LayoutForIceFort(game.Config, game, mouseoverWo.WorldObjectProxy.WorldObject as WOIceFort, woDesc);
                break;
            case "wotype_icefortress":
                this.LayoutForIceFortress(game.Config, game, mouseoverWo.WorldObjectProxy.WorldObject as WOIceFortress, woDesc);
                break;
            case "wotype_xpstar":
                this.LayoutForXpStar(mouseoverWo.WorldObjectProxy.WorldObject as CollectableObject, woDesc);
                break;
            case "wotype_altar":
                this.LayoutForAltar(mouseoverWo.WorldObjectProxy.GameInstance, mouseoverWo.WorldObjectProxy.WorldObject as WOAltar, woDesc);
                break;
            case "wotype_basic":
                if (woDesc.Key == "wo_mounted_prince")
                {
                    this.LayoutForMountedPrince( mouseoverWo.WorldObjectProxy, woDesc);
                }
                else
                {
                    this.LayoutForDefault(mouseoverWo.WorldObjectProxy, woDesc);
                }
                break;
            default:
                this.LayoutForDefault(mouseoverWo.WorldObjectProxy, woDesc);
                break;
        }

        var terrainObject = mouseover.WorldObjectProxy.WorldObject as TerrainObject;
        // Click hints are added only for objects owned by the local player or whose TerrainOwner
        // is the local player.
        if (terrainObject != null && Globals.GameInstance.LocalPlayer != null)
        {
            if ((terrainObject.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex) || (terrainObject.TerrainOwner == Globals.GameInstance.LocalPlayer.PlayerIndex))
            {
                var action = mouseover.ActionOnClick;
                this.AddActionText(woDesc, action);
            }
        }
        
        // The background is sized to the final height after any action text, keeping its current
        // width.
        this.Back.SetSizeOnScreen(this.Back.sizeOnScreen.x, this._currHeight);
        this.Back.Start();
        return true;
    }
}
