/*
 * Tints and re-materials a world object's sprites. The sprites are gray normally and a pulsing
 * brighter gray while the mouseover is active. They use a shader-swapped material when the terrain
 * object is frozen or has player index 0 and ColorCyanWhenFrozen is set. Update polls until it
 * reaches a non-ghost terrain object, found directly or through an ant's node; it then registers
 * OnCreepChanged, applies the colours and disables itself. Later changes arrive through that
 * handler and the mouseover handler added in Start, and UpdateInternal routes both to
 * UpdateInternalForTerrainObject. OnDestroy removes both handlers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WOPrefabColor : MonoBehaviour
{
    [UsedImplicitly] public bool ColorCyanWhenFrozen;

    [UsedImplicitly] public List<PackedSprite> Sprites = new List<PackedSprite>();
    [UsedImplicitly] public WorldObjectProxy WorldObjectProxy;
    [UsedImplicitly] public Mouseover Mouseover;
    [UsedImplicitly] public Shader FrozenShader;
    public float Alpha = 1.0f;
    public bool FadeForVisibility = false;

    /// <summary>
    /// Set when the proxy holds an ant. An ant only gets its render type here, because its node's
    /// component sets its colour.
    /// </summary>
    bool _isAnt;
    bool _isAntNode;
    WOPrefabRenderType _renderType;
    List<Material> _origMaterials;
    private TerrainObject _activeStateHandlerTerrainObject;
    private Mouseover _activeStateHandlerMouseover;

    /// <summary>
    /// Static, so every instance with FadeForVisibility uses the same alpha.
    /// </summary>
    public static float MouseAlpha = 0.2f;    
    /// <summary>
    /// A cache shared by all instances, so each original material gets a single frozen copy made
    /// with FrozenShader.
    /// </summary>
    static readonly Dictionary<Material, Material> FrozenMaterial = new Dictionary<Material, Material>();

    /// <summary>
    /// Does nothing without FrozenShader. The force flag re-applies the current type, which
    /// AddSprite needs.
    /// </summary>
    void SetRenderType(WOPrefabRenderType renderType, bool force)
    {
        if (FrozenShader == null)
        {
            return;
        }

        if (_renderType == renderType && !force)
        {
            return;
        }

        if (_origMaterials == null)
        {
            // Original materials are captured on the first call, with indices matching Sprites, so
            // Normal can restore them.
            _origMaterials = new List<Material>(Sprites.Count);
            foreach (var packedSprite in Sprites)
            {
                Assert.Test(packedSprite.renderer != null, "packedSprite.renderer != null");
                _origMaterials.Add(packedSprite.renderer.material);
            }
        }

        switch (renderType)
        {
            case WOPrefabRenderType.Normal:
                for (var index = 0; index < Sprites.Count; index++)
                {
                    Sprites[index].renderer.material = _origMaterials[index];
                }
                break;


            // Any type other than Normal uses the frozen copies.
            default:
                for (var index = 0; index < Sprites.Count; index++)
                {
                    var origMaterial = _origMaterials[index];
                    if (!FrozenMaterial.ContainsKey(origMaterial))
                    {
                        FrozenMaterial[origMaterial] = new Material(origMaterial) {shader = FrozenShader};
                    }

                    Sprites[index].renderer.material = FrozenMaterial[origMaterial];
                }
                break;
        }

        _renderType = renderType;
    }

    public void ClearSprites()
    {
        Sprites.Clear();
        // Dropping the captured materials makes the next SetRenderType capture them again from the
        // new sprites.
        _origMaterials = null;
        _renderType = WOPrefabRenderType.Normal;
    }

    public void AddSprite(PackedSprite newSprite)
    {
        Sprites.Add(newSprite);
        // When materials are already captured, the new sprite's material is recorded and the
        // current type is forced, so the new sprite matches the others.
        if (_origMaterials != null)
        {
            _origMaterials.Add(newSprite.renderer.material);
            SetRenderType(_renderType, true);
        }
    }

    public void ForceUpdate()
    {
        UpdateInternal();
    }

    /// <summary>
    /// Unity calls Reset in the editor to fill default references from the same GameObject.
    /// </summary>
    [UsedImplicitly]
    void Reset()
    {
        Sprites.Clear();

        var sprite = gameObject.GetComponent<PackedSprite>();
        if (sprite != null)
        {
            sprite.SetColor(Color.gray);
            Sprites.Add(sprite);
        }

        WorldObjectProxy = gameObject.GetComponent<WorldObjectProxy>();
        Mouseover = gameObject.GetComponent<Mouseover>();
    }

    void OnActiveStateChanged(bool onoff)
    {
        UpdateInternal();
    }

    void OnCreepChanged(World world)
    {
        UpdateInternal();
    }

    [UsedImplicitly]
    void Start()
    {
        if (WorldObjectProxy != null && (WorldObjectProxy.WorldObject is TerrainObject))
        {
            Mouseover.AddActiveStateChangeHandler(OnActiveStateChanged);
            _activeStateHandlerMouseover = Mouseover;
        }
    }

    [UsedImplicitly]
    void OnDestroy()
    {
        if (_activeStateHandlerMouseover != null)
        {
            _activeStateHandlerMouseover.RemoveActiveStateChangeHandler(OnActiveStateChanged);
            _activeStateHandlerMouseover = null;
        }
        if (_activeStateHandlerTerrainObject != null)
        {
            _activeStateHandlerTerrainObject.RemoveActiveStateChangeHandler(OnCreepChanged);
            _activeStateHandlerTerrainObject = null;
        }
    }

    void UpdateInternalForTerrainObject(TerrainObject to)
    {
        // Player index 0 is treated like frozen; without ColorCyanWhenFrozen both still render
        // Normal.
        if (to != null && (to.IsFrozen() || to.PlayerIndex == 0))
        { 
            SetRenderType(ColorCyanWhenFrozen?WOPrefabRenderType.Frozen:WOPrefabRenderType.Normal, false);
        }
        else
        {
            SetRenderType(WOPrefabRenderType.Normal, false);
        }

        if (_isAnt)
        {
            return;
        }

        Color color;
        if (Mouseover != null && Mouseover.IsActive && Mouseover.HighLightOnActive)
        {
            // highlight
            var radians = 4f * (Time.time - Mouseover.TimeBecameActive) - (Mathf.PI / 2);
            var halfBeaten = (1+Mathf.Sin(radians))/2;
            var beaten = (float)halfBeaten*0.2f+0.6f;
            color = new Color(beaten, beaten, beaten);
        }
        else
        {
            // normal
            color = new Color(0.5f, 0.5f, 0.5f); //Gray
        }

        if (!FadeForVisibility)
        {
            color.a = Alpha;
        }
        else
        {
            color.a = MouseAlpha;
        }

        foreach (var sprite in Sprites)
        {
            sprite.SetColor(color);
        }

        // Set ant colors
        if (_isAntNode)
        {
            var woAntNode = to as WOAntNode;
            var woAnts = woAntNode.GetAnts();
            if (woAnts != null)
            {
                foreach (var woAnt in woAnts)
                {
                    if (woAnt.GameObject == null)
                    {
                        continue;
                    }

                    var antColor = woAnt.GameObject.GetComponent<WOPrefabColor>();
                    if (antColor == null)
                    {
                        continue;
                    }

                    foreach (var sprite in antColor.Sprites)
                    {
                        sprite.SetColor(color);
                    }
                }
            }
        }
    }

    void UpdateInternal()
    {
        if (WorldObjectProxy.WorldObject == null)
        {
            return;
        }

        var to = WorldObjectProxy.WorldObject as TerrainObject;
        if (to != null)
        {
            UpdateInternalForTerrainObject(to);
            return;
        }

        var ant = WorldObjectProxy.WorldObject as WOAnt;
        if (ant != null)
        {
            // An ant without a node is left unchanged.
            if (ant.Node != null)
            {
                UpdateInternalForTerrainObject(ant.Node);
            }
        }
    }

    [UsedImplicitly]
    void Update()
    {
        if (WorldObjectProxy.WorldObject == null)
        {
            return;
        }

       // Recomputed each frame because Update polls until it can disable itself.
       _isAnt = false;
        var to = WorldObjectProxy.WorldObject as TerrainObject;

        if (to == null)
        {
            var ant = WorldObjectProxy.WorldObject as WOAnt;
            if (ant == null)
            {
                return;
            }

            to = ant.Node;
            _isAnt = true;
            if (to == null)
            {
                return;
            }
        }
        else
        {
            _isAntNode = to is WOAntNode;
        }

        // Ghosts register no handler and keep this component enabled, so they are recoloured every
        // frame instead.
        if (!to.IsGhost)
        {
            to.AddActiveStateChangeHandler( OnCreepChanged );
            _activeStateHandlerTerrainObject = to;
        }

        // We could move these into onClicked handlers, but ActiveState callbacks seem more robust.
        UpdateInternal();

        if (!to.IsGhost)
        {
            enabled = false;
        }
    }
}
