/*
 * Renders a regular altar from the simulation WOAltar. On the first Update with an altar, it sets
 * the roof icon and creates one dimmed placeholder sprite per offering. On every frame after that,
 * placeholders show for offerings that have no good yet, and the first one pulses when inputs must
 * arrive in order. The pose is replayed whenever the altar state or rotation changes. The static
 * OffsetToScreenSpace is shared with the recipe altar renderer.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WORenderAltar : WORenderStatic
{
    AltarState _lastAltarState;
    
    [UsedImplicitly]
    public GameObject DisabledGood;
    [UsedImplicitly]
    public GameObject OfferNode;

    [UsedImplicitly]
    public PackedSprite RoofIcon;

    /// <summary>
    /// Set after the roof icon and placeholders are made, so they are built only once per
    /// component.
    /// </summary>
    bool _inited;
    
    readonly List<PackedSprite> _neededGoods = new List<PackedSprite>();

    [UsedImplicitly]
    public override void Reset()
    {
        base.Reset();
    }

    /// <summary>
    /// Left empty so calls from outside do nothing. Update reads rotation from the altar itself.
    /// </summary>
    public override void SetRotation(int rotation)
    {
    }

    /// <summary>
    /// Projects a world offset to screen space at 32 units per step: x = (X - Y) * 32, y = (X + Y)
    /// * 16, z = y / 2. Offset (2, 1) gives (32, 48, 24).
    /// </summary>
    public static Vector3 OffsetToScreenSpace(WorldLoc offset)
    {
        var vector3 = new Vector3();
        vector3.x = offset.X - offset.Y;
        vector3.y = (offset.X + offset.Y)*0.5f;
        vector3.x *= 32f;
        vector3.y *= 32f;
        vector3.z = vector3.y/2.0f;
        return vector3;
    }

    public override void Update()
    {
        if(WorldObjectProxy.WorldObject == null)
            return;

        SetPosition();

        if (Sprite != null)
            Sprite.enabled = WorldObjectProxy.WorldObject.WorldObjectState == WorldObjectState.Alive;

        var woAltar = WorldObjectProxy.WorldObject as WOAltar;
        if (woAltar == null)
            return;

        if(!_inited)
        {
            // Without a roof icon name the icon is hidden; otherwise its animation is played by
            // that name.
            if (string.IsNullOrEmpty(woAltar.AltarDesc.RoofIcon))
            {
                RoofIcon.Hide(true);
            }
            else
            {
                RoofIcon.PlayAnim(woAltar.AltarDesc.RoofIcon);
            }
            if (!woAltar.IsGhost)
            {
                foreach (var offer in woAltar.Offerings)
                {
                    Assert.Test(!string.IsNullOrEmpty(offer.GoodKey), "!string.IsNullOrEmpty(offer.GoodKey)");
                    var neededGood = (GameObject)Instantiate(DisabledGood, OfferNode.transform.position, OfferNode.transform.rotation);

                    neededGood.transform.parent = OfferNode.transform;
                    var goodSprite = neededGood.GetComponent<PackedSprite>();
                    goodSprite.SetFrame(offer.GoodKey, 0);
                    goodSprite.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.75f));

                    _neededGoods.Add(goodSprite);
                }
            }
            _inited = true;
        }
        
        // show/hide the needed goods
        if (!woAltar.IsGhost)
        {
            var goodCounter = 0;
            bool firstNeeded = true;
            // Placeholders are indexed in Offerings order, one per offering, as built at init.
            foreach (var offer in woAltar.Offerings)
            {
                var goodSprite = _neededGoods[goodCounter];
                if (offer.Good == null)
                {
                    goodSprite.gameObject.SetActive(true);
                    // Offering slots come after slot 0 and the input slots. With 2 inputs, the
                    // first offering uses slot 3.
                    var goodLoc = WorldObjectProxy.GetGoodOffset(goodCounter + 1 + woAltar.Inputs.Count);
                    goodSprite.transform.localPosition = OffsetToScreenSpace(goodLoc);
                    // When inputs may arrive in any order, placeholders keep their creation colour
                    // of alpha 0.75.
                    if (!woAltar.AltarDesc.InputAnyOrder)
                    {
                        var percent = 0.5f;
                        if (firstNeeded)
                        {
                            // Millisecond runs from 0 to 999, so sin(pi * ms / 1000) goes from 0
                            // up to 1 and back. Alpha therefore pulses between 0.5 and 1 once per
                            // second on the first empty offering only; the rest stay at 0.5.
                            percent += 0.5f * (float)Math.Sin(Math.PI * DateTime.UtcNow.Millisecond / 1000);
                        }
                        goodSprite.SetColor(new Color(0.5f, 0.5f, 0.5f, percent));
                        firstNeeded = false;
                    }
                }
                else
                {
                    goodSprite.gameObject.SetActive(false);
                }
                goodCounter++;
            }
        }

        if(_lastAltarState != woAltar.AltarState || Rotation != woAltar.Rotation)
        {
            Rotation = woAltar.Rotation;
            _lastAltarState = woAltar.AltarState;
            PlayAnim("crap", false, false);
        }
    }

    /// <summary>
    /// Returns false when the main sprite lacks the animation, and the shadow is then left unposed.
    /// Returns true otherwise, including when there is no main sprite.
    /// </summary>
    public bool PoseAnim(string anim, int frame)
    {
        if (Sprite != null)
        {
            if (Sprite.GetAnim(anim) != null)
            {
                Sprite.PlayAnim(anim, frame);
                Sprite.PauseAnim();
            }
            else
            {
                return false;
            }
        }

        if(ShadowSprite != null && ShadowSprite.GetAnim(anim) != null)
        {
            ShadowSprite.PlayAnim(anim, frame);
            ShadowSprite.PauseAnim();
        }
        return true;
    }
}
