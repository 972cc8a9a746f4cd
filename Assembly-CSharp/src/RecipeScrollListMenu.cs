/*
 * Builds and maintains a scrollable list of crafted-good recipe entries, sorted by Compare and
 * filtered by display name. Callers only mark the menu dirty through UpdateUi, and the work
 * happens in the next Update. On the first dirty Update it gathers recipes with
 * CreateListOfRecipesToDisplay and starts a coroutine that creates one entry per frame; later
 * dirty Updates re-sort the existing entries and add back only those that match the filter. Two
 * dictionaries keyed by Key + SubKey hold each entry object and its GoodDesc and must change
 * together. While _scrollListConstructionData is non-null, construction is unfinished, and
 * OnEnable uses this to restart it.
 */
using System.Collections;
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

public class RecipeScrollListMenu : MonoBehaviour, IComparer<string>, IComparer<GoodDesc>, ICourtMenu, IFilterable
{
    public UIScrollList ScrollList;
    public GameObject EntryPrefab;
    public GameObject IngredientPrefab;
    public BTButton ScrollBack;
    public UISlider Slider;
    public BTButton BackButton;
    public BTButton ForwardButton;
    public BTButton ListButton;
    public SpriteText BackButtonText;
    public SpriteText ForwardButtonText;
    public SpriteText ListButtonText;

    protected GoodsPrefabContainer _goodsPrefabContainer;
    /// <summary>
    /// Set by UpdateUi and cleared by Update, so several changes within one frame cause a single
    /// rebuild.
    /// </summary>
    protected bool _dirty = false;

    /// <summary>
    /// Entry objects keyed by goodDesc.Key + goodDesc.SubKey. This is null until the first dirty
    /// Update, and DestroyAllEntries sets it back to null so the next Update rebuilds everything.
    /// </summary>
    private Dictionary<string, IUIListObject> _scrollListEntries;
    /// <summary>
    /// Uses the same keys as _scrollListEntries; RefreshScrollList indexes both for every key, so
    /// entries must be added to and removed from both together.
    /// </summary>
    private Dictionary<string, GoodDesc> _keyToGoodDescMap;
    private string _filterString;
    /// <summary>
    /// Recipes still waiting to become entries; non-null means the construction coroutine has work
    /// left.
    /// </summary>
    private List<GoodDesc> _scrollListConstructionData;

    #region Public virtual methods (required by RecipeScrollListMenu and any custom child classes)
    public virtual void Awake()
    {
        _filterString = string.Empty;
    }

    public string FilterString
    {
        get { return _filterString; }
        set
        {
            // Only a real change marks the list dirty; the filter itself is applied in
            // RefreshScrollList.
            if (value != _filterString)
            {
                _filterString = value;
                UpdateUi();
            }
        }
    }

    public virtual void SetMode(Court.Mode mode)
    {
        // do nothing
    }

    public virtual void Show(Court.CourtState state)
    {
        ScrollList.gameObject.SetActive(true);
        ScrollBack.gameObject.SetActive(true);
        BackButton.gameObject.SetActive(true);
        ForwardButton.gameObject.SetActive(true);
        ListButton.GameObject.SetActive(true);
        // The navigation buttons are shown but left disabled.
        CourtUtil.SetButtonEnabledState(BackButton, BackButtonText, false);
        CourtUtil.SetButtonEnabledState(ForwardButton, ForwardButtonText, false);
        CourtUtil.SetButtonEnabledState(ListButton, ListButtonText, false);
    }

    public virtual void Hide()
    {
        ScrollList.gameObject.SetActive(false);
        ScrollBack.gameObject.SetActive(false);
        BackButton.gameObject.SetActive(false);
        ForwardButton.gameObject.SetActive(false);
        ListButton.GameObject.SetActive(false);
    }

    /// <summary>
    /// Lets the keys be sorted by their GoodDesc; both keys must already be in _keyToGoodDescMap,
    /// or the indexer throws.
    /// </summary>
    public int Compare(string aKey, string bKey)
    {
        var a = _keyToGoodDescMap[aKey];
        var b = _keyToGoodDescMap[bKey];
        return Compare(a, b);
    }

