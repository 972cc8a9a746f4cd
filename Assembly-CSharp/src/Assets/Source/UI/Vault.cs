/*
 * A screen where a player moves vault items into the current prince's in-game inventory, or marks
 * vault items and golden goods to sell or discard. Clicks only edit four pending lists. Nothing
 * reaches the server until OnCommitVault sends either a sell request or an inventory change
 * request for the prince. The pending lists are cleared on OnShow and after a successful inventory
 * commit. SyncInventoryPanels redraws both panels from server data overlaid with the pending
 * lists, and Update re-reads the player description each frame so a player switch or rename
 * triggers a full resync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleVo.Simulation;
using UnityEngine;

public class Vault : InventoryMgr
{
    /// <summary>
    /// Decides what item clicks do and what the action button commits; None leaves the button blank
    /// and disabled.
    /// </summary>
    public enum Mode
    {
        None,
        ShipToWorld,
        // Allows a player to discard items for prince crowns
        Sell
    }

    private const string SELL_BUTTON_TEXT = "Sell / Discard";
    private const string SHIP_TO_WORLD_BUTTON_TEXT = "Ship to World";

    public PlayerInventoryPanel VaultInventoryPanel;
    public PrinceInventoryPanel PrinceInventory;

    public SpriteText PlayerName;
    public SpriteText NumGems;

    public BTButton ActionButton;

    /// <summary>
    /// Compared by RefreshUi against the connection's current description and display name to
    /// detect a player switch or rename; OnShow nulls both so the first refresh always resyncs.
    /// </summary>
    private PlayerDescription _currPlayerDescription;
    private string _cachedName;
    private PrinceDescription _currPrinceDesc; //Need to keep a local copy to calculate used slot count
    /// <summary>
    /// Captured in OnShow and used only for buying an extra slot; RefreshUi may replace
    /// _currPrinceDesc later but does not touch this field.
    /// </summary>
    private string _princeID;
    private Mode _mode;
    /// <summary>
    /// Re-entry guard for OnItemClicked and OnGoodClicked, set at the start of a handled click and
    /// cleared at its end and in OnShow.
    /// </summary>
    private bool _processingClick;

    /// <summary>
    /// Vault items queued to enter the prince inventory, and prince resource keys queued to leave
    /// it; InternalCommitVault sends both together.
    /// </summary>
    private readonly List<InventoryItem> _pendingInventoryAdds = new List<InventoryItem>();
    private readonly List<string> _pendingInventoryDeletes = new List<string>();

    /// <summary>
    /// Vault items and golden-good DbKeys marked in Sell mode; only the Sell branch of
    /// OnCommitVault sends them.
    /// </summary>
    private readonly List<InventoryItem> _pendingItemSells = new List<InventoryItem>();
    private readonly List<string> _pendingGoldenGoodSells = new List<string>();

    private VaultScrollList _scrollList;

    #region Setup and Teardown

    /// <summary>
    /// Returns early when the mode is unchanged, so the button is only reconfigured on a real
    /// change. The prince inventory panel is hidden only in Sell mode. Pending lists are left as
    /// they are when the mode changes.
    /// </summary>
    public void SetMode(Mode mode)
    {
        if (mode == _mode)
        {
            return;
        }

        _mode = mode;

        var showVault = (mode != Mode.Sell);
        PrinceInventory.gameObject.SetActive(showVault);

        if (_mode == Mode.ShipToWorld)
        {
            ActionButton.Text = SHIP_TO_WORLD_BUTTON_TEXT;
            ActionButton.controlIsEnabled = true;
        }
        else if (_mode == Mode.Sell)
        {
            ActionButton.Text = SELL_BUTTON_TEXT;
            ActionButton.controlIsEnabled = true;
        }
        else
        {
            ActionButton.Text = string.Empty;
            ActionButton.controlIsEnabled = false;
        }
    }

    public void Awake()
    {
        // _mode starts at None, the enum's default, so this call passes the equality guard and
        // sets up the button.
        SetMode(Mode.ShipToWorld);

        _scrollList = GetComponent<VaultScrollList>();
        // The scroll list component is optional; without it no visual slots are handed to the
        // vault panel.
        if (_scrollList)
        {
            _scrollList.CreateEntries();
            VaultInventoryPanel.SetVisualSlots(_scrollList.Slots);

            // Get notified when ScrollList updated so visual slots can be updated
            // (bug 9808)
            VaultInventoryPanel.SubscribeToOnSyncToPlayerComplete(_scrollList.PostAddChildrenToSlots);
        }
    }

    /// <summary>
    /// Queues a vault item for the prince inventory. Checks run in order: nothing happens without a
    /// prince; a key already pending add is ignored; a key pending delete is already on the prince,
    /// so the delete is cancelled instead; a key already in the prince's resources is ignored.
    /// Otherwise the item is added only if CheckForRoomInInventory reports room, which answers at
    /// once when there is room and answers false after a popup when full.
    /// </summary>
    private void TransferToInventory(InventoryItem item)
    {
        if (_currPrinceDesc == null)
        {
            return;
        }

        if (_pendingInventoryAdds.Find(i => i.Key == item.Key) != null)
        {
            return;
        }

        if (_pendingInventoryDeletes.Contains(item.Key))
        {
            _pendingInventoryDeletes.Remove(item.Key);
            return;
        }

        if (_currPrinceDesc.ResourcesInGame.Contains(item.Key))
        {
            return;
        }

        CheckForRoomInInventory(GameInstance.Game.Config, delegate(bool result)
                                                              {
                                                                  if (result)
                                                                  {
                                                                      _pendingInventoryAdds.Add(item);
                                                                  }
                                                              });
    }

    /// <summary>
    /// The reverse of TransferToInventory. A key present in the prince's server resources is queued
    /// for deletion. A key that exists only as a pending add is simply dropped from the adds, so
    /// nothing about it reaches the server.
    /// </summary>
    private void DeleteFromInventory(string key)
    {
        if (_currPrinceDesc == null)
        {
            return;
        }

        //Check if this is already marked for delete
        if (_pendingInventoryDeletes.Find(k => k == key) != null)
        {
            return;
        }

        if (_currPrinceDesc.ResourcesInGame.Contains(key))
        {
            _pendingInventoryDeletes.Add(key);
            return;
        }

        //Its not in the PrinceInventory server description, so scan our local pending_adds for a matching key
        var pendingAdd = _pendingInventoryAdds.Find(i => i.Key == key);
        if (pendingAdd != null)
        {
            _pendingInventoryAdds.Remove(pendingAdd);
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        Assert.Test(Globals.ConnectionMgr.PlayerDescription != null, "Globals.ConnectionMgr.PlayerDescription != null");
        Assert.Test(Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions != null,
                    "Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions != null");
        // Resolved before the panels are built, since RefreshUi, CheckForRoomInInventory and
        // SyncInventoryPanels all read it.
        _currPrinceDesc =
            Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(GameInstance.LocalPlayer.PrinceID);

        Assert.Test(GameInstance != null, "GameInstance != null");
        Assert.Test(GameInstance.LocalPlayer != null, "GameInstance.LocalPlayer != null");

        Assert.Test(_currPrinceDesc != null, "_currPrinceDesc != null wanted " + Globals.GameInstance.LocalPlayer.PrinceID +
            " but not found in " + Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions.Count + " for " +
            Globals.ConnectionMgr.PlayerDescription.PlayerID);
        _princeID = _currPrinceDesc.PrinceID;

        // Clearing these makes the RefreshUi call below see a changed player and run a full
        // SyncInventory.
        _currPlayerDescription = null;
        _cachedName = null;

        // Pending edits left from an earlier visit are dropped each time the vault is shown.
        ClearAllPending();

        _processingClick = false;

        // Registers a left camera offset of 150 owned by this vault; OnHide removes the offsets
        // registered for this owner.
        GameInstance.CameraController.AddLeftOffset(this, 150);

        RefreshUi();
    }

    private void ClearAllPending()
    {
        _pendingInventoryAdds.Clear();
        _pendingInventoryDeletes.Clear();
        _pendingGoldenGoodSells.Clear();
        _pendingItemSells.Clear();
    }

    /// <summary>
    /// Undoes the camera offset and, when the main window has a GameUI, asks it to clear its vault
    /// selection. The pending lists stay until the next OnShow clears them.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();

        GameInstance.CameraController.RemoveOffsets(this);

        var mainWindow = Globals.WindowMgr.GetMainWindow();
        var gameUi = mainWindow.GetComponent<GameUI>();
        if (gameUi != null)
        {
            gameUi.ClearVaultSelection();
        }
    }

    /// <summary>
    /// Replaces the base per-frame update; RefreshUi calls base.Update itself, after its Released
    /// check.
    /// </summary>
    public override void Update()
    {
        RefreshUi();
    }

    #endregion

    #region UI Logic

    /// <summary>
    /// Runs every frame and from OnShow, returning before base.Update once Released. A full resync
    /// happens only when the connection's player description differs by reference from the cached
    /// one, or its display name changed. In that case the prince description is re-resolved, the
    /// name label is set and SyncInventory runs.
    /// </summary>
    private void RefreshUi()
    {
        if (Released)
        {
            return;
        }

        base.Update();

        if (Globals.ConnectionMgr.PlayerDescription == null)
        {
            return;
        }

        var forceUiUpdate = false;

        // If we've changed players
        if (_currPlayerDescription != Globals.ConnectionMgr.PlayerDescription)
        {
            forceUiUpdate = true;
        }
        else if (_cachedName != Globals.ConnectionMgr.PlayerDescription.DisplayName)
        {
            forceUiUpdate = true;
        }

        if (forceUiUpdate)
        {
            // Required since we can switch princes from this screen
            _currPrinceDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(GameInstance.LocalPlayer.PrinceID);

            _currPlayerDescription = Globals.ConnectionMgr.PlayerDescription;
            _cachedName = _currPlayerDescription.DisplayName;

            PlayerName.Text = _currPlayerDescription.DisplayName;
            SyncInventory();
        }
    }

    /// <summary>
    /// Guests are sent to registration. In Sell mode an empty selection does nothing; otherwise a
    /// confirmation is shown and, once confirmed, the sell request is sent. Both sell lists are
    /// cleared only when the server reports success. In ShipToWorld mode the commit is sent
    /// directly or after a warning. None does nothing.
    /// </summary>
    public void OnCommitVault()
    {
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            var registration = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (registration != null)
            {
                registration.Subtitle.Text = "to use your vault";
            }
            return;
        }

        if (_mode == Mode.Sell)
        {
            var count = _pendingItemSells.Count + _pendingGoldenGoodSells.Count;
            if (count <= 0)
            {
                return;
            }

            var msg = "Do you want to discard these goods?";
            var button = "discard";
            // Items decide the wording: with any items selected the prompt talks about selling,
            // even if goods are also selected. The text quotes one crown per item, so 3 items read
            // "receive 3 crowns" and 1 reads "receive 1 crown".
            if (_pendingItemSells.Count > 0)
            {
                msg = string.Format("Do you want to sell these items and receive {0} {1}?", _pendingItemSells.Count,
                    (_pendingItemSells.Count > 1 ? "crowns" : "crown"));
                button = "sell";
            }

            PopupManager.ShowTwoButtonMessageBox(
                "Are you sure?",
                msg,
                delegate
                {
                    Globals.ConnectionMgr.RequestInventorySell(GameInstance.LocalPlayer.PrinceID, _pendingItemSells, _pendingGoldenGoodSells,
                        delegate(bool success, string result)
                            {
                                if (success)
                                {
                                    _pendingItemSells.Clear();
                                    _pendingGoldenGoodSells.Clear();
                                }
                            });
                }, PopupPriority.High, button);
        }
        else if (_mode == Mode.ShipToWorld)
        {
            if (_currPrinceDesc == null)
            {
                return;
            }

            // TrueForAll is true on an empty list, so with no adds and no deletes the commit is
            // sent without a prompt; any non-infinite add or any delete brings up the warning
            // first.
            if (_pendingInventoryAdds.TrueForAll(item => item.IsInfinite) && _pendingInventoryDeletes.Count == 0)
            {
                InternalCommitVault();
            }
            else
            {
                PopupManager.ShowTwoButtonMessageBox("Are you sure?",
                    "Once you commit your changes, items that have used counters cannot be returned to the vault.",
                    InternalCommitVault, PopupPriority.High, "commit");
            }
        }
    }

    /// <summary>
    /// Sends the pending adds and deletes for the local prince. Both outcomes are deferred through
    /// ScheduleCallback. On success the pending lists are cleared, the local player's ChangeCounter
    /// is bumped, a resource-update handler is registered and a PlayerActionUpdateResources action
    /// is queued for the local player. On failure the server's result text is shown.
    /// </summary>
    private void InternalCommitVault()
    {
        Assert.Test(GameInstance != null, "GameInstance != null");
        Globals.ConnectionMgr.RequestInventoryChange(GameInstance.LocalPlayer.PrinceID, _pendingInventoryAdds, _pendingInventoryDeletes,
            (success, result) =>
                {
                    if (success)
                    {
                        ScheduleCallback(delegate
                                             {
                                                 ClearAllPending();

                                                 // Bug 5922: Update the local prince's inventory even though
                                                 // its probably out in the overworld somewhere
                                                 GameInstance.LocalPlayer.ChangeCounter++;

                                                 // The handler ignores updates for other princes and
                                                 // unregisters itself on the first update for this
                                                 // prince.
                                                 GameInstance.Game.SetOnPlayerResourceUpdateReceived(princeId =>
                                                         {
                                                             if (princeId != GameInstance.LocalPlayer.PrinceID)
                                                             {
                                                                 return;
                                                             }

                                                             GameInstance.Game.ClearOnPlayerResourceUpdateReceived();
                                                         });

                                                 var updateResources = new PlayerActionUpdateResources(GameInstance.LocalPlayer,
                                                     GameInstance.LocalPlayer.PrinceID);

                                                 GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(updateResources);
                                             });
                    }
                    else
                    {
                        ScheduleCallback(delegate
                                             {
                                                 PopupManager.ShowMessageBox("there was a problem...", result,
                                                                             delegate { },
                                                                             PopupPriority.Normal, "ok");
                                             });
                    }
                });
    }

    /// <summary>
    /// Deferred through ScheduleCallback: makes Game the main window and, if it is a GameUI, flags
    /// it to open the recipedia once when shown.
    /// </summary>
    public void SwitchToRecipedia()
    {
        ScheduleCallback(delegate
                             {
                                 var window = Globals.WindowMgr.SetMainWindow("Game");
                                 var gameUi = window as GameUI;
                                 if (gameUi != null)
                                 {
                                     gameUi.SetShowRecipediaOnceOnShow();
                                 }
                             });
    }

    /// <summary>
    /// Same deferred window switch as SwitchToRecipedia, but forces the pickup selection instead.
    /// </summary>
    public void SwitchToPickup()
    {
        ScheduleCallback(delegate
                             {
                                 var window = Globals.WindowMgr.SetMainWindow("Game");
                                 var gameUi = window as GameUI;
                                 if (gameUi != null)
                                 {
                                     gameUi.ForcePickupSelection();
                                 }
                             });
    }

    /// <summary>
    /// Guests go to registration. When the player cannot afford NextPrinceInventorySlotCost, the
    /// player is offered the AddGems window. Otherwise the purchase is confirmed and
    /// PurchaseInventorySlot is called for _princeID. The discount percentage appears in the text
    /// only when it is above zero. After a successful purchase, SyncInventoryPanels runs once the
    /// player dismisses the success message.
    /// </summary>
    public void OnAddInventorySlot()
    {
        var player = Globals.ConnectionMgr.PlayerDescription;

        //Whoops. Not allow for guests
        if (player.IsGuest)
        {
            var registration = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (registration != null)
            {
                registration.Subtitle.Text = "to buy additional inventory space";
            }
            return;
        }

        // Crowns are counted in NumGems: 40 against a cost of 50 takes the "not enough crowns"
        // path, while exactly 50 goes on to the purchase prompt.
        if (player.NumGems < player.NextPrinceInventorySlotCost)
        {
            var msg = "";
            if (player.NextPrinceInventorySlotDiscount > 0)
            {
                msg = string.Format("You need {0} crowns to purchase another permanent inventory slot (includes {1}% first-time buyer discount!) Would you like to add crowns to your account?",
                                          player.NextPrinceInventorySlotCost, player.NextPrinceInventorySlotDiscount);
            }
            else
            {
                msg = string.Format("You need {0} crowns to purchase another permanent inventory slot. Would you like to add crowns to your account?",
                                          player.NextPrinceInventorySlotCost);
            }
            PopupManager.ShowTwoButtonMessageBox( "not enough crowns", msg,
                delegate
                {
                    Globals.WindowMgr.ShowSubWindow("AddGems");

                }, PopupPriority.Normal, "add");
        }
        else
        {

            var msg = "";
            if (player.NextPrinceInventorySlotDiscount > 0)
            {
                msg = string.Format("Are you sure that you'd like purchase an additional permanent inventory slot for {0} Crowns ({1}% off)?",
                                              player.NextPrinceInventorySlotCost,
                                              player.NextPrinceInventorySlotDiscount);
            }
            else
            {
                msg = string.Format("Are you sure that you'd like purchase an additional permanent inventory slot for {0} Crowns?",
                                              player.NextPrinceInventorySlotCost);
            }

            PopupManager.ShowTwoButtonMessageBox("purchase more storage space?", msg ,
                delegate
                {
                    Globals.ConnectionMgr.PurchaseInventorySlot(_princeID, (success, result) =>
                        {
                            if (!success)
                            {
                                PopupManager.ShowMessageBox("purchase failed", result, delegate { },
                                                            PopupPriority.Normal, "ok");
                            }
                            else
                            {
                                PopupManager.ShowMessageBox("purchase complete!", "Enjoy the extra storage space!",
                                                            delegate
                                                            {
                                                                // next_prince_inventory_slot_cost and NumGems already updated here
                                                                // Required to completely resync the inventory because 
                                                                // the inventory panels get rebuilt
                                                                SyncInventoryPanels();
                                                            }, PopupPriority.Normal, "done");
                            }
                        });
                },
                PopupPriority.Normal, "buy");
        }
    }

    /// <summary>
    /// If the server reports expired trial items, one popup names them all and the server is asked
    /// to clear them. The panels are redrawn in every case.
    /// </summary>
    public void SyncInventory()
    {
        #region Check For Expired Inv

        if (Globals.ConnectionMgr.PlayerDescription.ExpiredInventory.Count > 0)
        {
            var expiredItems = Globals.ConnectionMgr.PlayerDescription.ExpiredInventory;

            var msg = "Your trial period for the ";
            // Builds an English list after the leading "the ". For three items the loop adds ",
            // the " after the first, ", and the " after the second and nothing after the last; for
            // two it adds " and the " after the first.
            for (int i = 0; i < expiredItems.Count; i++)
            {
                var desc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(expiredItems[i].Key, -1);
                msg += desc.DisplayName;

                if (expiredItems.Count >= 3)
                {
                    if (i < expiredItems.Count - 2)
                    {
                        msg += ", the ";
                    }
                    else if (i < expiredItems.Count - 1)
                    {
                        msg += ", and the ";
                    }
                }
                else if (expiredItems.Count == 2 && i == 0)
                {
                    msg += " and the ";
                }
            }

            msg += " has expired. Thanks for trying " + (expiredItems.Count > 1 ? " them" : " it") + " out.";

            PopupManager.ShowMessageBox("your free trial has ended", msg,
                 delegate
                 {
                 },
                 PopupPriority.High, "ok");

            Globals.ConnectionMgr.ClearExpiredItems(delegate { //Do nothing
            });
        }
        #endregion

        Assert.Test(GameInstance != null, "GameInstance != null");
        SyncInventoryPanels();
    }

    /// <summary>
    /// Used slots are server resources plus pending adds minus pending deletes, and there is room
    /// when one more still fits. For example, 8 resources, 2 adds and 1 delete give 9, and with 10
    /// configurable slots 9 + 1 &lt;= 10, so completed(true) runs at once. When full,
    /// completed(false) runs only after the popup is dismissed. Requires a non-null
    /// _currPrinceDesc.
    /// </summary>
    private void CheckForRoomInInventory(Config config, Action<bool> completed)
    {
        var numUsedSlots = _currPrinceDesc.ResourcesInGame.Count + _pendingInventoryAdds.Count -
                           _pendingInventoryDeletes.Count;

        // Add one because this is being checked before adding
        if (numUsedSlots + 1 <= config.NumConfigurableInventorySlots)
        {
            completed(true);
            return;
        }

        PopupManager.ShowMessageBox(
            "no more room",
            "There isn't enough room in your inventory. Delete something from your inventory to make room.",
            delegate
            { 
                completed(false); 
            }, PopupPriority.Normal, "ok");
    }

    /// <summary>
    /// Shown to guests who click an item or good; confirming hides all sub-windows before opening
    /// registration.
    /// </summary>
    private static void ShowRegistrationWindow() 
    {
        PopupManager.ShowTwoButtonMessageBox("you must register",
                    "The Vault is only available to registered nobility. Sign up for free to become full Flannish royalty!",
                    delegate { Globals.WindowMgr.HideAllSubWindows(); 
                        var registration = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
                        if (registration != null)
                        {
                            registration.Subtitle.Text = "to use your vault";
                        }
                    }, PopupPriority.Normal, "register");
    }

    /// <summary>
    /// Boss maps are refused with a popup and a false return. "PrinceInventory" means the click
    /// came from the prince side: a pending delete is cancelled, or else the key is queued for
    /// deletion or dropped from the pending adds, and the result is always true. Any other type
    /// looks up the vault item by PayVaultID and passes it to TransferToInventory. The result is
    /// true whenever that item exists, even if no room was found.
    /// </summary>
    public bool ToggleShipToWorldStatusForItem(string key, string vaultID, string inventoryType)
    {
        Assert.Test(GameInstance != null, "GameInstance != null");

        var woDesc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(key, -1);
        if (woDesc.Type == "wotype_bossmap")
        {
            // OnItemClicked also clears the flag once this returns.
            _processingClick = false;
            PopupManager.ShowMessageBox("maps are not for use in game",
                            "To use a map you must start a new game from the main menu and select the map you would like to use. Maps are not for use in game.",
                            delegate
                            {
                            }, PopupPriority.High, "ok");
            return false;
        }

        // Knowing in which direction to transfer is crucial
        var transferSuccess = false;
        if (inventoryType == "PrinceInventory")
        {
            // DELETE from prince inventory
            if (_pendingInventoryDeletes.Contains(key))
            {
                _pendingInventoryDeletes.Remove(key);
            }
            else
            {
                DeleteFromInventory(key);
            }
            transferSuccess = true;
        }
        else
        {
            // TRANSFER to prince inventory
            var item = Globals.ConnectionMgr.PlayerDescription.Inventory.Find(i => i.PayVaultID == vaultID);
            if (item != null)
            {
                TransferToInventory(item);
                transferSuccess = true;
            }
        }

        return transferSuccess;
    }

    /// <summary>
    /// Entry point for item clicks. Guests get the registration prompt, ShipToWorld and Sell toggle
    /// the item, and None does nothing. The panels are resynced only when the toggle reports a
    /// change.
    /// </summary>
    public override void OnItemClicked(string key, string vaultID, string inventoryType)
    {
        if (_processingClick)
        {
            return;
        }
        _processingClick = true;

        // Knowing in which direction to transfer is crucial
        var transferSuccess = false;
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            ShowRegistrationWindow();
        }
        else if (_mode == Mode.ShipToWorld)
        {
            transferSuccess = ToggleShipToWorldStatusForItem(key, vaultID, inventoryType);
        }
        else if (_mode == Mode.Sell)
        {
            // Only vault-side items are expected here, since SetMode hides the prince panel in
            // Sell mode.
            Assert.Test(inventoryType == "PlayerInventory");

            transferSuccess = ToggleSellStatusForItem(vaultID);
        }

        if (transferSuccess)
        {
            SyncInventoryPanels();
        }

        _processingClick = false;
    }

    /// <summary>
    /// Golden goods can only be toggled in Sell mode; in other modes the click is ignored before
    /// the re-entry flag is touched.
    /// </summary>
    public override void OnGoodClicked(string key, string dbKey)
    {
        if (_mode != Mode.Sell)
        {
            return;
        }

        if (_processingClick)
        {
            return;
        }
        _processingClick = true;

        var transferSuccess = false;
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            ShowRegistrationWindow();
        }
        else
        {
            transferSuccess = ToggleSellStatusForGood(dbKey);
        }

        if (transferSuccess)
        {
            SyncInventoryPanels();
        }

        _processingClick = false;
    }

    /// <summary>
    /// Takes the first reward whose DbKey matches and toggles that key in or out of the pending
    /// good sells; returns false when no reward matches.
    /// </summary>
    private bool ToggleSellStatusForGood(string dbKey)
    {
        var goldenGoods = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards;
        var item = goldenGoods.Where(pair => pair.Value.DbKey == dbKey).Select(pair => pair.Value).FirstOrDefault();
        if (item == null)
        {
            return false;
        }

        if (_pendingGoldenGoodSells.Contains(item.DbKey))
        {
            _pendingGoldenGoodSells.Remove(item.DbKey);
        }
        else
        {
            _pendingGoldenGoodSells.Add(item.DbKey);        
        }
        return true;
    }

    /// <summary>
    /// Looks up the vault item by PayVaultID and toggles it in or out of the pending item sells;
    /// membership uses the list's Contains on InventoryItem.
    /// </summary>
    private bool ToggleSellStatusForItem(string vaultID)
    {
        var item = Globals.ConnectionMgr.PlayerDescription.Inventory.Find(i => i.PayVaultID == vaultID);
        if (item == null)
        {
            return false;
        }

        if (_pendingItemSells.Contains(item))
        {
            _pendingItemSells.Remove(item);
        }
        else
        {
            _pendingItemSells.Add(item);            
        }
        return true;
    }

    /// <summary>
    /// Runs the same flow as the add-slot button.
    /// </summary>
    public override void OnInventoryPurchasedButtonClicked()
    {
        OnAddInventorySlot();
    }

    /// <summary>
    /// ShipToWorld greys out golden goods. Sell greys out infinite-use items and switches
    /// mouseovers to sell mode. None disables nothing. The vault panel gets the pending adds and
    /// both sell lists. The prince panel gets the server resources overlaid with the pending
    /// deletes and adds, plus the basic blueprint keys for the game's version. Both description
    /// fields are dereferenced, so this must run after OnShow and a RefreshUi resync have set them.
    /// </summary>
    public void SyncInventoryPanels()
    {
        var disable = PlayerInventoryPanel.BookDisableType.None;
        var mode = LibraryBook.MouseoverMode.Normal;

        if (_mode == Mode.ShipToWorld)
        {
            disable = PlayerInventoryPanel.BookDisableType.GoldenGoods;
        }
        else if (_mode == Mode.Sell)
        {
            disable = PlayerInventoryPanel.BookDisableType.InfiniteUseItems;
            mode = LibraryBook.MouseoverMode.Sell;
        }

        VaultInventoryPanel.SyncToPlayer(
            _currPlayerDescription,
            GameInstance.Game.Config.WODescMgr,
            Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable,
            _pendingInventoryAdds,
            _pendingItemSells,
            _pendingGoldenGoodSells,
            _currPlayerDescription.Inventory,
            disable,
            mode);

        // For the prince inventory, override with pending data so that we can check for the
        // slots available thing before the change is committed to the server
        PrinceInventory.SyncToPrince(
            GameInstance.Game.Config,
            _currPrinceDesc.ResourcesInGame,
            _pendingInventoryDeletes,
            _pendingInventoryAdds,
            GameInstance.Game.Config.WODescMgr.GetBasicBlueprintKeys(GameInstance.Game.GameDescription.Version));
    }

    #endregion
}
