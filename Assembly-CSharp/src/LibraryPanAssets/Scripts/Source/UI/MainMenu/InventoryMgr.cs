/*
 * Base window for inventory screens. Its item, good and purchase click handlers are empty virtual
 * methods, so a subclass overrides the events it handles; LibraryBook calls the first two.
 */
using UnityEngine;
using Object=UnityEngine.Object;
using System;
using LanleVo.Simulation;

public class InventoryMgr : WindowWithOverlay
{
    public virtual void OnItemClicked(string key, string vaultId, string inventoryType)
    {
    }
    public virtual void OnGoodClicked(string key, string dbKey)
    {
    }
    public virtual void OnInventoryPurchasedButtonClicked()
    {
    }
}
