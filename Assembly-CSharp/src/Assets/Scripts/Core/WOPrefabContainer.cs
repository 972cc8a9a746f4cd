/*
 * Maps world object descriptions and string keys to prefabs, then instantiates them. Awake copies
 * the inspector lists into dictionaries keyed by each entry's Key, so every Get method needs Awake
 * to have run. World object lookups try the description's key, then its type, then an "invalid"
 * entry. The icon path also attaches an output good to altar icons, or wraps large icons in a
 * parent object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;
using Object=UnityEngine.Object;

/// <summary>
/// Both a list and a lookup for the wo prefabs
/// This should be the only place that maps a WorldObject/WODesc to a prefab
/// </summary>
public class WOPrefabContainer : MonoBehaviour
{
    private Dictionary<string, WOPrefabEntry> _prefabLookup;
    private Dictionary<string, WOPrefabEntry> _prefabLookupByType;
    private Dictionary<string, WOAudioPrefabEntry> _audioLookup;
    private Dictionary<string, WORecipeAltarSpriteEntry> _recipeAltarLookup;

    [UsedImplicitly]
    public List<WOPrefabEntry> PrefabEntries = new List<WOPrefabEntry>();

    [UsedImplicitly]
    public List<WOPrefabEntry> PrefabEntriesByType = new List<WOPrefabEntry>();

    [UsedImplicitly]
    public List<WOAudioPrefabEntry> AudioEntries = new List<WOAudioPrefabEntry>();

    [UsedImplicitly]
    public List<WORecipeAltarSpriteEntry> RecipeAltarSpritePrefabs = new List<WORecipeAltarSpriteEntry>();

    [UsedImplicitly]
    public GoodsPrefabContainer GoodsPrefabContainer;

    [UsedImplicitly]
    void Awake()
    {
        // When two entries share a Key, the later one in the list replaces the earlier one.
        _prefabLookup = new Dictionary<string, WOPrefabEntry>(PrefabEntries.Count);
        foreach (var entry in PrefabEntries)
        {
            _prefabLookup[entry.Key] = entry;
        }

        _prefabLookupByType = new Dictionary<string, WOPrefabEntry>(PrefabEntriesByType.Count);
        foreach (var entry in PrefabEntriesByType)
        {
            _prefabLookupByType[entry.Key] = entry;
        }


        _audioLookup = new Dictionary<string, WOAudioPrefabEntry>(AudioEntries.Count);
        foreach (var entry in AudioEntries)
        {
            _audioLookup[entry.Key] = entry;
        }

        _recipeAltarLookup = new Dictionary<string, WORecipeAltarSpriteEntry>(RecipeAltarSpritePrefabs.Count);
        foreach (var entry in RecipeAltarSpritePrefabs)
        {

            _recipeAltarLookup[entry.Key] = entry;
        }
    }

    /// <summary>
    /// Tries Key first, then Type, then an entry keyed "invalid", and returns null with a warning
    /// only when all three miss.
    /// </summary>
    WOPrefabEntry GetPrefabEntry(LanleVo.Simulation.WODesc desc)
    {
        if (_prefabLookup.ContainsKey(desc.Key))
            return _prefabLookup[desc.Key];

        if (_prefabLookupByType.ContainsKey(desc.Type))
            return _prefabLookupByType[desc.Type];

        if (_prefabLookup.ContainsKey("invalid"))
            return _prefabLookup["invalid"];

        Log.LogWarning(LogCategory.Render, "Prefab not found for {0}. ", desc.Key);

        return null;
    }

    public GameObject GetWOGameObject(LanleVo.Simulation.WODesc desc, bool isTutorialObject)
    {
        if (desc == null)
            return null;

        var found = GetPrefabEntry(desc);

        var prefab = (GameObject)Instantiate(found.Prefab);

        var mouseover = prefab.GetComponent<MouseoverWO>();
        if (mouseover != null)
            mouseover.Text = desc.DisplayName;

        // The tutorial overlay becomes a child of the new instance and is linked to that
        // instance's WorldObjectProxy.
        if (isTutorialObject && found.TutorialPrefab != null)
        {
            var prefabTutorialGo = (GameObject)Instantiate(found.TutorialPrefab);
            if (prefabTutorialGo != null)
            {
                prefabTutorialGo.transform.parent = prefab.transform;
                prefabTutorialGo.transform.localPosition = Vector3.zero;

                var prefabTutorial = prefabTutorialGo.GetComponent<WOPrefabTutorial>();
                if (prefabTutorial != null)
                {
                    prefabTutorial.WorldObjectProxy = prefab.GetComponent<WorldObjectProxy>();
                }
            }
        }

        return prefab;
    }

    public GameObject GetWOIconGameObject(LanleVo.Simulation.WODesc desc, WOPrefabIconStyle style = WOPrefabIconStyle.Normal)
    {
        // Uses int.MaxValue for width (no width limit), 48 for height and a mouseover. Those sizes
        // reach only IconSetup in Large style.
        return GetWOIconGameObject(desc, style, int.MaxValue, 48, true);
    }

    /// <summary>
    /// Sets the layer on the root and recurses into every child, since a GameObject's layer is not
    /// applied to its children.
    /// </summary>
    static void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
            MoveToLayer(child, layer);
    }

    public GameObject GetWOIconGameObject(
        LanleVo.Simulation.WODesc desc,
        WOPrefabIconStyle style,
        int maxWidth,
        int maxHeight,
        bool includeMouseover)
    {
        if (desc == null)
            return null;

        var found = GetPrefabEntry(desc);

        // Only Large style can work without an IconPrefab, because it can fall back to the full
        // Prefab.
        if (found.IconPrefab == null && style != WOPrefabIconStyle.Large)
        {
            Log.LogWarning(LogCategory.Render, "Icon prefab not found for {0}. ", desc.Key);
            return null;
        }

        GameObject go;
        if (style == WOPrefabIconStyle.Large)
        {
            // A crated object uses its icon prefab even in Large style; otherwise the full world
            // prefab is used.
            if (desc.IsCrated)
                go = Instantiate(found.IconPrefab) as GameObject;
            else
                go = Instantiate(found.Prefab) as GameObject;
        }
        else
        {
            go = Instantiate(found.IconPrefab) as GameObject;
        }

        if (style != WOPrefabIconStyle.Large)
        {
            var woIcon = go.GetComponent<WOIcon>();
            if (woIcon != null)
            {
                woIcon.Setup(desc, style == WOPrefabIconStyle.Parchment);

                // Altar icons show a good: IconGood is used when set, otherwise the output good.
                // With neither, no good is added.
                if (desc.Type == "wotype_altar")
                {
                    var altarDesc = desc.AltarDesc;
                    var displayGood = string.Empty;
                    if (altarDesc != null)
                    {
                        if (!string.IsNullOrEmpty(altarDesc.IconGood))
                        {
                            displayGood = altarDesc.IconGood;
                        }
                        else if (altarDesc.OutputGood != null && !string.IsNullOrEmpty(altarDesc.OutputGood.Good))
                        {
                            displayGood = altarDesc.OutputGood.Good;
                        }
                    }

                    if (!string.IsNullOrEmpty(displayGood))
                    {
                        var goodGameObject = GoodsPrefabContainer.GetGameObject(displayGood, true);
                        goodGameObject.transform.parent = go.transform;
                        goodGameObject.transform.localPosition = new Vector3(0f, -23f, -1f);
                        // The attached good goes to the GameUI layer with the icon, 23 units below
                        // and 1 unit in front of it.
                        MoveToLayer(goodGameObject.transform, LayerMask.NameToLayer("GameUI"));
                    }
                }
            }
        }
        else
        {
            var iconSetupper = go.GetComponent<IconSetup>();
            // When the prefab has IconSetup, that component's result is returned and the parent
            // wrapping below is skipped.
            if (iconSetupper != null)
                return iconSetupper.SetupForIconUse(desc, maxWidth, maxHeight, includeMouseover);

            var proxy = go.GetComponent<WorldObjectProxy>();
            if (proxy != null)
                proxy.SetupIcon(desc);

            // create a parent GO so all placement systems work as expected
            var parentGO = new GameObject(go.name);
            parentGO.transform.parent = go.transform.parent;
            parentGO.transform.localPosition = Vector3.zero;

            go.transform.parent = parentGO.transform;
            go.transform.localPosition = new Vector3(0f, 0f, -1f);

            go = parentGO;
        }

        return go;
    }

    public GameObject GetAudioGameObject(string key)
    {
        // Returns null for an unknown key instead of throwing.
        if (!_audioLookup.ContainsKey(key))
            return null;

        var found = _audioLookup[key];

        var prefab = (GameObject)Instantiate(found.Prefab);

        return prefab;
    }

    /// <summary>
    /// Returns null for an unknown key. The recipe altar renderer then builds no altar sprites.
    /// </summary>
    public WORecipeAltarSpriteEntry GetRecipeAltarSpriteEntry(string key)
    {
        if (!_recipeAltarLookup.ContainsKey(key))
            return null;
        
        var found = _recipeAltarLookup[key];
        
        return found;
    }
}