    public int Compare(GoodDesc a, GoodDesc b)
    {
        var playerMgr = Globals.ConnectionMgr.PlayerDescription;

        // ReSharper disable PossibleNullReferenceException
        var princeDesc = playerMgr.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
        // ReSharper restore PossibleNullReferenceException
        if (princeDesc == null)
        {
            // With no prince description, the order is by package default value, then level, then
            // display name, all ascending.
            var as1 = a.GetPackage().DefaultValue;
            var bs1 = b.GetPackage().DefaultValue;
            if (as1 != bs1)
            {
                return as1 < bs1 ? -1 : 1;
            }

            if (a.Level != b.Level)
            {
                return a.Level < b.Level ? -1 : 1;
            }

            return string.Compare(a.DisplayName, b.DisplayName);
        }

        var game = Globals.GameInstance.Game;
        var config = game.Config;

        // With a prince, the good displayed by a DetailedCrafterMenu always comes first. Goods
        // past their level gate come before gated ones, gated goods are ordered by ascending
        // LevelGate, and the rest are ordered by current value, name and level.
        string alwaysPutFirst = null;
        if (this is DetailedCrafterMenu)
        {
            alwaysPutFirst = (this as DetailedCrafterMenu).DisplayedGoodKey;
        }

        if (alwaysPutFirst != null)
        {
            var aIsActive = a.Key.Equals(alwaysPutFirst);
            var bIsActive = b.Key.Equals(alwaysPutFirst);
            if (aIsActive != bIsActive)
            {
                return aIsActive ? -1 : 1;
            }
        }

        var aPackage = a.GetPackage();
        var bPackage = b.GetPackage();

        var aIsLevelGated = !aPackage.IsLevelGatePassed(princeDesc, config, game);
        var bIsLevelGated = !bPackage.IsLevelGatePassed(princeDesc, config, game);
        if (aIsLevelGated != bIsLevelGated)
        {
            // For example, if a is gated and b is not, this returns 1, so b sorts before a.
            return aIsLevelGated ? 1 : -1;
        }

        // Checking only a is enough here, because reaching this line means both goods share the
        // same gated state.
        if (aIsLevelGated && aPackage.LevelGate != bPackage.LevelGate)
        {
            return aPackage.LevelGate < bPackage.LevelGate ? -1 : 1;
        }

        var as_ = a.GetCurrValue(princeDesc);
        var bs_ = b.GetCurrValue(princeDesc);
        if (as_ != bs_)
        {
            return as_ < bs_ ? -1 : 1;
        }

        var i = string.Compare(a.DisplayName, b.DisplayName);
        if (i != 0)
        {
            return i;
        }

        // When names are equal, the lower level goes first.
        return a.Level < b.Level ? -1 : 1;
    }

    public virtual void HookIntoWindowLayout(CourtWindowLayout layout)
    {
        if (layout == null)
        {
            return;
        }
        layout.HookUpMenu(ScrollBack, ScrollList, ScrollList.slider, null);
        // Registers this menu as the filter target, so the layout can set FilterString.
        layout.SetFilterable(this);
    }

    public virtual void UpdateUi()
    {
        // Deferred: nothing is rebuilt until the next Update, which only runs while the object is
        // active.
        _dirty = true;
    }
    #endregion

    #region Private methods
    private bool IsScrollListCreationInProgress()
    {
        return _scrollListConstructionData != null;
    }

    public void OnEnable()
    {
        // Unity stops coroutines when the object is deactivated, so half-finished construction
        // restarts here. It continues with the remaining items because each item is removed from
        // the list as it is processed.
        if (IsScrollListCreationInProgress())
        {
            StartCoroutine(CreateScrollListEntriesCoroutine());
        }
    }
    #endregion

    #region Private member functions
    public void Update() // Only called when part of an active game object
    {
        // Nothing happens until a game is loaded, and the dirty flag stays set until then.
        if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
        {
            if (Slider != null && ScrollList != null && Slider.Started)
            {
                var isHidden = Slider.IsHidden();
                // The slider should be hidden exactly when the whole list fits, that is, when
                // there is no unviewable area.
                var isViewable = ScrollList.UnviewableArea <= 0f;
                if (isHidden != isViewable)
                {
                    Slider.Hide(isViewable);
                }
            }

            if (!_dirty)
            {
                return;
            }
            _dirty = false;

            // The container is looked up by tag lazily, and the lookup is retried on each dirty
            // update until it is found.
            if (_goodsPrefabContainer == null)
            {
                var goGoodsPrefabContainer = GameObject.FindGameObjectWithTag("GoodsPrefabContainer");
                if (goGoodsPrefabContainer != null)
                {
                    _goodsPrefabContainer = goGoodsPrefabContainer.GetComponent<GoodsPrefabContainer>();
                }
            }

            // The first dirty Update builds the entries; later ones only re-sort and re-filter the
            // entries that already exist.
            var listShouldBeCreated = _scrollListEntries == null;
            if (listShouldBeCreated)
            {
                _scrollListConstructionData = CreateListOfRecipesToDisplay();
                _scrollListEntries = new Dictionary<string, IUIListObject>();
                _keyToGoodDescMap = new Dictionary<string, GoodDesc>();

                StartCoroutine(CreateScrollListEntriesCoroutine());
            }
            else
            {
                RefreshScrollList();
            }
        }
    }

