/*
 * Builds the vault's scrolling grid of inventory slots and rescans the rows after their contents
 * change. CreateEntries must run first: it creates sixteen rows from the prefab, lowers each row's
 * local z by one and records every InventorySlot found along with its row index.
 * PostAddChildrenToSlots rescans each row's children and re-clips the list; Vault subscribes it to
 * the panel's sync-complete notification.
 */
using System.Collections.Generic;
using UnityEngine;

public class VaultScrollList : MonoBehaviour
{
    public GameObject EntryPrefab;
    public UIScrollList ScrollList;
    public BTButton ScrollBack;
    public UISlider Slider;
    public EZScreenPlacement Footer;
    public List<InventorySlot> Slots { get; private set; }

    public void CreateEntries()
    {
        // Populate the visual slots. When doing so, add an InventorySlot reference to each row created
        Slots = new List<InventorySlot>();
        // Item positioning is switched off while the rows are created and switched back on after
        // the loop.
        ScrollList.positionItemsImmediately = false;

        for (int i = 0; i < 16; i++)
        {
            var row = ScrollList.CreateItem(EntryPrefab) as UIListItemContainer;
            // A prefab that does not produce a UIListItemContainer is skipped, and its row index
            // is left unused.
            if (row == null) continue;
            var pos = row.gameObject.transform.localPosition;
            pos.z -= 1;
            row.gameObject.transform.localPosition = pos;
            row.ScanChildren();
            // Inactive slots are included too. Slots are appended in row order, each tagged with
            // the loop index of its row.
            var slots = row.GetComponentsInChildren<InventorySlot>(true);
            Slots.AddRange(slots);
            foreach (var slot in slots)
            {
                slot.Row = i;
            }
        }

        ScrollList.positionItemsImmediately = true;
    }

    public void PostAddChildrenToSlots()
    {
        for (int row = 0; row < ScrollList.Count; row++)
        {
            var listObjRow = ScrollList.GetItem(row);
            var row1 = listObjRow as UIListItemContainer;
            if (row1 == null) continue;
            row1.ScanChildren();
        }
        // Clipping runs once, after every row has been rescanned.
        ScrollList.ClipItems();
    }
}
