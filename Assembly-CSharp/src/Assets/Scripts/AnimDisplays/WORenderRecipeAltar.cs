/*
 * Renders a recipe altar each frame by polling the simulation WORecipeAltar. When its
 * RecipeSetCount changes, the old sprites are destroyed and new ones are built from a prefab
 * chosen by the output good. Then the rotation pose is applied, and the main, flan and border
 * sprites are registered again with the color and placement components. Each frame it shows dimmed
 * placeholder sprites for empty input slots. A change to a nonzero CraftedGoodsCount starts a beam
 * effect, which a day-cycle handler fades out at end of cycle.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using LanleVo.Simulation;

public class WORenderRecipeAltar : WORenderStatic
{
    public GameObject DisabledGood;
    public GameObject OfferNode;

    public GameObject BorderSprite;
    public GameObject BorderShadowSprite;

    public GameObject FlanNode;
    public GameObject Beam;

    /// <summary>
    /// One placeholder sprite per input slot (slots 1 to NumGoodSlots-1). Index 0 holds slot 1.
    /// </summary>
    readonly List<PackedSprite> _neededGoods = new List<PackedSprite>();
    PackedSprite _flanSprite;
    /// <summary>
    /// Starts at 0, so nothing is built until the altar reports a RecipeSetCount other than 0.
    /// </summary>
    int _lastRecipeSetCount;
    int _lastCraftedGoodsCount;
    
    GameObject _spriteProvider;
    GameObject _flanHoldingOutput;
    BeamRender _beamObj;

    WOPrefabPlacement _placementComponent;

    public string DisplayName { get; private set; }

    /// <summary>
    /// Borders start hidden until a valid recipe is seen. The day-cycle handler is registered here
    /// so OnDayCycle can fade the beam.
    /// </summary>
    public override void Start()
    {
        base.Start();

        BorderSprite.SetActive(false);
        BorderShadowSprite.SetActive(false);

        // subscribe to the day cycle
        Globals.GameInstance.Game.AddProcessedDayCycleHandler(OnDayCycle);

        _placementComponent = GetComponent<WOPrefabPlacement>();
    }

    public override void Update()
    {
        if(WorldObjectProxy.WorldObject == null)
            return;

        SetPosition();

        if (Sprite != null)
            Sprite.enabled = WorldObjectProxy.WorldObject.WorldObjectState == WorldObjectState.Alive;

        var woAltar = WorldObjectProxy.WorldObject as WORecipeAltar;
        if (woAltar == null)
            return;

        var recipeChanged = _lastRecipeSetCount != woAltar.RecipeSetCount;
        if (recipeChanged)
        {
            _lastRecipeSetCount = woAltar.RecipeSetCount;

            // Destroy must come before create, or old sprites would pile up and _neededGoods would
            // no longer start at index 0.
            DestroyRenderObjects();
            CreateRenderObjects(woAltar);

            // toggle the recipe venn backboard
            var validRecipe = woAltar.HasValidRecipe();
            BorderSprite.SetActive(validRecipe);
            BorderShadowSprite.SetActive(validRecipe);
        }

        // show/hide the needed goods
        if (!woAltar.IsGhost)
        {
            // if we're waiting to pickup goods, no sprites
            bool waiting = woAltar.CraftingState == WORecipeAltar.State.WaitingForPickup;

            // Slot 0 is skipped; the beam and flan code use its offset for the output. With
            // NumGoodSlots 4, slots 1, 2 and 3 map to _neededGoods[0], [1] and [2].
            for (int i = woAltar.NumGoodSlots - 1, goodCounter = 1; goodCounter <= i; goodCounter++)
            {
                var good = woAltar.GetGood(goodCounter);
                var goodSprite = _neededGoods[goodCounter - 1];
                // A placeholder shows only for an empty slot while the altar is not waiting for
                // pickup. It is moved to that slot's offset in screen space.
                if (good == null && !waiting)
                {
                    goodSprite.gameObject.SetActive(true);
                    var goodLoc = WorldObjectProxy.GetGoodOffset(goodCounter);
                    goodSprite.transform.localPosition = WORenderAltar.OffsetToScreenSpace(goodLoc);
                }
                else
                {
                    goodSprite.gameObject.SetActive(false);
                }
            }
        }

        // New sprites from a rebuild have no pose yet, so rotation is applied on a recipe change
        // even when the rotation itself did not change.
        if (recipeChanged || (Rotation != woAltar.Rotation))
        {
            Rotation = woAltar.Rotation;
            UpdateSpriteRotation();
        }

        if (recipeChanged)
        {
            // force the recipe altar to rebuild and re-add it to the positionable manager
            // this allows flan to be inside and then in front of it based on the altar position
            var colorer = GetComponent<WOPrefabColor>();
            if (colorer)
            {
                colorer.ClearSprites();
                if (Sprite != null)
                {
                    colorer.AddSprite(Sprite);
                }
                if (_flanSprite != null)
                {
                    colorer.AddSprite(_flanSprite);
                }
                // The output good sprite is looked up on BorderSprite, and is registered only if
                // BorderSprite carries a PackedSprite.
                var outputGoodSprite = BorderSprite.GetComponent<PackedSprite>();
                if(outputGoodSprite != null)
                {
                    colorer.AddSprite(outputGoodSprite);
                }
                colorer.ForceUpdate();
            }

            if(_placementComponent != null)
            {
                _placementComponent.ClearAllGameObjects();
                if (Sprite != null)
                {
                    _placementComponent.AddGameObject(Sprite.gameObject);
                }
                if (_flanSprite != null)
                {
                    _placementComponent.AddGameObject(_flanSprite.gameObject);
                }
                var outputGoodSprite = BorderSprite.GetComponent<PackedSprite>();
                if(outputGoodSprite != null)
                {
                    _placementComponent.AddGameObject(outputGoodSprite.gameObject);
                }
                // OfferNode is registered with placement too, so the placeholder goods move with
                // the altar.
                if(OfferNode != null)
                {
                    _placementComponent.AddGameObject(OfferNode.gameObject);
                }
            }
        }
        
        var justCraftedGood = _lastCraftedGoodsCount != woAltar.CraftedGoodsCount;
        // Only a change to a nonzero count starts the beam and updates the cache. A change back to
        // 0 leaves the cached count as it was.
        if( justCraftedGood && woAltar.CraftedGoodsCount != 0)
        {
            StartBeamAnim();
            _lastCraftedGoodsCount = woAltar.CraftedGoodsCount;
        }
    }

    /// <summary>
    /// Runs on each processed day cycle, but acts only in the EndCycle phase and only once a beam
    /// exists.
    /// </summary>
    private void OnDayCycle(Game game)
    {
        if(Globals.GameInstance.GameProcessing.ProcessingPhase == ProcessingPhase.EndCycle && _beamObj != null)
        {
            _beamObj.FadeOutImmediately();
        }
    }

    private void StartBeamAnim()
    {
        if(Beam == null)
            return;
        
        // The beam is made once and kept, then reused for later crafts.
        if(_beamObj == null)
        {
            var go = Instantiate(Beam) as GameObject;
            
            if(go != null)
            {
                _beamObj = go.GetComponent<BeamRender>();
                if(_beamObj != null)
                {
                    _beamObj.transform.parent = WorldObjectProxy.GetGoodRenderNode(0).transform;
                }
            }
        }
        
        if(_beamObj != null)
        {
            var loc = WorldObjectProxy.GetGoodOffset(0);
            // The beam sits at the output slot offset, raised 32 units on y. Its start time is
            // reset on every craft so the effect plays again.
            _beamObj.transform.localPosition = GoodRender.OffsetToScreenSpace(loc) + new Vector3(0,32,0);
            _beamObj.SetStartTime(DateTime.UtcNow, false);
        }
    }

    void CreateRenderObjects(WORecipeAltar woAltar)
    {
        // The key defaults to the blank altar. It is replaced by the output good's AltarType when
        // that good has one. When WODesc.XS equals 3, "_3x3" is appended, so a blank altar gives
        // "wo_blank_recipe_altar_3x3".
        string altarPrefabKey = "wo_blank_recipe_altar";
        if (!string.IsNullOrEmpty(woAltar.GetOutputGoodKey()))
        {
            var goodDesc = woAltar.GetOutputGoodDesc();
            if (goodDesc != null && !string.IsNullOrEmpty(goodDesc.AltarType))
            {
                altarPrefabKey = goodDesc.AltarType;
            }
        }
        if(woAltar.WODesc.XS == 3)
        {
            altarPrefabKey += "_3x3";
        }
    
        // instance the prefab and set some default values
        var entry = WorldObjectProxy.GameInstance.WOPrefabMgr.WOPrefabContainer.GetRecipeAltarSpriteEntry(altarPrefabKey);
        // If no entry or prefab matches the key, nothing is built and DisplayName stays null from
        // the preceding destroy.
        if (entry != null && entry.Prefab != null)
        {
            DisplayName = entry.DisplayName;

            var go = Instantiate(entry.Prefab) as GameObject;
            if(go != null)
            {
                _spriteProvider = go;
                _spriteProvider.transform.parent = transform;
                _spriteProvider.transform.localPosition = Vector3.zero;

                // Child objects named "main" and "shadow" become the base class Sprite and
                // ShadowSprite used for posing and colouring.
                var mainsprite = _spriteProvider.transform.Find("main");
                if (mainsprite != null)
                    Sprite = mainsprite.GetComponent<PackedSprite>();

                var shadowsprite = _spriteProvider.transform.Find("shadow");
                if (shadowsprite != null)
                    ShadowSprite = shadowsprite.GetComponent<PackedSprite>();
                    
                // Only prefabs with RecipeAltarVisualProperties get a shopkeeper flan, which is
                // placed under FlanNode.
                var visualProperties = _spriteProvider.GetComponent<RecipeAltarVisualProperties>();
                if(visualProperties != null)
                {
                    _flanHoldingOutput = Instantiate(visualProperties.ShopkeeperFlan, FlanNode.transform.position, FlanNode.transform.rotation) as GameObject;
                    if(_flanHoldingOutput != null)
                    {
                        _flanHoldingOutput.transform.parent = FlanNode.transform;
                        _flanSprite = _flanHoldingOutput.GetComponent<PackedSprite>();
                    }
                }
            }
        }

        if (!woAltar.IsGhost)
        {
            // Loops over the same slot range as Update, so placeholder order matches the
            // _neededGoods indices used there.
            for (int i = woAltar.NumGoodSlots - 1, goodCounter = 1; goodCounter <= i; goodCounter++)
            {
                var neededGood = (GameObject)Instantiate(DisabledGood, OfferNode.transform.position, OfferNode.transform.rotation);
                if (neededGood == null)
                    continue;

                var goodKey = woAltar.GetGoodKey(goodCounter);
                Assert.Test(!string.IsNullOrEmpty(goodKey));

                neededGood.transform.parent = OfferNode.transform;
                var goodSprite = neededGood.GetComponent<PackedSprite>();
                goodSprite.SetFrame(goodKey, 0);
                // Placeholders are a translucent gray copy of the needed good's frame.
                goodSprite.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.75f));

                _neededGoods.Add(goodSprite);
            }
        }
    }
    
    /// <summary>
    /// Clears every reference after destroying it, so the null checks in Update and PoseAnim see
    /// the objects as gone.
    /// </summary>
    void DestroyRenderObjects()
    {
        DisplayName = null;

        if (Sprite != null)
        {
            Destroy(Sprite.gameObject);
            Sprite = null;
        }
        
        if (ShadowSprite != null)
        {
            Destroy(ShadowSprite.gameObject);
            ShadowSprite = null;
        }

        if (_spriteProvider != null)
        {
            Destroy(_spriteProvider);
            _spriteProvider = null;
        }
        
        if (_flanHoldingOutput != null)
        {
            Destroy(_flanHoldingOutput);
            _flanHoldingOutput = null;
            _flanSprite = null;
        }

        foreach (var neededGoodSprite in _neededGoods)
        {
            if(neededGoodSprite != null)
            {
                Destroy(neededGoodSprite.gameObject);
            }
        }
        _neededGoods.Clear();
    }

    void UpdateSpriteRotation()
    {
        // Rotation is used as the frame index of the "idle" animation, so each rotation is a
        // separate frame.
        PoseAnim("idle", Rotation);

        if (_flanSprite != null)
        {
            // get the loc of the good - this gets the offset without an added good
            var goodLoc = WorldObjectProxy.GetGoodOffset(0);
            // Offset 0 is the output slot. The flan is placed there, 0.1 further along z.
            var localParentTransform = WORenderAltar.OffsetToScreenSpace(goodLoc);

            _flanSprite.transform.localPosition = new Vector3(localParentTransform.x, localParentTransform.y, 0.1f + localParentTransform.z);
        }
        
        // center flan z-ordering offset based on altar rotation
        if(Rotation == 2)
        {
            // Rotation 2 puts the flan node at z 9; every other rotation uses -9.
            FlanNode.transform.localPosition = new Vector3(FlanNode.transform.localPosition.x, FlanNode.transform.localPosition.y, 9f);
        }
        else
        {
            FlanNode.transform.localPosition = new Vector3(FlanNode.transform.localPosition.x, FlanNode.transform.localPosition.y, -9f);
        }
    }

    void PoseAnim(string anim, int frame)
    {
        // The flan is posed whether or not the main sprite has the animation.
        if (_flanSprite != null && _flanSprite.GetAnim(anim) != null)
        {
            _flanSprite.PlayAnim(anim, frame);
            _flanSprite.PauseAnim();
        }

        if (Sprite != null)
        {
            if (Sprite.GetAnim(anim) != null)
            {
                Sprite.PlayAnim(anim, frame);
                Sprite.PauseAnim();
            }
            else
            {
                // A main sprite that lacks the animation stops the method before the shadow is
                // posed. With no main sprite, the shadow is still posed.
                return;
            }
        }

        if(ShadowSprite != null && ShadowSprite.GetAnim(anim) != null)
        {
            ShadowSprite.PlayAnim(anim, frame);
            ShadowSprite.PauseAnim();
        }
    }
}
