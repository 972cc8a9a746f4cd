/*
 * Lays out a prince's inventory as book objects placed on a set of background slot sprites. Awake
 * sorts those slots into reading order. SyncToPrince then destroys and rebuilds every book. Basic
 * plans go into the first slots as disabled books. In-game resources and then pending additions
 * fill from NumBasicInventorySlots onward, and pending deletes get an overlay marker. The class
 * also supplies the hover text for buying a slot and forwards purchase clicks to InventoryMgr.
 */
#region

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

#endregion

public class PrinceInventoryPanel : MonoBehaviour, GameTextParser
{
    [UsedImplicitly]
    public PrinceDescription Prince { get; set; }

    [UsedImplicitly]
    public InventoryMgr InventoryMgr;

    [UsedImplicitly]
    public GameObject BookPrototype;

    [UsedImplicitly]
    public GameObject DeletePrototype;

    [UsedImplicitly]
    public GameObject BuySlotButtonPrototype;

    private GameObject[] _books;
    private GameObject _inventorySlotPurchaseButton;

    [UsedImplicitly]
    public List<PackedSprite> GameObjectBacks;

    /// <summary>
    /// Tag passed to every LibraryBook this panel creates, so the book and InventoryMgr know which
    /// inventory it belongs to.
    /// </summary>
    public string GetInventoryType()
    {
        return "PrinceInventory";
    }
    [UsedImplicitly]
    private void Awake()
    {
        FindVisualSlots();
    }

    [UsedImplicitly]
    private void OnInventoryPurchasedButtonClicked()
    {
        InventoryMgr.OnInventoryPurchasedButtonClicked();
    }

    /// <summary>
    /// Only the "InventorySlotPurchase" key is rewritten, and caption is always null. With cost 90
    /// and discount 10, the result reads "...for 90 Crowns (10% off)". With discount 0, the
    /// percentage part is left out.
    /// </summary>
    public string ParseText(string orig, string key, Game game, out string caption)
    {
        caption = null;
        if (key != "InventorySlotPurchase")
        {
            return orig;
        }

        if (Globals.ConnectionMgr.PlayerDescription.NextPrinceInventorySlotDiscount > 0)
        {
            return string.Format("Click to purchase another inventory slot for {0} Crowns ({1}% off)",
                                 Globals.ConnectionMgr.PlayerDescription.NextPrinceInventorySlotCost,
                                 Globals.ConnectionMgr.PlayerDescription.NextPrinceInventorySlotDiscount);
        }

        return string.Format("Click to purchase another inventory slot for {0} Crowns",
                             Globals.ConnectionMgr.PlayerDescription.NextPrinceInventorySlotCost);
    }

    public void SyncToPrince(Config config, List<string> resourcesInGame, List<string> pendingDeletes,
                             List<InventoryItem> pendingAdds, List<string> basicPlans)
    {
        if (_inventorySlotPurchaseButton != null)
        {
            Destroy(_inventorySlotPurchaseButton);
            _inventorySlotPurchaseButton = null;
        }

        // Backs past the configured slot total (basic plus configurable) are hidden. Every back
        // has its animation stopped first.
        for (int i = 0; i < GameObjectBacks.Count; i++)
        {
            GameObjectBacks[i].StopAnim();
            if (i >= config.NumBasicInventorySlots + config.NumConfigurableInventorySlots)
            {
                GameObjectBacks[i].gameObject.SetActive(false);
            }
        }

        if (_books != null)
        {
            foreach (GameObject book in _books)
            {
                Destroy(book);
            }

            _books = null;
        }
        // The array has room for basic slots plus every resource and pending add. Basic plans are
        // indexed from 0, while resources start at NumBasicInventorySlots. With 3 basic slots, 2
        // plans, 1 resource and 1 pending add, the length is 5, books sit at 0, 1, 3 and 4, and
        // entry 2 stays null.
        int numSlots = config.NumBasicInventorySlots + resourcesInGame.Count + pendingAdds.Count;
        _books = new GameObject[numSlots];

        int snum = 0;
        foreach (string s in basicPlans)
        {
            // Filling stops as soon as the sorted backs run out, so extra items are not shown.
            if (snum >= GameObjectBacks.Count)
            {
                return;
            }

            GameObject go = Instantiate(BookPrototype) as GameObject;
            Assert.Test(go != null);
            go.transform.parent = GameObjectBacks[snum].transform;
            go.transform.localPosition = new Vector3(0, 0, -1.0f);
            LibraryBook lb = go.GetComponent<LibraryBook>();
            lb.InitItem(s, null, GetInventoryType(), InventoryMgr, LibraryBook.State.Disabled, LibraryBook.MouseoverMode.Normal, true, false);
            _books[snum] = go;
            snum++;
        }
        // Resources always start right after the basic block, whatever number of basic plans was
        // placed.
        snum = config.NumBasicInventorySlots;

        List<string> allResources = new List<string>(resourcesInGame);
        foreach (InventoryItem pendingAdd in pendingAdds)
        {
            allResources.Add(pendingAdd.Key);
        }

        foreach (string t in allResources)
        {
            string s = t;
            if (snum >= GameObjectBacks.Count)
            {
                // out of slots to fill
                return;
            }
            GameObject go = Instantiate(BookPrototype) as GameObject;
            Assert.Test(go != null);
            go.transform.parent = GameObjectBacks[snum].transform;
            go.transform.localPosition = new Vector3(0, 0, -1.0f);
            // The delete overlay is parented to the book at offset (16, 16) and one unit nearer in
            // z, so it moves and is destroyed with the book.
            if (pendingDeletes.Contains(s))
            {
                GameObject deleteNotifier = Instantiate(DeletePrototype) as GameObject;
                if (deleteNotifier != null)
                {
                    deleteNotifier.transform.parent = go.transform;
                    deleteNotifier.transform.localPosition = new Vector3(16, 16, -1.0f);
                }
            }
            LibraryBook lb = go.GetComponent<LibraryBook>();
            InventoryItem pending_item = pendingAdds.Find((InventoryItem i) => i.Key == s);
            // Items found among the pending adds pass their PayVaultID. Items already in game pass
            // "0". Find matches the first pending add with the same key.
            lb.InitItem(s, pending_item == null ? "0" : pending_item.PayVaultID, GetInventoryType(), InventoryMgr, LibraryBook.State.Normal, LibraryBook.MouseoverMode.Normal, true, false);
            _books[snum] = go;
            snum++;
        }
    }

    private void FindVisualSlots()
    {
        // The sort puts higher y first, then lower x within a row, giving top-to-bottom,
        // left-to-right order. For example, (0,10) sorts before (5,10), which sorts before (0,0).
        // Slot indexes in SyncToPrince rely on this order.
        GameObjectBacks.Sort((PackedSprite o, PackedSprite o1) =>
        {
            if (o.transform.position.y > o1.transform.position.y)
            {
                return -1;
            }
            if (o.transform.position.y < o1.transform.position.y)
            {
                return 1;
            }
            if (o.transform.position.x < o1.transform.position.x)
            {
                return -1;
            }
            if (o.transform.position.x > o1.transform.position.x)
            {
                return 1;
            }
            return 0;
        });
    }
}