    private void RefreshScrollList()
    {
        // Item positioning is turned off while the list is refilled and turned back on at the end.
        ScrollList.positionItemsImmediately = false;

        // Passing false keeps the entry objects, which are re-added below in sorted order.
        ScrollList.ClearList(false);

        // The keys are sorted through Compare(string), which looks up each key's GoodDesc.
        var sorted = _keyToGoodDescMap.Keys.Sorted(Compare);
        foreach (var key in sorted)
        {
            var goodDesc = _keyToGoodDescMap[key];
            var entry = _scrollListEntries[key];
            
            // An empty filter includes everything; otherwise the match is a case-insensitive
            // substring, so "sw" matches "Broadsword".
            var shouldIncludeInScrollList = string.IsNullOrEmpty(FilterString) || goodDesc.DisplayName.IndexOf(FilterString, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
            if (shouldIncludeInScrollList)
            {
                ScrollList.AddItem(entry);
            }
            else
            {
                // Filtered-out entries are reparented under this menu, so they stay alive outside
                // the list and can be added back when the filter changes.
                entry.gameObject.transform.parent = transform;
            }
        }

        ScrollList.positionItemsImmediately = true;
    }

    private IEnumerator CreateScrollListEntriesCoroutine()
    {
        // Waits one frame before building.
        yield return null;

        // The list is sorted once up front, so entries are created in display order.
        _scrollListConstructionData.Sort(this);

        // The null check lets DestroyAllEntries end the loop by clearing the list mid-run.
        while (_scrollListConstructionData != null && _scrollListConstructionData.Count > 0)
        {
            var goodDesc = _scrollListConstructionData[0];
            // Removing the item before it is processed lets a restart from OnEnable continue with
            // the rest.
            _scrollListConstructionData.RemoveAt(0);

            var goodPackage = goodDesc.GetPackage();
            if (goodDesc == null)
            {
                Log.LogError(LogCategory.None, "GoodDesc is null.");
                continue;
            }
            if (goodPackage == null)
            {
                Log.LogError(LogCategory.None, "goodPackage is null.");
                continue;
            }
            var newEntry = CreateEntry(goodDesc);
            // Key + SubKey must be unique, because Dictionary.Add throws on a duplicate key.
            _keyToGoodDescMap.Add(goodDesc.Key + goodDesc.SubKey, goodDesc);
            _scrollListEntries.Add(goodDesc.Key + goodDesc.SubKey, newEntry);
            // Creating one entry per frame spreads the cost of construction.
            yield return null;
        }
        _scrollListConstructionData = null;
    }

    protected virtual GameObject GetEntryPrefab(GoodDesc goodDesc)
    {
        return EntryPrefab;
    }

    private IUIListObject CreateEntry(GoodDesc goodDesc)
    {
        // The prefab comes from GetEntryPrefab, which returns EntryPrefab unless it is overridden.
        var entry = ScrollList.CreateItem(GetEntryPrefab(goodDesc));

        // Custom entry init in the child classes
        ScrollListEntryCustomInit(entry, goodDesc);

        Assert.Test(ScrollList.renderCamera != null, "ScrollList.renderCamera != null");
        entry.RenderCamera = ScrollList.renderCamera;

        Assert.Test(entry is UIListItemContainer, "entry is UIListItemContainer");
        (entry as UIListItemContainer).ScanChildren();

        // The list grew, so items are re-clipped and slider visibility is recomputed.
        ScrollList.ClipItems();
        if (Slider != null && Slider.Started)
        {
            Slider.Hide(!(ScrollList.UnviewableArea > 0f));
        }

        // With an active filter, the list is marked dirty so the new entry gets filtered like the
        // rest.
        var hasFilter = !string.IsNullOrEmpty(FilterString);
        if (hasFilter)
        {
            UpdateUi();
        }

        return entry;
    }

    /// <summary>
    /// Looks up the GoodDesc for the local prince from the package and rebuilds that good's entry.
    /// </summary>
    public void RecreateScrollListEntry(GoodDescPackage goodPackage)
    {
        if (goodPackage == null)
        {
            Log.LogError(LogCategory.None, "goodPackage is null.");
            return;
        }

        var princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
        var goodDesc = goodPackage.GetGoodDesc(Globals.GameInstance.Game.Config.GoodDescMgr, princeDesc);

        if (goodDesc == null)
        {
            return;
        }

        string debugString = goodDesc.DisplayName;
        // Only goods that already have an entry are recreated; anything else is logged and
        // skipped.
        if (!_scrollListEntries.ContainsKey(goodDesc.Key + goodDesc.SubKey))
        {
            MonoBehaviour.print(string.Format("RecreateScrollListEntry failure: {0} is not in the list", debugString));
            return;
        }

        // Both calls mark the list dirty, so the next Update re-sorts and re-filters with the new
        // entry.
        DestroyEntry(goodDesc, false);
        AddEntry(goodDesc, true);
    }

    protected void DestroyEntry(GoodDesc goodDesc, bool withRefresh = true)
    {
        // The indexer throws if the key is absent, so callers must pass a listed good.
        var entry = _scrollListEntries[goodDesc.Key + goodDesc.SubKey];
        if (entry != null)
        {
            ScrollList.RemoveItem(entry, false);
            Destroy(entry.gameObject);
        }

        // Keys are removed from both maps even when the stored entry was null.
        _scrollListEntries.Remove(goodDesc.Key + goodDesc.SubKey);
        _keyToGoodDescMap.Remove(goodDesc.Key + goodDesc.SubKey);
        UpdateUi();
    }

    protected void AddEntry(GoodDesc goodDesc, bool withRefresh = true)
    {
        var newEntry = CreateEntry(goodDesc);
        _keyToGoodDescMap.Add(goodDesc.Key + goodDesc.SubKey, goodDesc);
        _scrollListEntries.Add(goodDesc.Key + goodDesc.SubKey, newEntry);
        UpdateUi();
    }

    protected void DestroyAllEntries()
    {
        if (_scrollListEntries != null)
        {
            ScrollList.ClearList(false);
            foreach (
                var entry in
                    _scrollListEntries.Values)
            {
                Destroy(entry.gameObject);
            }
            // With both maps null, the next dirty Update rebuilds the whole list.
            _scrollListEntries = null;
            _keyToGoodDescMap = null;
        }
        // Also makes a running construction coroutine stop at its next loop check.
        _scrollListConstructionData = null;
    }

    protected virtual List<GoodDesc> CreateListOfRecipesToDisplay()
    {
        var recipes = new List<GoodDesc>();
        var goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
        
        // ReSharper disable once JoinDeclarationAndInitializer
        PrinceDescription princeDesc = null;
        // In Edit map mode no prince is looked up, so the level-gate filter below is skipped.
        if (Globals.ConnectionMgr.MapDescMode != MapDescMode.Edit)
        {
            princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(
                Globals.GameInstance.LocalPlayer.PrinceID);
        }
        
        var goodDescPackageList = goodDescMgr.GetGoodDescsOfType(GoodType.Crafted);
        if (goodDescPackageList != null)
        {
            foreach (var goodPackage in goodDescPackageList)
            {
                // This key is always excluded from the list.
                if (goodPackage.Key == "goodtype_crystal")
                {
                    continue;
                }

                // ReSharper disable once InvertIf
                if (princeDesc != null)
                {
                    if (!goodPackage.IsLevelGatePassed(princeDesc, Globals.GameInstance.Game.Config, Globals.GameInstance.Game))
                    {
                        continue;
                    }
                }
                
                // int.MaxValue is the level used when there is no prince description.
                var desiredLevel = int.MaxValue;
                if (princeDesc != null)
                {
                    // With a prince, the level requested is that prince's current level for this
                    // recipe.
                    var goodLevelEntry = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, goodPackage.Key);
                    desiredLevel = goodLevelEntry.GoodLevel;
                }
                var entries = goodPackage.GetGoodDescsForLevel(desiredLevel);
                foreach (var goodDesc in entries)
                {
                    recipes.Add(goodDesc);
                }
            }
        }
        return recipes;
    }

    protected virtual void ScrollListEntryCustomInit(IUIListObject entry, GoodDesc goodDesc)
    {
        // Custom per-entry initialization
    }

    protected IEnumerable<IUIListObject> AllEntries
    {
        // Returns an empty sequence before the build or after DestroyAllEntries, so callers need
        // no null check.
        get { return _scrollListEntries == null ? (IEnumerable<IUIListObject>)new List<IUIListObject>() : _scrollListEntries.Values; }
    }
    #endregion
}
