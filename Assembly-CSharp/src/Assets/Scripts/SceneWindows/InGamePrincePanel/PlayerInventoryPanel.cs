/*
 * Builds the player's vault view. Each sync tears down the previous books and purchase button and
 * hides every slot. It then places sorted vault items and popped golden goods into the slots, in
 * order, as books. SetVisualSlots must be called before SyncToPlayer, because both methods index
 * _slots. The first sync fetches the market stock behind a waiting indicator, so the "buy vault
 * slot" button can be placed right after the used or owned slots. Later syncs lay out at once and
 * refresh the stock in the background. Subscribers are notified after each layout.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using LanleVo.Simulation;

using UnityEngine;
using Object = UnityEngine.Object;

public delegate void OnSyncToPlayerCompleteDelegate();

public class PlayerInventoryPanel : MonoBehaviour
{
    /// <summary>
    /// Chooses which kind of book is drawn disabled: golden goods, infinite-use items, or none.
    /// </summary>
    public enum BookDisableType
    {
        None,
        GoldenGoods,
        InfiniteUseItems
    }

    public InventoryMgr InventoryMgr;

    public GameObject BookPrototype;

    public GameObject BuySlotButtonPrototype;

    public GameObject CratePrototype;

    public GameObject DeletePrototype;

    /// <summary>
    /// Slot objects in the order set by their own comparison in SetVisualSlots. Index i is the i-th
    /// visual slot.
    /// </summary>
    private InventorySlot[] _slots;

    /// <summary>
    /// Sized to the item and good total of the last layout. Entries past the slot count stay null,
    /// so readers skip nulls.
    /// </summary>
    private GameObject[] _books;

    private GameObject _vaultSlotPurchaseButton;

    /// <summary>
    /// The market entry with key "market_vault_slot", cached from the last stock response. It stays
    /// null if the stock has no such key, and then no buy button is shown.
    /// </summary>
    private MarketItem _vaultSlotPurchaseItem;

    /// <summary>
    /// Raised at the end of each UpdateSlots. Subscribers are added through
    /// SubscribeToOnSyncToPlayerComplete and are never removed.
    /// </summary>
    private event OnSyncToPlayerCompleteDelegate _onSyncToPlayerComplete;

    public string GetInventoryType()
    {
        return "PlayerInventory";
    }

    public void SubscribeToOnSyncToPlayerComplete(OnSyncToPlayerCompleteDelegate callback)
    {
        if (callback != null)
        {
            _onSyncToPlayerComplete += callback;
        }
    }

    public void SyncToPlayer(PlayerDescription playerDescription, WODescMgr woDescMgr, PlayerGoldenGoodsRewardTable goldenGoodsTable, List<InventoryItem> pendingAdds, List<InventoryItem> pendingItemSells, List<string> pendingGoldenGoodSells, List<InventoryItem> vaultInventory, BookDisableType disableType, LibraryBook.MouseoverMode mouseoverMode)
    {
        if (_books != null)
        {
            foreach (GameObject book in _books)
            {
                if (book == null)
                {
                    continue;
                }

                // Books are detached before Destroy because Destroy takes effect at the end of the
                // frame, and layout code that runs later in the same frame would otherwise still
                // find them as children.
                book.transform.parent = null;
                Destroy(book);
            }
            _books = null;
        }

        if (_vaultSlotPurchaseButton != null)
        {
            _vaultSlotPurchaseButton.transform.parent = null;
            Destroy(_vaultSlotPurchaseButton);

            _vaultSlotPurchaseButton = null;
        }

        foreach (InventorySlot slot in _slots)
        {
            slot.gameObject.SetActive(false);
        }

        // A null player leaves every slot hidden and places nothing.
        if (playerDescription == null)
        {
            return;
        }

        // Now we need to figure out the shop item for growing the vault so we can put a button in the slot after the vault storage.
        // if the market stock isn't cached, load it before updating the slots.
        if (_vaultSlotPurchaseItem == null)
        {
            Globals.ConnectionMgr.ShowWaiting();
            Globals.ConnectionMgr.GetMarketStock(
             (refreshTime, stock) =>
             {
                 Globals.ConnectionMgr.HideWaiting();

                 _vaultSlotPurchaseItem = stock.Find(item => item.Key == "market_vault_slot");
                 UpdateSlots(playerDescription, woDescMgr, goldenGoodsTable, pendingAdds, pendingItemSells, pendingGoldenGoodSells, vaultInventory, disableType, mouseoverMode);
             });
        }
        // otherwise, update immediately, then request current stock in background.
        else
        {
            UpdateSlots(playerDescription, woDescMgr, goldenGoodsTable, pendingAdds, pendingItemSells, pendingGoldenGoodSells, vaultInventory, disableType, mouseoverMode);
            Globals.ConnectionMgr.GetMarketStock(
             (refreshTime, stock) =>
             {
                 _vaultSlotPurchaseItem = stock.Find(item => item.Key == "market_vault_slot");
             });
        }
    }

    private void UpdateSlots(PlayerDescription playerDescription, WODescMgr woDescMgr, PlayerGoldenGoodsRewardTable goldenGoodsTable, List<InventoryItem> pendingAdds, List<InventoryItem> pendingItemSells, List<string> pendingGoldenGoodSells, List<InventoryItem> vaultInventory, BookDisableType disableType, LibraryBook.MouseoverMode mouseoverMode)
    {
        // Used when no game is running, so the deprecation check below still has a rules version
        // to test against.
        RulesVersion gameInstanceVersion = RulesVersion.SharedAltarsAndJunk;
        if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
        {
            gameInstanceVersion = Globals.GameInstance.Game.GameDescription.Version;
        }

        // Calculate total items
        int numGoodsPopped = goldenGoodsTable.CalculateNumberPopped();
        List<InventoryItem> allInventoryItems = new List<InventoryItem>();

        // Skip unknown and deprecated items:
        foreach (InventoryItem item in vaultInventory)
        {
            // Items with no description, or that are deprecated for the current rules version, are
            // left out of the count and the layout.
            var woDesc = woDescMgr.GetWODesc(item.Key, -1);
            if (woDesc == null)
            {
                continue;
            }

            if (woDesc.IsDeprecated(gameInstanceVersion))
            {
                continue;
            }

            allInventoryItems.Add(item);
        }

        int totalItems = allInventoryItems.Count + numGoodsPopped;

        // Reset the views of all of our storage slots before we populate them.

        // Figure out what slot should get the 'purchase vault extension' button, if any.
        int vaultSlotPurchaseButtonSlotIdx = -1;
        // Example: with 12 slots, 8 owned vault slots and 5 items plus goods, numSlots is 8, the
        // button goes at index 8, and 9 slots are shown. If items or owned slots reach 12, the
        // count is capped and no button appears.
        int numSlots = Math.Max(playerDescription.AvailableVaultSlots, totalItems);
        if (numSlots >= _slots.Length)
        {
            numSlots = _slots.Length;
        }
        else if (_vaultSlotPurchaseItem != null)
        {
            // Put the vault purchase button in the next available slot.
            vaultSlotPurchaseButtonSlotIdx = numSlots;
            numSlots++;
        }

        // Reset all slots
        int slotIdx = 0;
        foreach (InventorySlot slot in _slots)
        {
            bool isVisible = slotIdx < numSlots;
            slot.gameObject.SetActive(isVisible);

            // The flag is true for every slot past the last item or good, except the button's
            // slot.
            bool hideEmptySlotSprite = slotIdx >= totalItems && slotIdx != vaultSlotPurchaseButtonSlotIdx;
            slot.ShowEmptySlotSprite(hideEmptySlotSprite);

            slotIdx++;
        }

        // Sort inventory items
        string[] sortTypes = new[] { "wotype_totem", "wotype_spiritkey", "wotype_bossmap" };
        allInventoryItems.Sort(delegate (InventoryItem itemA, InventoryItem itemB)
        {
            WODesc woDescA = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(itemA.Key);
            WODesc woDescB = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(itemB.Key);

            Assert.Test(woDescA != null, itemA.Key + " desc not found");
            Assert.Test(woDescB != null, itemB.Key + " desc not found");

            // FindIndex gives -1 for any type not in sortTypes, so those items sort before totems,
            // then spirit keys, then boss maps. Ties are ordered by tier, then by key.
            int typeIndexA = Array.FindIndex(sortTypes, s => s == woDescA.Type);
            int typeIndexB = Array.FindIndex(sortTypes, s => s == woDescB.Type);
            if (typeIndexA != typeIndexB)
            {
                return (typeIndexA < typeIndexB ? -1 : 1);
            }

            if (woDescA.Tier != woDescB.Tier)
            {
                return (woDescA.Tier < woDescB.Tier ? -1 : 1);
            }

            // fallback sorting mechanism - name sorted
            return string.Compare(itemA.Key, itemB.Key);
        });

        // Prepare the array of books
        _books = new GameObject[totalItems];

        // Iterate over the combined list and put the object into storage and make it move there.
        int currSlotIdx = 0;
        foreach (InventoryItem item in allInventoryItems)
        {
            // Extra items past the last slot are not drawn. Their _books entries stay null.
            if (currSlotIdx >= _slots.Length)
            {
                break;
            }

            _books[currSlotIdx] = Instantiate(BookPrototype, _slots[currSlotIdx].transform.position, Quaternion.identity) as GameObject;
            Assert.Test(_books[currSlotIdx] != null);
            var pos = _books[currSlotIdx].transform.position;
            _books[currSlotIdx].transform.position = pos;
            _books[currSlotIdx].transform.parent = _slots[currSlotIdx].gameObject.transform;

            LibraryBook.State state = LibraryBook.State.Normal;

            // Checks run in a fixed order. The InfiniteUseItems rule wins, then a pending add
            // disables the book, then a pending sell marks it selected. An item matching more than
            // one rule takes the first state only.
            if (disableType == BookDisableType.InfiniteUseItems && item.IsInfinite)
            {
                state = LibraryBook.State.Disabled;
            }

            // Hack - If we just took this out, it will be disabled.
            else if (pendingAdds.Contains(item))
            {
                state = LibraryBook.State.Disabled;
            }

            //and if pending delete, set to accept
            else if (pendingItemSells.Contains(item))
            {
                state = LibraryBook.State.Selected;
            }

            LibraryBook book = _books[currSlotIdx].GetComponent<LibraryBook>();
            // The last argument is true for books placed at or past the player's owned vault slot
            // count.
            book.InitItem(item.Key, item.PayVaultID, GetInventoryType(), this.InventoryMgr, state, mouseoverMode, true, currSlotIdx >= playerDescription.AvailableVaultSlots);

            var buttonWithCount = _books[currSlotIdx].GetComponent<UIStateToggleBtn>();
            if (buttonWithCount != null)
            {
                // Only prototypes with a toggle button show a count: -1 for infinite items, 1
                // otherwise.
                book.DisplayNumber(item.IsInfinite ? -1 : 1);
            }

            currSlotIdx++;
        }

        // Iterate over the combined list and put the object into storage and make it move there.
        foreach (PlayerGoldenGoodReward item in goldenGoodsTable.GoldenGoodRewards.Values)
        {
            if (currSlotIdx >= _slots.Length)
            {
                break;
            }

            // Unpopped goods take no slot, so goods pack right after the vault items.
            if (!item.HasBeenPopped)
            {
                continue;
            }

            _books[currSlotIdx] = Instantiate(BookPrototype, _slots[currSlotIdx].transform.position, Quaternion.identity) as GameObject;
            Assert.Test(_books[currSlotIdx] != null);
            var pos = _books[currSlotIdx].transform.position;
            _books[currSlotIdx].transform.position = pos;
            _books[currSlotIdx].transform.parent = _slots[currSlotIdx].gameObject.transform;

            LibraryBook.State state = LibraryBook.State.Normal;

            // GoldenGoods disabling takes priority over a pending sell selection.
            if (disableType == BookDisableType.GoldenGoods)
            {
                state = LibraryBook.State.Disabled;
            }

            else if (pendingGoldenGoodSells.Contains(item.DbKey))
            {
                state = LibraryBook.State.Selected;
            }

            LibraryBook book = _books[currSlotIdx].GetComponent<LibraryBook>();
            book.InitGood(item.Good, item.DbKey, this.InventoryMgr, state, mouseoverMode, true, currSlotIdx >= playerDescription.AvailableVaultSlots);

            currSlotIdx++;
        }

        if (vaultSlotPurchaseButtonSlotIdx >= 0)
        {
            Assert.Test(_vaultSlotPurchaseItem != null);

            // numSlots - 1 equals the button slot index here, because numSlots was raised by one
            // right after that index was chosen.
            _vaultSlotPurchaseButton = Instantiate(BuySlotButtonPrototype, _slots[numSlots - 1].transform.position, Quaternion.identity) as GameObject;
            if (_vaultSlotPurchaseButton != null)
            {
                var pos = _vaultSlotPurchaseButton.transform.position;
                _vaultSlotPurchaseButton.transform.position = pos;
                _vaultSlotPurchaseButton.transform.parent = _slots[vaultSlotPurchaseButtonSlotIdx].gameObject.transform;

                var button = _vaultSlotPurchaseButton.GetComponent<UIButton>();
                button.scriptWithMethodToInvoke = this;
                // The click handler is found by this method name string, so renaming
                // OnVaultPurchasedButtonClicked stops the button from working.
                button.methodToInvoke = "OnVaultPurchasedButtonClicked";
            }
        }

        if (_onSyncToPlayerComplete != null)
        {
            _onSyncToPlayerComplete();
        }
    }

    [UsedImplicitly]
    private void OnVaultPurchasedButtonClicked()
    {
        if (_vaultSlotPurchaseItem == null)
        {
            return;
        }

        // Guests can't buy. The market window is closed and registration is shown with a subtitle
        // explaining why.
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            Globals.WindowMgr.HideSubWindow("Market");

            RegistrationPanel registrationPanel = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (registrationPanel != null)
            {
                registrationPanel.Subtitle.Text = "to buy extra vault space";
            }

            return;
        }

        MarketItem item = _vaultSlotPurchaseItem;
        // Affordability is checked against Price, while the confirmation below quotes UpsellPrice
        // whenever the current UTC time is before Expires.
        if (Globals.ConnectionMgr.PlayerDescription.NumGems < item.Price)
        {
            PopupManager.ShowTwoButtonMessageBox("not enough crowns", "You do not have enough crowns to buy extra vault space. Would you like to add crowns to your account?", () =>
            {
                Globals.WindowMgr.ShowSubWindow("AddGems");
            }, PopupPriority.Normal, "add");
            return;
        }

        int price = item.Price;
        if (DateTime.Compare(DateTime.UtcNow, item.Expires) < 0)
        {
            price = item.UpsellPrice;
        }

        PopupManager.ShowTwoButtonMessageBox("buy " + item.DisplayName + "?", "Are you sure you want to buy extra vault space for " + price + " crowns?", () =>
        {
            Globals.ConnectionMgr.BuyItem(item.Key, (bool success, string result) =>
            {
                if (success)
                {
                    // Reports the price captured when the confirmation was built, not a value
                    // returned by the purchase call.
                    PopupManager.ShowMessageBox(item.DisplayName + " purchased!", string.Empty + price + " crowns were removed from your treasury.", () =>
                    {
                    }, PopupPriority.Normal, "done");
                }
                else
                {
                    PopupManager.ShowMessageBox("error!", result, () =>
                    {
                    }, PopupPriority.High, "ok");
                }
            });
        }, PopupPriority.High, "buy");
    }

    /// <summary>
    /// Copies the list and sorts it with InventorySlot's own comparison. That order is the fill
    /// order for books.
    /// </summary>
    public void SetVisualSlots(List<InventorySlot> slots)
    {
        _slots = slots.ToArray();
        Array.Sort(_slots);
    }

    public void Update()
    {
        // Pressing Space calls the click handler on every book currently laid out.
        if (Input.GetKeyDown(KeyCode.Space) && _books != null)
        {
            foreach (GameObject go in _books)
            {
                if (go == null)
                {
                    continue;
                }

                LibraryBook book = go.GetComponent<LibraryBook>();
                if (book != null)
                {
                    book.OnBookClicked();
                }
            }
        }
    }
}
