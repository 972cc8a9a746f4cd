/*
 * Fills a scrolling news list from the connection manager's news feed once the feed reports ready.
 * Init and Update both try the load, and _isLoaded makes it run once. Load lays the entries out
 * top to bottom with a running Y position, adding a date heading whenever the date changes. It
 * also compares the first entry with the one saved in PlayerPrefs to set IsNewNews. Slider input
 * toggles the panel manager's dragging so that scrolling the slider doesn't also drag the panels.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using UnityEngine;

public class NewsPanel : PrincePanel
{
    [UsedImplicitly]
    public GameObject NewsHeadingPrototype;

    [UsedImplicitly]
    public GameObject NewsTextPrototype;

    [UsedImplicitly]
    public GameObject NewsBulletPrototype;

    [UsedImplicitly]
    public UIScrollList ScrollList;

    [UsedImplicitly]
    public UISlider Slider;

    /// <summary>
    /// True only when the first feed entry differs from the saved one in the load just done; the
    /// new text is saved at once, so the same headline won't set this again on a later load.
    /// </summary>
    public bool IsNewNews { get; private set; }

    private bool _isLoaded;

    public NewsPanel()
    {
        PanelType = PrincePanel.PrincePanelType.NEWS;
    }

    public override void Init(PrincePanelMgr manager, int index, bool isActive, PrinceDescription princeDesc, PlayerDescription playerDescription)
    {
        base.Init(manager, index, isActive, princeDesc, playerDescription);

        if (!_isLoaded && Globals.ConnectionMgr.NewsFeed.Ready)
        {
            this.Load(Globals.ConnectionMgr.NewsFeed.Entries);
        }

        Slider.AddInputDelegate(OnInput);
    }

    public override void DoAction()
    {
    }

    protected override void Update()
    {
        base.Update();

        if (!_isLoaded && Globals.ConnectionMgr.NewsFeed.Ready)
        {
            this.Load(Globals.ConnectionMgr.NewsFeed.Entries);
        }
    }

    /// <summary>
    /// A drag on the slider turns manager dragging off. Any later real event (not NO_CHANGE) turns
    /// it back on, which will usually be the release that ends the drag.
    /// </summary>
    private void OnInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            _mgr.DragEnabled = false;
        }
        else if (!_mgr.DragEnabled && ptr.evt != POINTER_INFO.INPUT_EVENT.NO_CHANGE)
        {
            _mgr.DragEnabled = true;
        }
    }

    private void Load(List<NewsFeedEntry> entries)
    {
        _isLoaded = true;

        // Running top edge for the next item. Each item is placed at posY, then posY moves by the
        // item's bottom-minus-top span plus a fixed -10 gap.
        float posY = 96f;
        string previousSavedEntry = PlayerPrefs.HasKey("LastMOTDEntry") ? PlayerPrefs.GetString("LastMOTDEntry") : string.Empty;

        bool firstEntry = true;
        int headingLoadedCount = 0;

        string prevDate = null;

        foreach (var entry in entries)
        {
            string fulltext = Uri.UnescapeDataString(entry.Text);
            var date = entry.CreationTime.ToLocalTime().ToLongDateString();
            // The trimmed text is used both for display and for the PlayerPrefs comparison, so
            // stray newlines or spaces don't cause a false "new" result.
            string bullet = fulltext.Trim(new[] { '\n', '\r', ' ' });

            // Entries are grouped by local long-date string. Grouping only works if the feed is
            // already ordered by date, because a date that comes back later gets a second heading.
            if (prevDate != date)
            {
                date = date.Trim(new[] { '\n', '\r', ' ' });

                // Each new date group starts 20 units below the previous content. Example: the
                // first heading lands at 96 - 20 = 76.
                posY += -20;

                // From the second date group on, an extra heading instance is placed before the
                // date. Its text is never set, so it shows whatever the prototype holds and acts
                // as a separator.
                if (headingLoadedCount > 0)
                {
                    GameObject go = Instantiate(NewsHeadingPrototype, new Vector3(-230f, posY, -2f), Quaternion.identity) as GameObject;

                    go.transform.parent = transform;
                    var theText = (SpriteText)go.GetComponentInChildren(typeof(SpriteText));
                    posY += theText.BottomRight.y - theText.TopLeft.y;
                    posY += -10f;
                    ScrollList.AddItem((IUIListObject)(go.GetComponent(typeof(UIListItemContainer))));
                }


                GameObject newDate = Instantiate(NewsHeadingPrototype, new Vector3(-230f, posY, -2f), Quaternion.identity) as GameObject;

                newDate.transform.parent = transform;
                var dateText = (SpriteText)newDate.GetComponentInChildren(typeof(SpriteText));
                dateText.Text = date;
                posY += dateText.BottomRight.y - dateText.TopLeft.y;
                posY += -10f;
                ScrollList.AddItem((IUIListObject)(newDate.GetComponent(typeof(UIListItemContainer))));

                prevDate = date;

                headingLoadedCount++;
            }

            GameObject go2 = Instantiate(NewsTextPrototype, new Vector3(-204.0f, posY, -2.0f), Quaternion.identity) as GameObject;

            go2.transform.parent = transform;
            var bulletText = (SpriteText)go2.GetComponentInChildren(typeof(SpriteText));
            bulletText.Text = bullet;
            posY += bulletText.BottomRight.y - bulletText.TopLeft.y;
            posY += -10f;
            ScrollList.AddItem((IUIListObject)(go2.GetComponent(typeof(UIListItemContainer))));

            // Only the first entry in the feed order is checked against the saved value and
            // stored.
            if (firstEntry)
            {
                firstEntry = false;
                if (bullet != previousSavedEntry)
                {
                    IsNewNews = true;
                    PlayerPrefs.SetString("LastMOTDEntry", bullet);
                }
            }
        }
    }
}
