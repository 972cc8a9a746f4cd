/*
 * Market tab content that rebuilds its scroll list with one entry per market item in the library
 * config and keeps the scroll position across rebuilds.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Object=UnityEngine.Object;

public class LibraryMarketPanel : MonoBehaviour, LibraryStorePanel
{
    public UIScrollList ScrollList;
    public GameObject EntryPrototype;

    public void Setup()
    {
        if (ScrollList == null || EntryPrototype == null || (Globals.ConnectionMgr.LibraryConfig == null))
        {
            return;
        }

        float oldPos = 0;

        if (ScrollList.Count > 0)
            oldPos = ScrollList.ScrollPosition;

        ScrollList.ClearList(true);

        MarketItemMgr mgr = Globals.ConnectionMgr.LibraryConfig.MarketItemMgr;
        foreach (MarketItem item in mgr.MarketItems)
        {
            IUIListObject obj = ScrollList.CreateItem(EntryPrototype);
            obj.RenderCamera = ScrollList.renderCamera;
        }

        // Scrolling to the end first forces the layout and scrollbars to update, so the saved
        // position applies to the new list; if the list was empty before, it returns to 0.
        ScrollList.ScrollListTo(1.0f); // do UpdateLayout and UpdateScrollbars
        ScrollList.ScrollListTo(oldPos);
    }

    public void OnClick(MarketItem item)
    {
    }
}
