/*
 * Builds the market list from stock fetched through Globals.ConnectionMgr and handles clicks on
 * its rows. Setup clears the scroll list and first shows a notice for any expired trial items. It
 * then requests market stock, and the callback creates one LibraryStoreEntry per shown item,
 * passing this panel so that each row's click comes back to OnClick. OnClick chooses between
 * registration, a full-vault notice, a free trial, a crown top-up prompt or a purchase. Successful
 * trials and plain purchases call Setup again to redraw the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JetBrains.Annotations;

using LanleVo.Simulation;


/// <summary>
/// Implements LibraryStorePanel so that each LibraryStoreEntry can hand its item back through
/// OnClick(MarketItem).
/// </summary>
[UsedImplicitly]
public class LibraryStoragePanel : MonoBehaviour, LibraryStorePanel
{
    /// <summary>
    /// Must be assigned, as must EntryPrototype; Setup returns without doing anything while either
    /// is null or the library config has not arrived.
    /// </summary>
    [UsedImplicitly]
    public UIScrollList ScrollList;
    /// <summary>
    /// Cloned by ScrollList.CreateItem for each row; its root must carry a LibraryStoreEntry
    /// component, because Init is called on the result of GetComponent directly.
    /// </summary>
    [UsedImplicitly]
    public GameObject EntryPrototype;
    /// <summary>
    /// Filled in when stock arrives, with "for " followed by the refresh time formatted by
    /// GetDateString.
    /// </summary>
    public SpriteText LastUpdated;
	
	
	/// <summary>
	/// Can be called repeatedly; each call rebuilds every row and keeps the scroll position the
	/// list had before clearing.
	/// </summary>
	public void Setup()
	{
		if( ScrollList == null || EntryPrototype == null || Globals.ConnectionMgr.LibraryConfig == null )
		{
			return;
		}

        // Only care about previous spot if there's already entities.
        float scrollSpot = 0;
        if (ScrollList.Count > 0)
            scrollSpot = ScrollList.ScrollPosition;

        // Clear the item list.
        ScrollList.ClearList(true);
		
		// Show expired items.
		if( Globals.ConnectionMgr.PlayerDescription.ExpiredInventory.Count > 0 )
		{
            // The callback below builds its message from this list reference, which is read before
            // ClearExpiredItems is called.
            List<InventoryItem> expiredItems = Globals.ConnectionMgr.PlayerDescription.ExpiredInventory;
            // The popup is shown whatever values the callback's bool and string arguments hold.
            Globals.ConnectionMgr.ClearExpiredItems(
                delegate(bool a, string b)
                {
                    string expiredItemString = "Your trial period for the ";
                    // Joins the names as an English list: A, B, C gives "the A, the B, and the C";
                    // two items give "the A and the B"; a single item gets no separator.
                    for(int i = 0; i < expiredItems.Count; ++i) {
                        WODesc desc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(expiredItems[i].Key, NetworkSyncID.None);

                        expiredItemString += desc.DisplayName;
                        if (expiredItems.Count >= 3)
                        {
                            if (i < expiredItems.Count - 2)
                                expiredItemString += ", the ";
                            else if (i < expiredItems.Count - 1)
                                expiredItemString += ", and the ";
                        }
                        else if (expiredItems.Count == 2 && i == 0)
                        {
                            expiredItemString += " and the ";
                        }
                    }
                    // The pronoun follows the count: one item gives "it" and more than one give
                    // "them".
                    expiredItemString += " has expired. Thanks for trying " + (expiredItems.Count > 1 ? " them " : " it ") + "out.";

                    PopupManager.ShowMessageBox(
                        "your free trial has ended",
                        expiredItemString,
                        delegate { },
                        PopupPriority.High,
                        "ok");
                }
            );
		}

        // The waiting indicator stays up until the stock callback calls HideWaiting.
        Globals.ConnectionMgr.ShowWaiting();
		Globals.ConnectionMgr.GetMarketStock(
            delegate(DateTime refreshTime, List<MarketItem> stock)
            {
                Globals.ConnectionMgr.HideWaiting();
                // The date comes from the refreshTime passed to the callback, not from the local
                // clock.
                LastUpdated.Text = "for " + LibraryStoreEntry.GetDateString(refreshTime);

                // Redraw and display the item list.
                ScrollList.ClearList(true);

                // Sort each item in by stock.
                int entryIndex = 0;
                // Holds paid copies of free items until the next non-free entry, where they are
                // inserted as "upsell" rows just ahead of it. For stock [F, P] the rows are F as
                // buy (index 0), F's paid copy as upsell (1), then P as buy (2).
                List<MarketItem> deferredFreeStock = new List<MarketItem>();
                foreach (MarketItem entry in stock)
                {
                    // Hidden items are skipped without using an index, so the alternate shading
                    // stays regular.
                    if (!entry.ShowInMarket)
                        continue;

                    if (entry.IsFree)
                    {
                        // Defer free items to directly follow their paid copies.
                        MarketItem freePaidCopy = entry.GetPaidCopy();
                        deferredFreeStock.Add(freePaidCopy);
                    }
                    else
                    {
                        while (deferredFreeStock.Count > 0)
                        {
                            // Add a free paid copy.
                            MarketItem freePaidEntry = deferredFreeStock[0];
                            IUIListObject newFreeItem = ScrollList.CreateItem(EntryPrototype);
                            newFreeItem.RenderCamera = ScrollList.renderCamera;
                            LibraryStoreEntry freeItem = newFreeItem.gameObject.GetComponent<LibraryStoreEntry>();
                            freeItem.Init(freePaidEntry, entryIndex, Globals.ConnectionMgr.PlayerDescription.GetNumInventoryOfType(freePaidEntry.Key), "upsell", this);
                            // entryIndex counts every created row, upsell rows included;
                            // LibraryStoreEntry shades the odd indices.
                            ++entryIndex;

                            // Removing from the front keeps the upsell rows in the same order in
                            // which their free items appeared.
                            deferredFreeStock.RemoveAt(0);
                        }
                    }

                    IUIListObject newItem = ScrollList.CreateItem(EntryPrototype);
                    newItem.RenderCamera = ScrollList.renderCamera;
                    LibraryStoreEntry item = newItem.gameObject.GetComponent<LibraryStoreEntry>();
                    // The owned count taken from the player's inventory lets the row show how many
                    // copies are already held.
                    item.Init(entry, entryIndex, Globals.ConnectionMgr.PlayerDescription.GetNumInventoryOfType(entry.Key), "buy", this);
                    ++entryIndex;
                }


                // The list first moves to its end and then to the position saved before clearing,
                // which is 0 when the list was empty.
                ScrollList.ScrollListTo(1.0f);
                ScrollList.ScrollListTo(scrollSpot);

                // The slider is shown only when the rows extend past the visible area.
                if (ScrollList.UnviewableArea > 0) { ScrollList.slider.Hide(false); }
                else { ScrollList.slider.Hide(true); }
            }
        );
	}

    /// <summary>
    /// Called by LibraryStoreEntry with the row's item. The checks run in order, so a guest is sent
    /// to registration before anything else, and a full vault blocks free trials as well as
    /// purchases. Free items never reach the crown check.
    /// </summary>
    public void OnClick(MarketItem item)
    {
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            // The market is hidden before the registration window opens, and the subtitle is set
            // only if that window comes back as a RegistrationPanel.
            Globals.WindowMgr.HideSubWindow("Market");

            // Sending this should bring you to the registration screen so they can then buy this.
            RegistrationPanel regWindow = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (regWindow != null)
            {
                regWindow.Subtitle.Text = "to buy items from the market";
            }
            return;
        }

        else if(Globals.ConnectionMgr.PlayerDescription.NumSlots <= 0)
        {
            PopupManager.ShowMessageBox(
                "no more room",
                "There isn't enough room for the " + item.DisplayName + " in your vault. Purchase additional storage or delete an item first.",
                delegate { },
                PopupPriority.Normal,
                "ok");
            return;
        }

        else if(item.IsFree)
        {
            // A free item can be held only once at a time: any owned copy blocks another trial.
            if(Globals.ConnectionMgr.PlayerDescription.GetNumInventoryOfType(item.Key) > 0)
            {
                PopupManager.ShowMessageBox(
                    "you've already got one",
                    "You already have a " + item.DisplayName + " in your vault. Check back again next week for new items to try.",
                    delegate { },
                    PopupPriority.High,
                    "ok");
                return;
            }

            PopupManager.ShowTwoButtonMessageBox(
                "try " + item.DisplayName + "?",
                "Would you like to try the " + item.DisplayName + "? It is free to try until " + LibraryStoreEntry.GetDateString(item.Expires) + ".",
                delegate
                {
                    // Runs only when the player presses "try" in the confirmation popup.
                    Globals.ConnectionMgr.TryItem(item.Key,
                        delegate(bool success, string result)
                        {
                            if (success)
                            {
                                PopupManager.ShowMessageBox(
                                    item.DisplayName + " trial started!",
                                    "The " + item.DisplayName + " was added to your vault!",
                                    delegate
                                    {
                                        // Redraws the list after the success popup is dismissed,
                                        // so the rows reflect the new inventory.
                                        Setup();
                                    },
                                    PopupPriority.Normal,
                                    "ok");
                            }
                            else
                            {
                                // The failure text passed back to the TryItem callback is shown as
                                // it is.
                                PopupManager.ShowMessageBox(
                                    "error!",
                                    result,
                                    delegate { },
                                    PopupPriority.High,
                                    "ok");
                            }
                        }
                    );
                },
                PopupPriority.High,
                "try");
        }
        
        // Don't have enough money.  Show a popup redirecting to the add gems panel.
        else if (Globals.ConnectionMgr.PlayerDescription.NumGems < item.Price)
        {
            PopupManager.ShowTwoButtonMessageBox(
                "not enough crowns",
                "You do not have enough crowns to buy the " + item.DisplayName + ". Would you like to add crowns to your account?",
                delegate
                {
                    Globals.WindowMgr.HideSubWindow("Market");
                    Globals.WindowMgr.ShowSubWindow("AddGems");
                },
                PopupPriority.Normal,
                "add");
        }
        
        else
        {
            int price = item.Price;
            // While the current UTC time is before item.Expires, the upsell price is used. Here,
            // price only feeds the confirmation and success text, because BuyItem receives just
            // the key.
            if (DateTime.Compare(DateTime.UtcNow, item.Expires) < 0)
            {
                price = item.UpsellPrice;
            }

            string desc = "Are you sure you want to buy a " + item.DisplayName + " for " + price + " crowns?";
            if(item.MayContainInfiniteSubItem)
            {
                desc += "\n(Unlimited items come with a free vault slot!)";
            }
            
            PopupManager.ShowTwoButtonMessageBox(
                "buy " + item.DisplayName + "?",
                desc,
                delegate
                {
                    Globals.ConnectionMgr.BuyItem(item.Key, delegate(bool success, string result)
                    {
                        if(success)
                        {
                            // Items whose key starts with "wo_booster_" are unwrapped right after
                            // purchase. On this path the list is not redrawn, because the market
                            // is hidden to open the unwrap window.
                            if (item.Key.StartsWith("wo_booster_"))
                            {
                                Globals.ConnectionMgr.UnwrapBooster(item.Key, delegate(bool success2, string result2, string[] unwrappedItems)
                                {
                                    if (success2)
                                    {
                                        PopupManager.ShowMessageBox(
                                            item.DisplayName + " purchased!",
                                            "" + price + " crowns were removed from your treasury. Let's open that pack and see what you got!",
                                            delegate
                                                {
                                                    Globals.WindowMgr.HideSubWindow("Market");

                                                    UnwrapBoosterPanel window = Globals.WindowMgr.ShowSubWindow("UnwrapBooster") as UnwrapBoosterPanel;
                                                    Assert.Test(window != null, "window != null");

                                                    // SetupAwards receives the string array that
                                                    // UnwrapBooster passed to its callback.
                                                    window.SetupAwards(unwrappedItems);
                                                },
                                            PopupPriority.High,
                                            "open!");
                                    }
                                    else
                                    {
                                        PopupManager.ShowMessageBox(
                                            "error!",
                                            result2,
                                            delegate { },
                                            PopupPriority.High,
                                            "ok");
                                    }
                                }
                                );
                            }                            
                            else
                            {
                                // Dismissing this popup calls Setup to redraw the list.
                                PopupManager.ShowMessageBox(
                                    item.DisplayName + " purchased!",
                                    "" + price + " crowns were removed from your treasury and a " + item.DisplayName + " was added to your vault.",
                                    delegate { Setup(); },
                                    PopupPriority.Normal,
                                    "done");
                            }
                        }
                        else
                        {
                            PopupManager.ShowMessageBox("error!", result, delegate { }, PopupPriority.High, "ok");
                        }
                    });
                },
                PopupPriority.High,
                "buy");
        }
    }

}
